/*
 * Gives this object a blue map marker, spawned from a shared prefab under the map marks container
 * and destroyed along with the object.
 */
using UnityEngine;

public class Human : MonoBehaviour {
	GameObject mapMark;
	
	// Use this for initialization
	void Start () {
		CreateMark();		
	}
	
	void CreateMark()
	{
		GameObject prefab = GamePrefabs.Instance.mapMark; 
		mapMark = Instantiate(prefab, transform.position, prefab.transform.rotation);
		mapMark.transform.parent = LANRIDOR.GameManager.Instance.mapMarksContainer;
		
		Renderer renderer = mapMark.GetComponentInChildren<Renderer>();
		
		// Reading renderer.material gives this renderer its own material copy, so the blue tint
		// affects only this marker.
		Material material = renderer.material;
		
		material.color = Color.blue;
	}
	
	void OnDestroy() 
	{
		Destroy(mapMark);
	}
	
}
