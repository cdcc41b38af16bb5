/*
 * Gives lazy, cached access to the scene's GamePointsManager, which holds boss spawn transforms
 * and also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GamePointsManager : MonoBehaviour {

	static GamePointsManager instance;

	public UnityEngine.Transform[] bossSpawns;
	public static GamePointsManager Instance {
		get	{
			if (instance == null) {
				instance = GameObject.FindObjectOfType<GamePointsManager> ();
			}
			return instance;
		}
	}

}
