/*
 * A special attack that can be activated only while the normal attack is active. Each use spends
 * endurance, starts a ten second button cooldown and damages every opposing animal inside the
 * trigger collider.
 */
using UnityEngine;

public class SuperAttackAbility : ActiveAbility
{
	public float enduranceCost = 25f;

	public PlayerTriggerCollider triggerCollider;

	private AttackAbility attackAbility;
	private Endurance endurance;

	protected override void Start()
	{
		base.Start();

		attackAbility = this.GetAbility<AttackAbility>();
		endurance = this.GetAbility<Endurance>();
	}

	protected override void Update()
	{
		base.Update();

		// The activator is refreshed every frame, so the special attack is available only while
		// AttackAbility is active.
		if (attackAbility.active)
		{
			AddActivator(this);
		}
		else
		{
			RemoveActivator(this);
		}
	}

	public override void Act()
	{
		base.Act();

		// With the default cost of 25, nothing happens and no cooldown starts if less than 25
		// endurance is left.
		if (endurance.Value >= enduranceCost)
		{
			endurance.Value -= enduranceCost;

			buttonCoolDown.SetTimer(10f);

			animal.animator.SetTrigger("specialAttack");

			foreach (var obj in triggerCollider.collidedObjects)
			{
				if(obj == null)
				{
					// A destroyed entry is skipped; the colliders after it still take damage.
					continue;
				}
				var otherAnimal = obj.GetComponent<Animal>();

				// Animals on the same side as the attacker take no damage.
				if (otherAnimal != null && otherAnimal.side != animal.side)
				{
					var health = otherAnimal.GetAbility<Health>();

					if (health != null)
					{
						// The damage scales with the ability's level: level 2 deals 25 + 20 = 45.
						health.ApplyDamage(25f + (level * 10f), true);

						if (playerAbility)
						{
							// Only the player's version of the ability updates the enemy health
							// display, using the remaining fraction of health.
							attackAbility.ShowEnemyHealth(health.Value / health.maxValue);
						}
					}
				}
			}
		}
	}
}
