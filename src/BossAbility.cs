using UnityEngine;

public class BossAbility : PassiveAbility
{
    private Transform startPos;

    private AgressiveAbility agressiveAbility;
    private PathFindAbility pathFindAbility;

    protected override void Start()
    {
        base.Start();

        startPos = new GameObject("BossStartPos").transform;
        startPos.position = transform.position;
        startPos.parent = LANRIDOR.GameManager.Instance.mapMarksContainer;

        agressiveAbility = GetAbility<AgressiveAbility>();
        pathFindAbility = GetAbility<PathFindAbility>();
    }
}
