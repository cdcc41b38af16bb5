/*
 * Spawns startup objects once when this component wakes, then removes the component. Persistent
 * prefabs survive scene loads and are spawned only once per session, because a static list
 * remembers them. It then spawns every non-null scene prefab and one pick from randomSpawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldInit : MonoBehaviour
{
	public static List<GameObject> instantiatedObjects;
	public 		GameObject[] 		prefabs;
	public 		GameObject[] 		dontDestroyOnLoadPrefabs;
	public 		GameObject[]		randomSpawn;
	
	void Awake()
	{
		if(instantiatedObjects == null)
		{
			instantiatedObjects = new List<GameObject>();
		}
		
		for(int i = 0; i < dontDestroyOnLoadPrefabs.Length; i++)
		{
			if(!instantiatedObjects.Contains(dontDestroyOnLoadPrefabs[i]))
			{
				GameObject persistent = Instantiate(dontDestroyOnLoadPrefabs[i]);
				DontDestroyOnLoad(persistent);
				// The prefab, not the clone, is recorded, so a later WorldInit listing the same
				// prefab skips it.
				instantiatedObjects.Add(dontDestroyOnLoadPrefabs[i]);
			}
		}

		for(int i = 0; i < prefabs.Length; i++)
		{
			if(prefabs[i] != null)
			{
				Instantiate(prefabs[i]);
			}
		}
		if(randomSpawn != null)
		{
			if(randomSpawn.Length > 0)
			{
				GameObject prefab = randomSpawn.RandomItem();
				if(prefab != null)
				{
					Instantiate(prefab);
				}
			}
		}
		Destroy(this);
	}
	
	bool Contains(int[] array, int number)
	{
		for(int i = 0; i < array.Length; i++)
		{
			if(array[i] == number) return true;
		}
		return false;
	}

	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
