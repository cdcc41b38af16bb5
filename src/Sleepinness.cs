/*
 * A sleep stat that falls on every Act and forces the sleep ability once it drops to 5 or below.
 */
using UnityEngine;

public class Sleepinness : StatAbility
{
	public float decreaseSpeed = 0.3f;

	private SleepAbility sleepAbility;
	protected override void Start()
	{
		base.Start();

		sleepAbility = this.GetAbility<SleepAbility>();
	}

	public override void Act()
	{
		base.Act();

		Value -= decreaseSpeed * refreshTime;

		// ForcedSleep is called on every Act for as long as Value stays at or below 5.
		if (Value <= 5f)
		{
			sleepAbility.ForcedSleep();
		}
	}

	/// <summary>
	/// Regen adds the given amount straight to Value, with no scaling by refreshTime.
	/// </summary>
	public void Regen(float regen)
	{
		Value += regen;
	}
}
