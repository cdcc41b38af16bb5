using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Checks enemy animals in range and, once any reaches zero health, tags it as food for eating and
/// grabbing.
/// </summary>
public class PredatorAbility : PassiveAbility 
{
    public PlayerTriggerCollider triggerCollider;
    public bool playerCanMoveAnimals;

    
    private EatAbility eatAbility;
    private GrabAbility grabAbility;
    private List<Health> itemsToCheck;
	// Use this for initialization
	protected override void Start () 
    {
        base.Start();
        eatAbility = animal.GetAbility<EatAbility>();
        grabAbility = GetAbility<GrabAbility>();
        triggerCollider.itemCheckers.Add(this);
        itemsToCheck = new List<Health>();
	}

    public override void Act()
    {
        base.Act();
        foreach (Health each in itemsToCheck)
        {
            if (each != null)
            {
                if (each.Value == 0)
                {
                    Animal animal = each.animal;
                    animal.tag = "food";
                    eatAbility.food = Food.Check(animal.gameObject);
                    eatAbility.CheckItem(animal.gameObject);
                    if (grabAbility != null)
                        grabAbility.CheckItem(animal.gameObject);
                }
            }
            else
            {
                // Removing from the list while looping through it breaks the enumerator, so the
                // loop stops here and the rest wait for the next Act.
                itemsToCheck.Remove(each);
                break;
            }
        }
    }


    public override bool CheckItem(GameObject item)
    {
        Animal entyAnimal = item.GetComponentInChildren<Animal>(true);
        // Same-side animals are never eaten.
        if (entyAnimal != null && entyAnimal.side != animal.side)
        {
            Health aHealth = entyAnimal.GetAbility<Health>();
            if (aHealth != null)
            {


                if (aHealth.Value == 0)
                {
                    entyAnimal.tag = "food";
                    eatAbility.food = Food.Check(item);
                    eatAbility.CheckItem(item);
                    return true;
                }
                else
                {
                    // Live enemies are watched so they can be eaten once they die.
                    if (aHealth != null)
                        itemsToCheck.Add(aHealth);
                }
            }
        }
        return false;
    }

    public override void UncheckItem(GameObject item)
    {
        base.UncheckItem(item);
        // A food target that leaves range is cleared only when it was the active one.
        if (eatAbility.RemoveActivator(item))
        {
            eatAbility.food = null;
        }
        Animal entyAnimal = item.GetComponentInChildren<Animal>(true);
        if (entyAnimal != null && entyAnimal.side != animal.side)
        {
            Health aHealth = entyAnimal.GetAbility<Health>();
            if (aHealth != null)
            {
                itemsToCheck.Remove(aHealth);

            }
        }
    }
}
