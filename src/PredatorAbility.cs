/*
 * Lets an animal feed on enemies that enter its trigger, where an enemy is any animal on a
 * different side. An enemy already dead on contact is tagged as food and passed straight to
 * EatAbility. A living one is tracked, and each Act checks its Health until the value reaches 0,
 * then also passes it to GrabAbility. Leaving the trigger stops the tracking and clears the food
 * if that item was the eat target.
 */
using UnityEngine;
using System.Collections.Generic;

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
        // A list cannot change during foreach, so after removing a destroyed entry the loop
        // breaks. At most one such entry is dropped per tick.
        foreach (Health each in itemsToCheck)
        {
            if (each != null)
            {
                // A dead tracked animal stays in the list, so it is handed to EatAbility again on
                // every tick until it leaves the trigger.
                if (each.Value == 0)
                {
                    Animal deadAnimal = each.animal;
                    deadAnimal.tag = "food";
                    eatAbility.food = Food.Check(deadAnimal.gameObject);
                    eatAbility.CheckItem(deadAnimal.gameObject);
                    if (grabAbility != null)
                        grabAbility.CheckItem(deadAnimal.gameObject);
                }
            }
            else
            {
                itemsToCheck.Remove(each);
                break;
            }
        }
    }


    public override bool CheckItem(GameObject item)
    {
        Animal otherAnimal = item.GetComponentInChildren<Animal>(true);
        if (otherAnimal != null && otherAnimal.side != animal.side)
        {
            Health otherHealth = otherAnimal.GetAbility<Health>();
            if (otherHealth != null)
            {


                // Prey that is dead on contact goes only to EatAbility and returns true.
                // GrabAbility sees it only through the tracked path in Act.
                if (otherHealth.Value == 0)
                {
                    otherAnimal.tag = "food";
                    eatAbility.food = Food.Check(item);
                    eatAbility.CheckItem(item);
                    return true;
                }
                else
                {
                    if (otherHealth != null)
                        itemsToCheck.Add(otherHealth);
                }
            }
        }
        return false;
    }

    public override void UncheckItem(GameObject item)
    {
        base.UncheckItem(item);
        // The food reference is cleared only when this item was an activator of EatAbility.
        if (eatAbility.RemoveActivator(item))
        {
            eatAbility.food = null;
        }
        Animal otherAnimal = item.GetComponentInChildren<Animal>(true);
        if (otherAnimal != null && otherAnimal.side != animal.side)
        {
            Health otherHealth = otherAnimal.GetAbility<Health>();
            if (otherHealth != null)
            {
                itemsToCheck.Remove(otherHealth);

            }
        }
    }
}
