using UnityEngine;

public class NeutralAbility : PassiveAbility
{
    private Health health;
    private PeacefulAbility peacefulAbility;
    private AgressiveAbility agressiveAbility;

    public bool agresivStart;

    protected override void Start()
    {
        base.Start();

        health = GetAbility<Health>();
        peacefulAbility = GetAbility<PeacefulAbility>();
        agressiveAbility = GetAbility<AgressiveAbility>();

        if (!agresivStart)
        {
            agressiveAbility.AddDeactivator(this);
        }
        else
        {
            peacefulAbility.AddDeactivator(this);
        }
    }

    public override void Act()
    {
        base.Act();

        if (health.Value < health.maxValue)
        {
            peacefulAbility.AddDeactivator(this);
            agressiveAbility.RemoveDeactivator(this);
            AddDeactivator(this);
        }
    }
}
