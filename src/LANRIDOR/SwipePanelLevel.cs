/*
 * While SetActiveSwipe(true) is in effect, eases the object's x toward its start position plus the
 * horizontal pointer drag since activation, clamped between leftBorderX and half the screen width.
 */
using UnityEngine;

namespace LANRIDOR
{
	public class SwipePanelLevel : MonoBehaviour
	{
		public bool isOn = false;
		public float speed = 1f;
		public float leftBorderX = 0f;
		Transform tr;
		RectTransform rtr;

		Vector3 target, targetStart, posStart, posDelta;
		float px;

		void Awake ()
		{
			tr = GetComponent<Transform> ();
			rtr = GetComponent<RectTransform> ();
		}

		public void SetActiveSwipe (bool b)
		{
			isOn = b;
			if (isOn) {
				targetStart = Input.mousePosition;
				posStart = tr.position;
				px = tr.position.x;
			}
		}

		void Update ()
		{
			if (isOn) {
				target = posStart + new Vector3 ((Input.mousePosition - targetStart).x, 0, 0);
				// Lerping by deltaTime times speed closes a fraction of the gap each frame; with
				// speed 1 at 0.02 s, it closes 2% of the gap.
				px = Mathf.Lerp (px, target.x, Time.deltaTime * speed);
				tr.position = new Vector3 (px, tr.position.y, tr.position.z);

				if (leftBorderX > tr.position.x) {
					tr.position = new Vector3 (leftBorderX, tr.position.y, tr.position.z);
					px = leftBorderX;
				} else if (tr.position.x > Screen.width / 2) {
					tr.position = new Vector3 (Screen.width / 2, tr.position.y, tr.position.z);
					px = Screen.width / 2;
				}
			}
		}
	}
}
