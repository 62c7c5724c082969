/*
 * Scrolls this renderer's material texture diagonally by scrollSpeed units per second on both
 * axes, using the material instance cached in Awake.
 */
using UnityEngine;

public class Clouds : MonoBehaviour {
	//scroll speed can be set from the editor
	public float scrollSpeed = 0.25f; 
	Material thisMaterial;
	void Awake(){
		thisMaterial = renderer.material;
	}
	void FixedUpdate () 
	{ 
		float offset = Time.time * scrollSpeed; 
		thisMaterial.mainTextureOffset = new Vector2(offset, offset); 
	} 
}
