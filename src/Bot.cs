/*
 * Drives a wandering creature. Start caches its abilities, gives allies and bosses a coloured map
 * mark, and registers with BotManager. Registering leaves the bot inactive until BotManager's
 * distance check turns it on. Each frame the path-finding direction is fed to movement. OnDestroy
 * removes the bot from the manager's list, so the manager spawns a replacement.
 */
using LANRIDOR;
using System.Collections.Generic;
using UnityEngine;

public class Bot : Animal
{
    private MoveAbility moveAbility;
    private PathFindAbility pathFindAbility;

    public bool mustLookOnTarget = false;
    private Health health;
    void Start()
    {
        moveAbility = GetAbility<MoveAbility>();
        pathFindAbility = GetAbility<PathFindAbility>();

        CreateMark();

        health = GetAbility<Health>();

        if (BotManager.Instance != null)
        {
            BotManager.Instance.bots.Add(this);
            // BotManager.CheckBot switches the bot back on once the player is within
            // maxBotDistance.
            gameObject.SetActive(false);
        }
    }

    private void CreateMark()
    {


        // Allies get a green mark when they also have ChildAbility and yellow otherwise; bosses
        // get black, and other bots get no mark.
        if (GetAbility<AllyAbility>() != null)
        {
            var template = GamePrefabs.Instance.mapMark;
            mapMark = Instantiate(template, transform.position,
                template.transform.rotation);
            mapMark.transform.parent = GameManager.Instance.mapMarksContainer;

            var render = mapMark.GetComponentInChildren<Renderer>();
            var mat = render.material;

            if (GetAbility<ChildAbility>() != null)
            {
                mat.color = Color.green;
            }
            else
            {
                mat.color = Color.yellow;
            }

        }
        else
        if (GetAbility<BossAbility>() != null)
        {

            var template = GamePrefabs.Instance.mapMark;
            mapMark = Instantiate(template, transform.position,
                template.transform.rotation);
            mapMark.transform.parent = GameManager.Instance.mapMarksContainer;

            var render = mapMark.GetComponentInChildren<Renderer>();
            var mat = render.material;

            mat.color = Color.black;
        }
    }

    protected override void Update()
    {
        base.Update();
        // The world-space path direction becomes local, and its x and z are packed into x and y of
        // the move input.
        Vector3 dir = transform.InverseTransformDirection(pathFindAbility.moveDirection);
        moveAbility.moveDirection = new Vector3(dir.x, dir.z);
        if (mustLookOnTarget)
        {
            // Turning to face the target happens only once it is reached and while health is above
            // zero.
            if(pathFindAbility.TargetReached && health.Value > 0)
            {
                transform.LookAt(pathFindAbility.target.position.XZ(transform.position));
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if(BotManager.Instance != null)
        {
            // Removing the bot lowers bots.Count, so InstantiateBots spawns a replacement up to
            // maxBots.
            if (BotManager.Instance.bots != null)
                BotManager.Instance.bots.Remove(this);
        }
    }
}
