/*
 * Offers actions to add money through GameManager and to wipe PlayerPrefs then reload the scene,
 * but the object destroys itself on Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using LANRIDOR;

public class NotFinalVersionAddMoney : MonoBehaviour {

	void Start () {
		Destroy (gameObject);
	}

	public void AddMoney(int count)
	{
		GameManager.Instance.Reward (count);
	}

	public void ClearPlayerPrefs()
	{
		PlayerPrefs.DeleteAll ();
		SceneManager.LoadScene (Application.loadedLevel);
	}
	
	void Update () {
	
	}
}
