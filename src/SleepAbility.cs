/*
 * Puts the animal to sleep, either at a house tagged "Home" that the trigger reported or through
 * ForcedSleep. Both paths run SleepCoroutine and differ only in the sleepiness regen they pass:
 * 10000 from Act, forcedSleepRegen from ForcedSleep. The coroutine hides the button, deactivates
 * the other active abilities, fades to black and freezes time. After waiting it restores time,
 * regenerates sleepiness, refills health and reactivates the same abilities.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SleepAbility : ActiveAbility
{
	public Sprite sleepSprite;
	public PlayerTriggerCollider triggerCollider;

	//Sleep time
	/// <summary>
	/// Продолжительность сна в секундах
	/// </summary>
	public float sleepTime = 5;

	/// <summary>
	/// Регенерация уровня сонливости при сне
	/// </summary>
	public float forcedSleepRegen = 30;

	/// <summary>
	/// Дом с которым можно взаимодействовать
	/// </summary>
	private GameObject home;

	private Sleepinness sleepiness;
	private Health health;
	private List<Ability> disabledAbilities;

	protected override void Start()
	{
		base.Start();
		health = GetAbility<Health>();
		sleepiness = GetAbility<Sleepinness>();
		triggerCollider.itemCheckers.Add(this);
		//Вырубление активной кнопки
		gameObject.SetActive(false);
	}

	public override void Act()
	{
		base.Act();
		LANRIDORFlurry.Instance.pSetEventStr("Sleep");
		StartCoroutine(SleepCoroutine(10000));
	}

	public override bool CheckItem(GameObject item)
	{
		if (item.CompareTag("Home"))
		{
			home = item;
			//Активация кнопки
			AddActivator(home);
			return true;
		}
		return false;
	}

	public override void UncheckItem(GameObject item)
	{
		if (item.CompareTag("Home"))
		{
			//Вырубление кнопки
			RemoveActivator(home);
		}
	}

	public void ForcedSleep()
	{
		// This is paired with RemoveActivator(this) at the end of SleepCoroutine.
		AddActivator(this);
		LANRIDORFlurry.Instance.pSetEventStr("Forced sleep");
		StartCoroutine(SleepCoroutine(forcedSleepRegen));
	}

	private IEnumerator SleepCoroutine(float sleepinnessRegen)
	{
		//Вырубление кнопки
		button.gameObject.SetActive(false);
		disabledAbilities = new List<Ability>();
		foreach (var ability in animal.abilities)
		{
			// Only abilities that are active at this moment are recorded, so the closing loop
			// lifts the deactivator from exactly these.
			if (ability != this && ability.gameObject.activeSelf)
			{
				disabledAbilities.Add(ability);
				ability.AddDeactivator(this);
			}
		}
		//Затухание
		UIController.Instance.FadeTo(Color.black, 1);
		yield return new WaitForSeconds(1.5f);
		Time.timeScale = 0;
		UIController.Instance.ShowProgressBar(sleepSprite, 0, 1, sleepTime, true);
		//Ожидание
		float startTime = Time.realtimeSinceStartup;
		// Time.timeScale is 0 here, so a WaitForSeconds would never finish; this 6-second wait
		// runs on real time instead.
		while (startTime + 6 > Time.realtimeSinceStartup)
		{
			yield return 0;
		}
		Time.timeScale = 1f;
		UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1);
		//Регенерация хп и сонливости
		sleepiness.Regen(sleepinnessRegen);
		// Health is set to maxValue whatever its previous value was.
		health.Value = health.maxValue;
		foreach (var ability in disabledAbilities)
		{
			ability.RemoveDeactivator(this);
		}
		RemoveActivator(this);
	}
}
