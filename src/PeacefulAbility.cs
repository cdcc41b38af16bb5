using UnityEngine;

public class PeacefulAbility : PassiveAbility
{
    public float standPossibility = 0.5f;

    private PathFindAbility pathFinder;
    private Health health;

    private bool scared;

    protected override void Start()
    {
        base.Start();

        pathFinder = GetAbility<PathFindAbility>();
        health = GetAbility<Health>();
    }

    public override void Act()
    {
        base.Act();

        if (Random.value > standPossibility && health.Value == health.maxValue)
        {
            pathFinder.target = animal.transform;
        }
        else
        {
            pathFinder.target = BotManager.Instance.wayPoints.RandomItem();
        }
    }

    void Update()
    {
        if (!scared || pathFinder.TargetReached)
        {
            if (health.Value < health.maxValue)
            {
                scared = true;
                pathFinder.target = BotManager.Instance.wayPoints.RandomItem();
            }
        }
    }
}
