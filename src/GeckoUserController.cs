/*
 * Turns player input into calls on a GeckoCharactor found on the same object. Buttons and keys
 * trigger attack, jump attack, hit and jump each frame, and holding R doubles a speed multiplier.
 * Axis input scaled by that multiplier drives movement in the physics step.
 */
using UnityEngine;

public class GeckoUserController : MonoBehaviour {

	private GeckoCharactor geckoCharacter;
	private float runSpeed = 1.0f;

	void Start () {
		this.geckoCharacter = GetComponent<GeckoCharactor> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetButtonDown ("Fire1")) {
			this.geckoCharacter.Attack();
		}
		if (Input.GetButtonDown ("Fire2")) {
			this.geckoCharacter.AttackJump();
		}
		if (Input.GetKeyDown (KeyCode.H)) {
			this.geckoCharacter.Hit();
		}
		if (Input.GetButtonDown ("Jump")) {
			this.geckoCharacter.Jump();
		}
		if (Input.GetKeyDown (KeyCode.R)) {
			this.runSpeed = 2.0f;
		}
		if (Input.GetKeyUp (KeyCode.R)) {
			this.runSpeed = 1.0f;
		}
	}

	void FixedUpdate () {
		float h = Input.GetAxis ("Horizontal");
		float v = Input.GetAxis ("Vertical");
		// Vertical is passed first, then horizontal, and with R held each value can reach 2 in
		// magnitude instead of 1.
		this.geckoCharacter.Move(v * this.runSpeed, h * this.runSpeed);
	}

}
