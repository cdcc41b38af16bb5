using UnityEngine;

public class ChildAbility : PassiveAbility
{
    public float eatFoodRadius = 0.5f;
    public PlayerTriggerCollider triggerCollider;
    public Transform home;
    public Animal parentFemale;
    public MakeChildAbility parent;
    public LayerMask foodLayerMask;

    public GameObject startModel;
    public bool grown;

    private EatAbility eatAbility;
    private PathFindAbility pathFindAbility;
    private PeacefulAbility peacefulAbility;
    private AllyAbility allyAbility;
    private MoveAbility moveAbility;

    private Transform runTargetTransform;

    private PeacefulAbility parentPeacefulAbility;
    private AllyAbility parentAllyAbility;
    private PathFindAbility parentPathFindAbility;

    private Health healthAbility;

    public float childsBirthTime;

    private bool started;
    
    protected override void Start()
    {
        // ForceStart may run this before Unity does; the setup is done once.
        if (started)
        {
            return;
        }
        started = true;
        base.Start();

        pathFindAbility = GetAbility<PathFindAbility>();
        peacefulAbility = GetAbility<PeacefulAbility>();
        allyAbility = GetAbility<AllyAbility>();
        moveAbility = GetAbility<MoveAbility>();
        healthAbility = GetAbility<Health>();

        if (parentFemale != null)
        {
            parentAllyAbility = parentFemale.GetAbility<AllyAbility>();
            parentAllyAbility.AddDeactivator(this);

            parentPeacefulAbility = parentFemale.GetAbility<PeacefulAbility>();
            parentPeacefulAbility.AddDeactivator(this);

            parentPathFindAbility = parentFemale.GetAbility<PathFindAbility>();
            parentPathFindAbility.target = transform;
        }

        peacefulAbility.AddDeactivator(this);
        allyAbility.AddDeactivator(this);

        if (home != null)
        {
            runTargetTransform = new GameObject("childRunTarget").transform;
            runTargetTransform.position = home.position;
        }

        moveAbility.speedMultiplyer = 0.25f;
        
        childsBirthTime = Time.time;

        triggerCollider.itemCheckers.Add(this);
    }

    public void ForceStart()
    {
        Start();
    }

    public override void Act()
    {
        base.Act();

        // A child without a home has nowhere to run to.
        if (runTargetTransform == null || home == null)
        {
            return;
        }

        float randX = Random.Range(-1f, 1f) * eatFoodRadius;
        float randZ = Random.Range(-1f, 1f) * eatFoodRadius;

        runTargetTransform.position = home.position + new Vector3(randX, 0, randZ);
        pathFindAbility.target = runTargetTransform;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (runTargetTransform != null)
        {
            Destroy(runTargetTransform.gameObject);
        }
    }

    public void ShowByEggs()
    {
        startModel.SetActive(true);
    }

    public void GrowUp()
    {
        parent.RemoveDeactivator(this);

        triggerCollider.itemCheckers.Remove(this);

        allyAbility.RemoveDeactivator(this);

        AddDeactivator(this);

        moveAbility.speedMultiplyer = 1;

        animal.transform.localScale = Vector3.one * 2;

        if (parentFemale != null)
            Destroy(parentFemale.gameObject, 0.1f);
    }
    
    void Update()
    {
        parent.childsTimerBar.FillAmount = 1 - ((Time.time - childsBirthTime) / 120f);

        if (childsBirthTime + 120 < Time.time)
        {
            parent.AllDie();
        }
    }
}
