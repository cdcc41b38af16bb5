/*
 * Runs the breeding cycle for the player. Start restores unborn and grown children from
 * PlayerPrefs. Touching a Home object while an active, non-child ally exists records that home as
 * an activator; Act then sends a random eligible ally there and runs a timed coroutine that spawns
 * an egg, makes the children and removes the mother from the ally list. Fed counts feedings to
 * trigger hatching and growing up. AllDie destroys the brood. The childs and grownChilds lists,
 * the home transform and the PlayerPrefs keys are shared between all of these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LANRIDOR;

public class MakeChildAbility : ActiveAbility 
{
    public PlayerTriggerCollider triggerCollider;
    public GameObject effectCamera;
    public StatBar childsTimerBar;
    public int childsPerBirth = 1;
    
    private GetAllysAbility getAllysAbility;
    private MoveAbility moveAbility;
    private Transform home;
    [SerializeField] private GameObject egg;
    private List<ChildAbility> childs;
    private List<GrownChild> grownChilds;
    public int feedTimes = 0;
    public int childsCount = 0;

	// Use this for initialization
	protected override void Start () 
    {
        base.Start();
        // In scene 0 Start stops here, so the lists are not created and this ability is not
        // registered with the trigger collider.
        if (Application.loadedLevel == 0)
            return;
        
        childs = new List<ChildAbility>();
        grownChilds = new List<GrownChild>();
        triggerCollider.itemCheckers.Add(this);
        getAllysAbility = GetAbility<GetAllysAbility>();
        moveAbility = GetAbility<MoveAbility>();
        // Children restored here get no female, so MakeChild does not count them again in
        // childsCount. The home field is also still unset, because only Act assigns it.
        childsCount = PlayerPrefs.GetInt("childsCount");

        for (int i = 0; i < childsCount; i++)
	    {
            ChildAbility curChild = MakeChild(null);
            curChild.animal.transform.position = curChild.animal.transform.position.RandomizeXZ(1f);    
	    }

        foreach (var child in childs)
        {
            child.ForceStart();
        }

        LoadGrownsChilds();

        //loadingAllydsChoilds
        if (childs.Count > 0)
            StartGrowUp();
	
	}
	


    public override void Act()
    {
        base.Act();
        
        // The first activator is the Home object that CheckItem added, and its transform becomes
        // the home for the egg and the new children.
        home = (activators[0] as GameObject).transform;

        // Only allies that CheckItem would take as a mother: active, and not a child.
        AllyAbility randomAlly = getAllysAbility.allies.FindAll(ally => ally.gameObject.activeSelf && ally.GetAbility<ChildAbility>() == null).RandomItem();
        // With no eligible mother or no home, every activator is dropped so the cycle does not
        // continue.
        if (randomAlly == null || home == null)
        {
            ClearActivators();
            return;
        }
        randomAlly.animal.transform.position = home.position;
        // The ability registers itself as an activator for the length of the coroutine. The loop
        // at the coroutine's end removes it along with the home.
        AddActivator(this);
        StartCoroutine(MakeChildCoroutine(randomAlly));
    }


    /// <summary>
    /// Uses the same eligibility rule as Act: the ally must be active and must not itself be a
    /// child. It always returns false, so the only effect is the mission progress and the recorded
    /// activator.
    /// </summary>
    public override bool CheckItem(GameObject item)
    {
        if (item.CompareTag("Home") && getAllysAbility.allies.Count > 0)
        {
            bool isMotherInWild = false;
            foreach (var ally in getAllysAbility.allies)
            {
                AllyAbility mother = ally.GetAbility<AllyAbility>();
                ChildAbility child = ally.GetAbility<ChildAbility>();
                if (mother == null || !mother.gameObject.activeSelf || child != null)
                    continue;

                isMotherInWild = true;
                break;
            }
            if (isMotherInWild)
            {
                Mission.Progress(TaskType.MoveFemaleToHome);
                AddActivator(item);
            }
        }
        return false;
    }

    /// <summary>
    /// Zeroes the three saved counters. Any grownChild_ position strings stay stored but are
    /// ignored, because LoadGrownsChilds reads only up to the count.
    /// </summary>
    public void Restart()
    {
        PlayerPrefs.SetInt("alliesCount", 0);
        PlayerPrefs.SetInt("childsCount", 0);
        PlayerPrefs.SetInt("grownChildsCount", 0);
    }


    public override void UncheckItem(GameObject item)
    {
        base.UncheckItem(item);
        if (item.CompareTag("Home"))
            RemoveActivator(item);
    }

    /// <summary>
    /// Starts the hatching scene around the egg field. Movement stays locked through this ability's
    /// deactivator until DeleteEggEnd removes it and hides the effect camera.
    /// </summary>
    public void DeleteEggStart(GameObject _egg)
    {
        animal.transform.LookAt(egg.transform.position.XZ(animal.transform.position));
        moveAbility.AddDeactivator(this);
        effectCamera.SetActive(true);
        Instantiate(GamePrefabs.Instance.makeChildParticles, egg.transform.position, Quaternion.identity);
        GameManager.Instance.FadeWindowsFor("DeleteEgg");
    }

    public void DeleteEggEnd()
    {
        foreach (var child in childs)
        {
            child.ShowByEggs();
        }
        egg.SetActive(false);
        moveAbility.RemoveDeactivator(this);
        effectCamera.SetActive(false);
    }

    /// <summary>
    /// Timeline: about 2 seconds of effects with the female pulled toward the player, a 1-second
    /// fade to black, a 3-second wait, then the egg and children appear as the screen fades back
    /// in.
    /// </summary>
    IEnumerator MakeChildCoroutine(AllyAbility female)
    {
        animal.transform.LookAt(female.transform.position.XZ(animal.transform.position));
        moveAbility.AddDeactivator(this);
        button.gameObject.SetActive(false);
        female.GetAbility<PathFindAbility>().target = animal.transform;
        female.AddDeactivator(this);
        effectCamera.SetActive(true);
        Instantiate(GamePrefabs.Instance.makeChildParticles, female.animal.transform.position, Quaternion.identity);
        float t = Time.time + 2;
        while (t > Time.time)
        {
            yield return 0;
        }

        UIController.Instance.FadeTo(Color.black, 1f);
        yield return new WaitForSeconds(3f);

        if (home != null) 
        { 
            egg = Instantiate(GamePrefabs.Instance.egg, home.position, GamePrefabs.Instance.egg.transform.rotation);
        }

        UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1f);
        // Random.Range with ints excludes the maximum, so childsPerBirth = 3 gives 0 to 2, and the
        // loop makes 1 to 3 children. With childsPerBirth = 1 it always returns 0.
        int extraChilds = Random.Range(0, childsPerBirth);
        for (int i = 0; i < extraChilds + 1; i++)
            MakeChild(female); 
        // The mother leaves the ally list and the saved ally count goes down by one. She stays in
        // the scene as parentFemale of the new children, and AllDie later uses that reference.
        if (female != null)
        {
            getAllysAbility.allies.Remove(female);
            getAllysAbility.alliesCount--;
            PlayerPrefs.SetInt("alliesCount", getAllysAbility.alliesCount);
            LANRIDORFlurry.Instance.pSetEventStr("Chidren born");
        }
        GameManager.Instance.AddMoney(100);
        
        moveAbility.RemoveDeactivator(this);
        // This clears both the Home activator and this ability's own activator, which Act added.
        while (activators.Count > 0)
        {
            RemoveActivator(activators[0]);
        }
        effectCamera.SetActive(false);
        childsTimerBar.gameObject.SetActive(true);
        Mission.Progress(TaskType.MakeAChild);
    }

    public void LoadGrownsChilds()
    {
        // Each grown child is rebuilt from the key "grownChild_" + index, whose value
        // AddGrownChild and RemoveGrownChild write with Vector3.ToString.
        int count = PlayerPrefs.GetInt("grownChildsCount");
        for (int i = 0; i < count; i++)
	    {
            string pos = PlayerPrefs.GetString("grownChild_" + i);
            Vector3 position = pos.Vector3FromString();
            ChildAbility curChild = MakeChild(null);
            curChild.ForceStart();
            curChild.animal.transform.position = position;
            GrownChild grownChild = new GrownChild(curChild, position);
            grownChilds.Add(grownChild);
            curChild.GrowUp();
	    }
    }

    public void AddGrownChild(ChildAbility grownChild)
    {
        int count = PlayerPrefs.GetInt("grownChildsCount");
        grownChilds.Add(new GrownChild(grownChild, grownChild.animal.transform.position));
        PlayerPrefs.SetInt("grownChildsCount", count + 1);
        // Every index is rewritten so the stored strings follow the current order of grownChilds.
        // The count above is the previous saved value plus one, not the list length.
        for (int i = 0; i < grownChilds.Count; i++)
        {
            PlayerPrefs.SetString("grownChild_" + i, grownChilds[i].position.ToString());
        }
    }

    public void RemoveGrownChild(ChildAbility grownChild)
    {
        // The match is made by child reference.
        for (int i = 0; i < grownChilds.Count; i++)
        {
            if (grownChilds[i].child == grownChild)
            {
                grownChilds.RemoveAt(i);
                break;
            }
        }
        // After a removal, the count shrinks and the indices below it are rewritten. The last old
        // key is left behind but falls outside the count.
        PlayerPrefs.SetInt("grownChildsCount", grownChilds.Count);
        for (int i = 0; i < grownChilds.Count; i++)
        {
            PlayerPrefs.SetString("grownChild_" + i, grownChilds[i].position.ToString());
        }
    }

    /// <summary>
    /// Keeps the position at the moment the child was recorded; later movement of the child does
    /// not update it.
    /// </summary>
    public class GrownChild
    {
        public ChildAbility child;
        public Vector3 position;

        public GrownChild(ChildAbility _child, Vector3 _position)
        {
            child = _child;
            position = _position;
        }
    }
    
    private ChildAbility MakeChild(AllyAbility female)
    {
        // Spawns the child near the player and 0.1 units above, then links it to this ability as
        // parent and to the current home.
        GameObject curChild = Instantiate(GamePrefabs.Instance.childBot, animal.transform.position.RandomizeXZ(1f) + 0.1f * Vector3.up, Quaternion.identity);
        Animal curChildAnimal = curChild.GetComponent<Animal>();
        ChildAbility curChildAbility = curChildAnimal.GetAbility<ChildAbility>();
        childs.Add(curChildAbility);
        curChildAbility.home = home;
        // Only newborns from the coroutine raise childsCount and hide their start model.
        if (female != null)
        {
            curChildAbility.parentFemale = female.animal;
            childsCount++;
            curChildAbility.startModel.SetActive(false);
        }
        curChildAbility.parent = this;
        // Each child becomes a deactivator of this ability; AllDie removes them again.
        AddDeactivator(curChildAbility);
        return curChildAbility;
    }

    /// <summary>
    /// Every feeding restarts each child's birth timer. Feeding 3 starts the egg scene, and feeding
    /// 5 passes the &gt; 4 check, so the counter resets and the whole brood grows up.
    /// </summary>
    public void Fed()
    {
        feedTimes++;
        foreach (ChildAbility child in childs)
        {
            child.childsBirthTime = Time.time;
        }
        if (feedTimes == 3)
        {
            DeleteEggStart(egg);
        }
        if (feedTimes > 4)
        {
            feedTimes = 0;
            AllGrowUp();
        }
    }

    public void AllGrowUp()
    {
        foreach (ChildAbility child in childs)
        {
            child.GrowUp();
            AddGrownChild(child);
            // Each grown child is saved with its position and subtracted from childsCount, and the
            // list is then emptied.
            childsCount--;
        }
        childs.Clear();
        Mission.Progress(TaskType.GrowAChild);
        childsTimerBar.gameObject.SetActive(false);
        LANRIDORFlurry.Instance.pSetEventStr("Chidren grown");
    }

    public void StartGrowUp()
    {
        foreach (ChildAbility child in childs)
        {
            child.GrowUp();
            AllyAbility grownAlly = child.GetAbility<AllyAbility>();
            if (grownAlly != null)
            {
                grownAlly.ForceStart();
                if (grownChilds.Exists(o => o.child == child))
                {
                    //child already exists like ally, so we do nothin'
                }
                else
                {
                    grownAlly.SetAlly(animal);
                    getAllysAbility.allies.Add(grownAlly);
                }
            }
        }
        childs.Clear();
        childsTimerBar.gameObject.SetActive(false);
    }

    public void AllDie()
    {
        // Requires at least one child whose parentFemale is set. The mother is taken from the
        // first child only and is removed from the allies and destroyed.
        getAllysAbility.allies.Remove(childs[0].parentFemale.GetAbility<AllyAbility>());
        Destroy(childs[0].parentFemale.gameObject);
        if (egg != null)
        {
            egg.gameObject.SetActive(false);
        }
        foreach (ChildAbility child in childs)
        {
            RemoveDeactivator(child);
            // The large damage kills the child through Health, and its map mark and object are
            // destroyed half a second later.
            child.animal.GetAbility<Health>().ApplyDamage(100000f);
            Destroy(child.animal.mapMark, 0.5f);
            Destroy(child.gameObject, 0.5f);
        }
        childs.Clear();

        GameManager.Instance.ShowInfo("All your childs starved to death.");
        MissionManager.Instance.Reset();
        childsTimerBar.gameObject.SetActive(false);
        LANRIDORFlurry.Instance.pSetEventStr("Chidren died");

    }
}
