/*
 * Recruits other animals into the player's group. On Start outside the menu it rebuilds the group
 * by reattaching existing ChildAbility animals and spawning prefab allies until the saved ally
 * count is reached. The trigger collider feeds CheckItem and UncheckItem, which keep the
 * activators and the current candidate in ally. Act then recruits that candidate up to a
 * level-based cap and saves the new counts to PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetAllysAbility : ActiveAbility
{
    public PlayerTriggerCollider triggerCollider;
    public AllyAbility ally;
    public List<AllyAbility> allies;

    public int alliesPerLevel = 1;

    public int alliesCount;

    private MakeChildAbility makeChildAbility;

    protected override void Start()
    {
        base.Start();

        // In the menu scene the ally list and the trigger registration are skipped.
        if (Application.loadedLevel == 0)
        {
            return;
        }

        allies = new List<AllyAbility>();
        triggerCollider.itemCheckers.Add(this);

        makeChildAbility = GetAbility<MakeChildAbility>();
        SpawnAllies();
    }
    private void SpawnAllies()
    {
        // A missing key reads as 0, so a fresh save spawns no prefab allies.
        alliesCount = PlayerPrefs.GetInt("alliesCount");

        if (makeChildAbility != null)
        {
            // Only when this animal has MakeChildAbility: each ChildAbility in the scene that has
            // an AllyAbility is bound to this animal and listed.
            var childs = FindObjectsOfType<ChildAbility>();
            foreach (var child in childs)
            {
                var allyAbility = child.GetAbility<AllyAbility>();
                if (allyAbility != null)
                {
                    allyAbility.SetAlly(animal);
                    allies.Add(allyAbility);
                }
            }
        }

        // Spawning starts at childsCount: with alliesCount 5 and childsCount 2, three prefab
        // allies are created, and if childsCount is at least alliesCount the loop does not run.
        var childsCount = PlayerPrefs.GetInt("childsCount");

        for (int i = childsCount; i < alliesCount; i++)
        {
            var ally = Instantiate(GamePrefabs.Instance.allys.RandomItem(), animal.transform.position.RandomizeXZ(2), animal.transform.rotation);
            var allyAnimal = ally.GetComponent<Animal>();
            var allyAbility = allyAnimal.GetAbility<AllyAbility>();

            // The new object's Start has not run yet when Instantiate returns, so ForceStart is
            // called before SetAlly.
            allyAbility.ForceStart();

            allyAbility.SetAlly(animal);
            allies.Add(allyAbility);
        }
    }

    public override void Act()
    {
        base.Act();
     
        // The cap is level*alliesPerLevel + 1: at level 2 with one per level up to 3 allies fit,
        // and at that count Act only shows the upgrade message.
        if (allies.Count >= level*alliesPerLevel + 1)
        {
            Debug.Log("Allies overflow");
            LANRIDOR.GameManager.Instance.ShowInfo("Upgrade your group ability in shop to get more animals!");
            return;
        }

        // Recruits only a candidate that is not yet an ally; removing its GameObject from
        // activators can leave this ability inactive if it was the last one.
        if (ally != null && !ally.isAlly)
        {
            ally.SetAlly(animal);
            alliesCount++;
            PlayerPrefs.SetInt("alliesCount", alliesCount);
            RemoveActivator(ally.animal.gameObject);
            allies.Add(ally);
            LANRIDOR.GameManager.Instance.ShowInfo("You've got a new animal in your group!");

            // An animal without ChildAbility counts toward FindFemale; a child instead raises and
            // saves the child count and is passed to RemoveGrownChild, which needs
            // makeChildAbility to be set.
            if (ally.GetAbility<ChildAbility>() == null)
            {
                Mission.Progress(TaskType.FindFemale, 1);
                LANRIDORFlurry.Instance.pSetEventStr("New ally");
            }
            else
            {
                makeChildAbility.childsCount++;
                PlayerPrefs.SetInt("childsCount", makeChildAbility.childsCount);
                makeChildAbility.RemoveGrownChild(ally.GetAbility<ChildAbility>());
                Mission.Progress(TaskType.GetChildToAGroup, 1);
                LANRIDORFlurry.Instance.pSetEventStr("Child is in group");
            }
        }
    }
    public override bool CheckItem(GameObject item)
    {
        if (item.CompareTag("ally"))
        {
            var animal = item.GetComponent<Animal>();
            if (animal != null)
            {
                var behaviour = animal.GetAbility<AllyAbility>();
                var childAbility = animal.GetAbility<ChildAbility>();
                var health = animal.GetAbility<Health>();
                // Accepts only a living animal that is not yet an ally, and a child only while its
                // ChildAbility object is inactive.
                if (!behaviour.isAlly && health.Value > 0)
                {
                    if (childAbility == null || !childAbility.gameObject.activeSelf)
                    {
                        AddActivator(item);
                        ally = behaviour;
                    }
                }
            }

            // Any ally-tagged item reports true, even when it was not accepted as a candidate.
            return true;
        }
        return false;
    }
    /// <summary>
    /// Another candidate is picked from the activators whose Animal's AllyAbility is not yet an
    /// ally.
    /// </summary>
    public override void UncheckItem(GameObject item)
    {
        if (item.CompareTag("ally"))
        {
            RemoveActivator(item);
            ally = null;

            foreach(var activator in activators)
            {
                // Casting each activator to GameObject with an Animal holds because CheckItem adds
                // only such items.
                var allyAbility = ((GameObject)activator).GetComponent<Animal>().GetAbility<AllyAbility>();
                if (allyAbility != null && !allyAbility.isAlly)
                {
                    ally = allyAbility;
                    break;
                }
            }
        }
    }
}
