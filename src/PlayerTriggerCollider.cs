/*
 * Tracks objects inside this trigger and passes each enter and exit to every listed Ability to
 * check or uncheck the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerTriggerCollider : MonoBehaviour {

	public List<GameObject> collidedObjects;
	public List<Ability> itemCheckers;

	void OnTriggerEnter(Collider col) {
		if (!collidedObjects.Contains(col.gameObject)) {
			collidedObjects.Add(col.gameObject);
		}
		// Checkers run on every enter, even for an object already listed.
		for (int i = 0; i < itemCheckers.Count; i++) {
			itemCheckers[i].CheckItem(col.gameObject);
		}
	}

	void OnTriggerExit(Collider col) {
		collidedObjects.Remove(col.gameObject);
		for (int i = 0; i < itemCheckers.Count; i++) {
			itemCheckers[i].UncheckItem(col.gameObject);
		}
	}
}
