/*
 * Shows a cooldown over the parent Button. SetTimer fixes an end time, and each LateUpdate
 * disables the button until then while the Image fill shrinks from 1 toward 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class btnCd : MonoBehaviour {

	public float timer;
	public float duration;
	public float startTimer;
	public int water;
	public int energy;
	
	public float CD_multiplier = 1.0f;
	
	Button button;

	void Start () {
		this.button = gameObject.transform.parent.GetComponent<Button> ();
	}
	
	void LateUpdate () {
		if(timer > Time.time)
		{
			GetComponent<Image>().enabled = true;
			button.interactable = false;		
		}
		else
		{
				button.interactable = true;
		}
		
		GetComponent<Image>().fillAmount = (timer - Time.time) / duration;
	}

	public void SetTimer(float xTime)
	{
		// For example, xTime 4 with a multiplier of 1.5 gives a six-second cooldown.
		duration = xTime * CD_multiplier;
		startTimer = Time.time;
		timer = Time.time + duration;
	}
}
