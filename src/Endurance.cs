/*
 * Regenerates this stat every tick at a rate that movement input lowers. It halves the mover's
 * speed multiplier while the stat is low and doubles it again when the stat is back to normal.
 */
using UnityEngine;

public class Endurance : StatAbility 
{
    public float regenRate = 10f;

    private MoveAbility moveAbility;
    private AttackAbility attackAbility;
	// Use this for initialization
	protected override void Start () 
    {
        moveAbility = GetAbility<MoveAbility>();
        attackAbility = GetAbility<AttackAbility>();

        base.Start();
	}

    public override void Act()
    {
        base.Act();
        float regen = regenRate;
        // Only the forward/back axis counts. With regenRate 10, |y| = 0.3 gives 5 per second and
        // |y| = 0.8 gives 0, which is then scaled by refreshTime.
        float move = Mathf.Abs(moveAbility.moveDirection.y);
        if (move > 0)
        {
            if(move > 0.5f)
                regen = 0;
            else
                regen /= 2;
        }
        Value += regen * refreshTime;
    }

    public void Change(float change)
    {
        Value += change;
    }

    protected override void OnLowValue()
    {
        base.OnLowValue();
        moveAbility.speedMultiplyer /= 2;
    }

    protected override void OnNormalValue()
    {
        base.OnNormalValue();
        if (moveAbility != null)
            moveAbility.speedMultiplyer *= 2;
    }

}
