/*
 * Collects the joints, rigidbodies and colliders under a root object so a ragdoll can stay frozen
 * until released. The constructor makes every rigidbody kinematic, fully constrained and free of
 * gravity. TurnOn undoes that, zeroes velocities, and applies explosion force from a point, which
 * defaults to the root's position.
 */
using System;
using UnityEngine;

[Serializable]
public class RagdollHelper
{
	public GameObject rootObject;

	public CharacterJoint[] joints;

	public Rigidbody[] rbs;

	public Collider[] colliders;
	
	public RagdollHelper(GameObject _rootObject)
	{
		this.rootObject = _rootObject;

		this.joints = rootObject.GetComponentsInChildren<CharacterJoint>();

		this.rbs = rootObject.GetComponentsInChildren<Rigidbody>();

		this.colliders = rootObject.GetComponentsInChildren<Collider>();

		foreach (Rigidbody rb in rbs) 
		{
			rb.isKinematic = true;
			rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
			rb.useGravity = false;
		}
	}
	

	public void TurnOn()
	{
		// Zero force releases the bodies without pushing them.
		TurnOn (0f);
	}
	
	public void TurnOn(Vector3 explosionPosition, float explosionForce)
	{
		foreach (Rigidbody rb in rbs) 
		{
			rb.constraints = RigidbodyConstraints.None;
			rb.isKinematic = false;
			rb.useGravity = true;
			rb.velocity = Vector3.zero;
		}
		
		// Force is applied in a second pass so that every body is already non-kinematic when
		// pushed.
		foreach (Rigidbody rb in rbs) 
		{
			rb.AddExplosionForce(explosionForce, explosionPosition, 100f);
		}
	}

	public void TurnOn(float explosionForce)
	{
		TurnOn (rootObject.transform.position, explosionForce);
	}
}
