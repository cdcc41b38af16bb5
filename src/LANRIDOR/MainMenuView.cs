/*
 * On Awake, unless showTopPanel is set, destroys the object named PanelTop and resets PanelMain's
 * local position and size delta to zero.
 */
using UnityEngine;

namespace LANRIDOR
{
	public class MainMenuView : MonoBehaviour
	{
		public bool showTopPanel = false;

		void Awake ()
		{
			if (showTopPanel == false) {
				Destroy (GameObject.Find ("PanelTop"));
				GameObject.Find ("PanelMain").GetComponent<RectTransform> ().localPosition = new Vector3 (0f, 0f, 0f);
				GameObject.Find ("PanelMain").GetComponent<RectTransform> ().sizeDelta = new Vector2 (0f, 0f);
			}
		}
	}
}
