using UnityEngine;
using System.Collections.Generic;

public class AgressiveAbility : PassiveAbility
{
    public PlayerTriggerCollider triggerCollider;
    public float agressiveRadius = 20;
    public float letItGoRadius = 30;

    private float agressiveRadiusSquared;
    private float letItGoRadiusSquared;

    private Transform player;
    private PeacefulAbility peaceful;
    private PathFindAbility pathFinder;
    private AttackAbility attackAbility;
    private InvisibleAbility invisibleAbilityPlayer;
    private MoveAbility move;

    public bool activated;
    private Vector3 agressiveStartPos;

    [SerializeField]
    private List<Animal> otherAnimals;

    protected override void Start()
    {
        base.Start();

        agressiveRadiusSquared = agressiveRadius * agressiveRadius;
        letItGoRadiusSquared = letItGoRadius * letItGoRadius;

        otherAnimals = new List<Animal>();

        player = Player.Instance.transform;
        peaceful = GetAbility<PeacefulAbility>();
        pathFinder = GetAbility<PathFindAbility>();
        attackAbility = GetAbility<AttackAbility>();
        invisibleAbilityPlayer = Player.Instance.GetAbility<InvisibleAbility>();
        move = GetAbility<MoveAbility>();

        pathFinder.needToLookAtTarget = true;
    }

    public override void Act()
    {
        base.Act();

        if (!activated)
        {
            float distSqr = (animal.transform.position - player.position).sqrMagnitude;

            if (distSqr < agressiveRadiusSquared && !invisibleAbilityPlayer.activeInvisible)
            {
                activated = true;

                agressiveStartPos = animal.transform.position;

                if (peaceful != null) peaceful.AddDeactivator(this);
                pathFinder.target = player;

                triggerCollider.itemCheckers.Add(this);
            }
        }
        else
        {
            float distSqr = (agressiveStartPos - player.position).sqrMagnitude;

            if (distSqr > letItGoRadiusSquared)
            {
                DeactivateAgressive();
            }
            else if (invisibleAbilityPlayer.activeInvisible)
            {
                DeactivateAgressive();
            }
        }

        if (activated && otherAnimals.Count > 0)
        {
            move.AddDeactivator(this);
            attackAbility.Act();
        }
        else
        {
            move.RemoveDeactivator(this);
        }
    }

    void DeactivateAgressive()
    {
        activated = false;

        if (peaceful != null) peaceful.RemoveDeactivator(this);
        pathFinder.target = animal.transform;
    }

    public override bool CheckItem(GameObject item)
    {
        Animal otherAnimal = item.GetComponent<Animal>();

        if (otherAnimal != null)
            otherAnimals.Add(otherAnimal);

        return base.CheckItem(item);
    }

    public override void UncheckItem(GameObject item)
    {
        Animal otherAnimal = item.GetComponent<Animal>();

        if (otherAnimal != null)
            otherAnimals.Remove(otherAnimal);

        base.UncheckItem(item);
    }
}
