/*
 * Once its GameObject is destroyed, it withdraws that GameObject from the parent ability's
 * deactivators.
 */
using UnityEngine;

public class AbilityDelayedDeactivator : MonoBehaviour
{
	public Ability parent;

	private void OnDestroy()
	{
		parent.RemoveDeactivator(gameObject);
	}
}
