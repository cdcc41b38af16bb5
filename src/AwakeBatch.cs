/*
 * Statically batches this GameObject's child meshes when it wakes.
 */
using UnityEngine;

public class AwakeBatch : MonoBehaviour
{
	void Awake ()
	{
		StaticBatchingUtility.Combine(gameObject);
	}
}
