/*
 * A hunger stat that falls on every Act and drains Health while it sits at zero.
 */
using UnityEngine;

public class Satiety : StatAbility
{
	private Health health;

	public float lowingSpeed = 0.5f, damageSpeed = 1f;

	protected override void Start()
	{
		base.Start();

		health = GetAbility<Health>();
	}

	public override void Act()
	{
		base.Act();

		Value -= lowingSpeed * refreshTime;

		// Damage is applied only when Value is exactly 0, at damageSpeed per second of
		// refreshTime.
		if (Value == 0f)
		{
			health.ApplyDamage(damageSpeed * refreshTime, false);
		}
	}
}
