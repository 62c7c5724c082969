/*
 * Sizes and places a GUI element once at startup, choosing one of three presets by screen width
 * and applying its sprite size, text character size and position offset.
 */
using UnityEngine;

// Auto adjusts for screen size
public class GUIScaling : MonoBehaviour {	
	
	// Scaling for different Screensizes
	public Vector2 iPhone480;
	public Vector2 iPhoneHD;
	public Vector2 iPad;
	public Vector2 offsetiPhone480;
	public Vector2 offsetiPhoneHD;
	public Vector2 offsetiPad;
	
	// Character Sizing	
	public float characterSizeiPhone480;
	public float characterSizeiPhoneHD;
	public float characterSizeiPad;
	
	void Awake () {
		
		 // Cache
		var spriteControl = GetComponent<AutoSpriteControlBase>();
		
		// Wishpos
		Vector2 wishScale;
		float wishCharSize;
		Vector2 wishOffset;
		
		// Device recognition
		if(Screen.width <= 480) {
			// Widths up to 480 land here, 481 to 999 in the next branch, 1000 or more in the last;
			// a 960-wide screen takes the HD values.
			wishCharSize = characterSizeiPhone480;
			wishOffset = offsetiPhone480;
			wishScale = iPhone480;
		} else if(Screen.width <= 999) {
			wishCharSize = characterSizeiPhoneHD;
			wishOffset = offsetiPhoneHD;
			wishScale = iPhoneHD;
		} else {
			wishCharSize = characterSizeiPad;
			wishOffset = offsetiPad;
			wishScale = iPad;
		}
		
		// Resize if it's a sprite
		if(spriteControl != null && wishScale.x != 0) {		
			// A zero x scale counts as unset and leaves the sprite size alone.
			spriteControl.width = wishScale.x;
			spriteControl.height = wishScale.y;
		}
		
		// If it's spritetext
		var spriteText = GetComponent<SpriteText>();
		// A zero character size likewise keeps the text size; the offset below is still added.
		if(spriteText != null && wishCharSize != 0) {
			spriteText.SetCharacterSize(wishCharSize);
		}
		
		// Adjust
		transform.position += new Vector3(wishOffset.x, wishOffset.y, 0);
		
	}
}
