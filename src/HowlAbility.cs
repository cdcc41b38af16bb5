/*
 * Howl adds 3 to the move delay, plays the howl animation and raises endurance.
 */
using UnityEngine;

public class HowlAbility : ActiveAbility
{
    private Endurance endurance;
    private MoveAbility move;

    protected override void Start()
    {
        base.Start();
        endurance = GetAbility<Endurance>();
        move = GetAbility<MoveAbility>();
    }
    public override void Act()
    {
        base.Act();
        // Cooldown shrinks by 5/60 per level: level 2 gives 50/60, about 0.83.
        buttonCoolDown.CD_multiplier = (60 - 5*level)/60.0f;
        move.delay = move.delay + 3;
        animal.animator.SetTrigger("howl");
        endurance.Value += 9999999;
    }
}
