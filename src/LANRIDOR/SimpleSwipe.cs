/*
 * Reports per-frame pointer movement as dx and dy, scaled by scaled or unscaled frame time. A
 * press starts tracking, and releasing the button switches the component off, so SetIsOn(true) is
 * needed before tracking again.
 */
using UnityEngine;

namespace LANRIDOR{
	public class SimpleSwipe : MonoBehaviour {
		public bool isOn = true;
		public float dx, dy; //кол-во смещений панели в текущем кадре
		public bool isUnscaledDeltaTime;
		float mouseCurrX, mousePrevX, mouseCurrY, mousePrevY;
		bool tracking;
		float dt;

		public void SetIsOn(bool b){
			isOn = b;
			if(isOn == false){
				mouseCurrX = 0f; mousePrevX = 0f; mouseCurrY = 0f; mousePrevY = 0f;
				dy = 0f;
				dx = 0f;
			}
		}

		void Update(){
			if(isOn){
				if(Input.GetMouseButtonDown(0)){
					// The timer starts at 1000 seconds, and tracking stops only once it drops
					// below zero.
					dt = 1000f;
					tracking = true;
					dy = 0;
					mouseCurrX = Input.mousePosition.x; mousePrevX = mouseCurrX;
					mouseCurrY = Input.mousePosition.y; mousePrevY = mouseCurrY;
				}
				if(Input.GetMouseButtonUp(0)){
					isOn = false;
					tracking = false;
					dy = 0;
					dx = 0;
				}
				if(dt < 0f){
					dt = 0;
					tracking = false;
				}else{
					if(isUnscaledDeltaTime){
						dt -= Time.unscaledDeltaTime;
					}else{
						dt -= Time.deltaTime;
					}

					if(tracking){
						mousePrevX = mouseCurrX;
						mouseCurrX = Input.mousePosition.x;
						dx = mouseCurrX - mousePrevX;

						mousePrevY = mouseCurrY;
						mouseCurrY = Input.mousePosition.y;
						dy = mouseCurrY - mousePrevY;
					}
				}
				// Multiplying by frame time gives pixels times seconds; for example, a 10 px move
				// at 0.02 s gives 0.2.
				if(isUnscaledDeltaTime){
					dx *= Time.unscaledDeltaTime;
					dy *= Time.unscaledDeltaTime;
				}else{
					dx *= Time.deltaTime;
					dy *= Time.deltaTime;
				}

			}else{
				dx = 0;
				dy = 0;
			}
		}


	}
}
