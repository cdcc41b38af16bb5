/*
 * Swaps this character for a copy of a ragdoll prefab. Load spawns the prefab at this object's
 * pose under the same parent, copies each bone's transform onto it, deactivates this object and
 * returns the hips bone. ExplosionLoad then pushes every ragdoll rigidbody from a point, while
 * PunchLoad sets the hips velocity directly away from a point.
 */
using System;
using UnityEngine;

public class RagdollLoader : MonoBehaviour 
{
	public GameObject ragdoll;

    public GameObject newModel;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}

	public Transform Load()
	{
		newModel = Instantiate(ragdoll, transform.position, transform.rotation);
		newModel.transform.parent = transform.parent;
		Transform[] bones = GetComponentsInChildren<Transform>();
		Transform[] ragdollBones = newModel.GetComponentsInChildren<Transform>();
		Transform punchedTransform = null;
		// Bones are matched by index, so both hierarchies must list transforms in the same order,
		// and the ragdoll needs at least as many.
		for(int i = 0; i < bones.Length; i++)
		{
			ragdollBones[i].position = bones[i].position;
			ragdollBones[i].rotation = bones[i].rotation;
			ragdollBones[i].localScale = bones[i].localScale;
            // If several names contain Hips or hips, the last one found is returned; if none do,
            // the result is null.
            if(ragdollBones[i].name.Contains("Hips") || ragdollBones[i].name.Contains("hips"))
            {
                punchedTransform = ragdollBones[i];
            }
		}
		gameObject.SetActive(false);
        return punchedTransform;
	}

    public void ExplosionLoad(Vector3 explosionPosition, float explosionForce)
    {
        Load();
        Rigidbody[] rigidbodies = newModel.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody body in rigidbodies)
        {
            body.AddExplosionForce(explosionForce, explosionPosition, 100f);
        }
    }

    public void PunchLoad(Vector3 explosionPosition, float explosionForce)
    {
        Transform punchedTransform = Load();
        if(punchedTransform != null)
        {
            Rigidbody rigidBody = punchedTransform.GetComponent<Rigidbody>();
            if(rigidBody != null)
            {
                // Speed equals explosionForce, aimed from the given point toward the hips.
                rigidBody.velocity = (punchedTransform.position - explosionPosition).normalized * explosionForce;
            }
        }
    }
}
