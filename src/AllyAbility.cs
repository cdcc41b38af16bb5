using UnityEngine;
using System.Collections.Generic;

public class AllyAbility : PassiveAbility
{
    public PlayerTriggerCollider triggerCollider;
    public bool isAlly;
    public bool iFuckedWithYou;
    public float allyDefenseRadius;
    public LayerMask allyDefenseMask;

    private PathFindAbility pathFindAbility;
    private PeacefulAbility peacefulAbility;
    private AttackAbility attackAbility;

    private Animal ally;

    private List<AgressiveAbility> enemies;

    protected override void Awake()
    {
        base.Awake();

        enemies = new List<AgressiveAbility>();
    }

    protected override void Start()
    {
        base.Start();

        pathFindAbility = GetAbility<PathFindAbility>();
        peacefulAbility = GetAbility<PeacefulAbility>();
        attackAbility = GetAbility<AttackAbility>();
    }

    public void ForceStart()
    {
        Start();
    }

    public override void Act()
    {
        base.Act();

        if (!isAlly)
            return;

        if (enemies.Count > 0)
        {
            for (int i = enemies.Count - 1; i >= 0; i--)
            {
                AgressiveAbility agr = enemies[i];
                if (agr.GetAbility<Health>().Value == 0)
                {
                    enemies.RemoveAt(i);
                }
            }

            attackAbility.Act();
        }
        else
        {
            bool follow = false;
            RaycastHit[] hits = Physics.SphereCastAll(animal.transform.position, allyDefenseRadius, Vector3.up, allyDefenseRadius, allyDefenseMask);
            foreach (RaycastHit rh in hits)
            {
                Animal ani = rh.collider.GetComponent<Animal>();
                if (ani != null)
                {
                    AgressiveAbility agresive = ani.GetAbility<AgressiveAbility>();
                    if (agresive != null && agresive.activated)
                    {
                        pathFindAbility.target = ani.transform;
                    }
                    else if (ani == ally)
                    {
                        follow = true;
                    }
                }
            }

            if (!follow)
            {
                pathFindAbility.target = ally.transform;
            }
        }
    }
    
    public override bool CheckItem(GameObject item)
    {
        Animal a = item.GetComponent<Animal>();

        if (a != null)
        {
            AgressiveAbility ag = a.GetAbility<AgressiveAbility>();
            if (ag != null && ag.activated)
            {
                enemies.Add(ag);
            }
        }
        

        return base.CheckItem(item);
    }

    public override void UncheckItem(GameObject item)
    {
        Animal a = item.GetComponent<Animal>();

        if (a != null)
        {
            AgressiveAbility ag = a.GetAbility<AgressiveAbility>();
            if (ag != null)
            {
                enemies.Remove(ag);
            }
        }

        base.UncheckItem(item);
    }

    public void SetAlly(Animal animal)
    {
        BotManager.Instance.bots.Remove(this.animal as Bot);

        peacefulAbility.AddDeactivator(this);
        
        isAlly = true;

        ally = animal;

        this.animal.side = Animal.Side.Ally;

        pathFindAbility.target = ally.transform;

        triggerCollider.itemCheckers.Add(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (ally != null)
            ally.GetAbility<GetAllysAbility>().allies.Remove(this);
    }
}
