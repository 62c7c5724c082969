/*
 * Holds the touch driving controls. The boost, brake and gas buttons set flags through input
 * delegates, other scripts read them with the Get methods, and Update clears them each frame.
 * Update also fades the boost overlay after UseSpeed and maps mouse presses in the screen's
 * top-left corner to the menu and reset actions. The static SP, set in Awake, lets SetBoostW reach
 * the boost bar.
 */
using UnityEngine;

public class GameMenuEz : MonoBehaviour {
	
		public static GameMenuEz SP;
		
		public UIButton menuButton;
		public UIButton resetButton;
		public UIButton gasButton;
		public UIButton brakeButton;
		public UIButton boostButton;
		public UIProgressBar boostBar;
		float boostWidth;
		bool boostPressed;
		bool gasPressed;
		bool brakePressed;

	
		public GameObject slideControls;
		public GameObject tiltControls;

		void Awake(){
			SP = this;
			boostButton.AddInputDelegate(ButtonBoost);
			brakeButton.AddInputDelegate(ButtonBrake);
			gasButton.AddInputDelegate(ButtonGas);
		}
		void ButtonBoost (ref POINTER_INFO ptr) {
			boostPressed = true;
		}
		void ButtonBrake (ref POINTER_INFO ptr) {
			brakePressed = true;
		}
		void ButtonGas (ref POINTER_INFO ptr) {
			gasPressed = true;
		}

		public static void SetBoostW(float perc){
			SP.boostBar.Value = perc;
		}

		void ClickedButtonMenu(){
			GameMenu gm = GetComponent<GameMenu>();
			if (!gm.enabled){
					gm.enabled = !gm.enabled;
			}
		}

		void ClickedButtonReset(){
			GameMenu gm = GetComponent<GameMenu>();
			// Reset is ignored while the GameMenu component is enabled.
			if (!gm.enabled){
				Car.SP.resetCar();
			}
		}

		public bool GetBoostButton(){
			return boostPressed;
		}

		public bool GetBrakeButton(){
			return brakePressed;
		}

		public bool GetGasButton(){
			return gasPressed;
		}

		public void SetSlide(bool val){
			slideControls.SetActive(val);
			tiltControls.SetActive(!val);
		}

		public SpriteText debugPos;

		public void Update(){
			// Because the flags are cleared here, a press stays visible only until this
			// component's next Update.
			boostPressed=false;
			gasPressed=false;
			brakePressed=false;
			// The boost effect stays while UseSpeed is called and fades out in half a second after.
			speedAlpha = Mathf.Max(0, speedAlpha - Time.deltaTime * 2);
			speedMat.color = new Color(1, 1, 1, speedAlpha);
			speedBoost.SetActive(speedAlpha > 0);
			if (Input.GetMouseButtonDown(0)){
				// Screens up to 999 pixels wide use the left quarter, with the top 13.5% for the
				// menu and the 75–86.5% height band for reset. Wider screens use the left 15%,
				// with the top 10% and the 80–90% band.
				if (Screen.width <= 999){
					if (Input.mousePosition.x < Screen.width*0.25f){
						 int h = Screen.height;
						if (Input.mousePosition.y > h*0.865f){
								ClickedButtonMenu();
						} else if (Input.mousePosition.y > h*0.75f){
							ClickedButtonReset();
						}
						return;
					}
				} else {
					if (Input.mousePosition.x < Screen.width*0.15f){
						int h = Screen.height;
						if (Input.mousePosition.y > h*0.9f){
								ClickedButtonMenu();
						} else if (Input.mousePosition.y > h*0.8f){
							ClickedButtonReset();
						}
						return;
					}

				}
			}
		}
		public void UseSpeed(){
			speedAlpha = 1;
		}

		public Material speedMat;
		public GameObject speedBoost;
		float speedAlpha;
}
