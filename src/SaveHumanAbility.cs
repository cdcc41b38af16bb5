/*
 * Rescues a human from being eaten. Humans that enter the player's trigger are added to a list and
 * registered as activators, and they are removed again when they leave. Act starts at most one
 * Action coroutine at a time. Action deactivates all of the animal's abilities, plays the howl and
 * fades to black. It then destroys the first listed human, lifts the deactivators and fades back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Сохранение человека от сжирания
/// </summary>
public class SaveHumanAbility : ActiveAbility
{
	public PlayerTriggerCollider trigger;
	private List<Human> humans;

	private Coroutine actionCoroutine;

	private HowlAbility howl;

	protected override void Awake()
	{
		disableAbilityItself = false;
		humans = new List<Human>();
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		trigger.itemCheckers.Add(this);
		howl = GetAbility<HowlAbility>();
	}

	public override void Act()
	{
		base.Act();
		// A repeat Act while Action is still running does nothing, because the handle is set back
		// to null only when Action ends.
		if (actionCoroutine == null)
		{
			actionCoroutine = StartCoroutine(Action());
		}
	}

	public override bool CheckItem(GameObject item)
	{
		var human = item.GetComponent<Human>();
		if (human != null)
		{
			humans.Add(human);
			AddActivator(human);
			return true;
		}
		return false;
	}

	public override void UncheckItem(GameObject item)
	{
		var human = item.GetComponent<Human>();
		if (human != null)
		{
			humans.Remove(human);
			RemoveActivator(human);
		}
	}

	private void Save()
	{
		if (humans.Count == 0)
		{
			return;
		}
		Destroy(humans[0].gameObject);
		humans.RemoveAt(0);
	}

	private IEnumerator Action()
	{
		foreach (var ability in animal.abilities)
		{
			ability.AddDeactivator(this);
		}
		howl.Act();
		yield return new WaitForSeconds(2);
		UIController.Instance.FadeTo(Color.black, 1);
		float time = Time.realtimeSinceStartup;
		// This 3-second wait uses real time, so it lasts the same whatever Time.timeScale is,
		// unlike the scaled WaitForSeconds(2) above.
		while (time + 3 > Time.realtimeSinceStartup)
		{
			yield return 0;
		}
		// Removes the oldest human still in range, the first entry in the list, if one is left.
		Save(); 
		foreach (var ability in animal.abilities)
		{
			ability.RemoveDeactivator(this);
		}
		UIController.Instance.FadeTo(Color.clear, 1);
		actionCoroutine = null;
	}
}
