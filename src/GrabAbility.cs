/*
 * Lets an animal pick up a Food in its mouth and then drop it or feed children with it. CheckItem
 * keeps the first acceptable food as the candidate and, when MakeChildAbility exists, collects
 * visible children in childs. Act toggles between two branches. With nothing held it parents the
 * food to the mouth and blocks AttackAbility by adding itself as a deactivator. With something
 * held it either feeds children or drops the food on the ground, then looks for a new candidate.
 * Update and UncheckItem keep the button sprite and the attack block in step with what is held.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GrabAbility : ActiveAbility
{
    public PlayerTriggerCollider triggerCollider;
    public Transform mouth;

    public Image buttonImage;
    public Sprite grabSprite;
    public Sprite releaseSprite;
    public Sprite feedSprite;

    public LayerMask layerMask;

    private EatAbility eatAbility;
    private AttackAbility attackAbility;

    private MakeChildAbility makeChildAbility;
    private List<ChildAbility> childs;

    private Food food;
    public Food foodInMouth;

    protected override void Start()
    {
        base.Start();
        eatAbility = GetAbility<EatAbility>();
        attackAbility = GetAbility<AttackAbility>();
        triggerCollider.itemCheckers.Add(this);
        makeChildAbility = GetAbility<MakeChildAbility>();
        if (makeChildAbility != null)
        {
            // childs stays null without MakeChildAbility; later code checks makeChildAbility or
            // childs before touching it.
            childs = new List<ChildAbility>();
        }
    }

    public override void Act()
    {
        base.Act();

        if (foodInMouth == null)
        {
            if (food != null)
            {
                foodInMouth = food;
                // This ability itself is the deactivator, so attacking stays off while something
                // is held.
                attackAbility.AddDeactivator(this);
                if (attackAbility.enemyHealthBar != null)
                {
                    attackAbility.enemyHealthBar.gameObject.SetActive(false);
                }
                foodInMouth.transform.parent = mouth;
                foodInMouth.transform.localPosition = Vector3.zero;
                foodInMouth.transform.localRotation = Quaternion.identity;
                foodInMouth.SetTrigger(true);
                if (playerAbility)
                {
                    buttonImage.sprite = releaseSprite;
                }
            }
        }
        else 
        {
            if (playerAbility)
            {
                buttonImage.sprite = grabSprite;
                // With children nearby, the food is moved far below the scene and Fed is called
                // instead of dropping it.
                if (makeChildAbility != null && childs.Count > 0)
                {
                    foodInMouth.transform.position = Vector3.down * 9999;
                    makeChildAbility.Fed();
                }
                else
                {
                    RaycastHit hitInfo;
                    // Casts 1 unit down the animal's own down axis from the mouth, ignoring
                    // trigger colliders; on a hit at height 0 the food lands at 0.2, and without a
                    // hit it stays where it was released.
                    var ray = new Ray(mouth.transform.position, -animal.transform.up);
                    if (Physics.Raycast(ray, out hitInfo, 1, layerMask, QueryTriggerInteraction.Ignore))
                    {
                        foodInMouth.transform.position = hitInfo.point + Vector3.up * 0.2f;
                    }
                }
            }
            foodInMouth.SetTrigger(false);
            foodInMouth.transform.parent = null;
            // Removes the held Food from AttackAbility's deactivators; this ability's own entry is
            // removed by Update once foodInMouth is null.
            attackAbility.RemoveDeactivator(foodInMouth);
            foodInMouth = null;
            // CheckItem returns the base value, true, so the loop stops after the first collided
            // object.
            foreach (var collided in triggerCollider.collidedObjects)
            {
                if (CheckItem(collided))
                {
                    break;
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        if (foodInMouth == null)
        { 
            // Clears the attack block on each frame with nothing held; every call also runs
            // AttackAbility's UpdateState.
            attackAbility.RemoveDeactivator(this);
        }
        else
        {
            if (makeChildAbility != null && childs.Count > 0)
            {
                // While food is held, the sprite shows feed when children are near and release
                // otherwise.
                buttonImage.sprite = feedSprite;
            }
            else
            {
                buttonImage.sprite = releaseSprite;
            }
        }
    }

    public override bool CheckItem(GameObject item)
    {
        if (item.CompareTag("food"))
        {
            if (food == null)
            {
                // Only the first food becomes the candidate, and food larger than the animal is
                // refused: size 2 against an animal of size 1.5 returns false and is not added as
                // an activator.
                food = Food.Check(item);

                if (food.size > animal.size)
                {
                    food = null;
                    return false;
                }
            }
            // Also runs when a candidate already exists, so extra foods become activators without
            // replacing it.
            AddActivator(item);
        }
        else if (item.CompareTag("ally"))
        {
            var animal = item.GetComponent<Animal>();
            if (animal != null && childs != null)
            {
                var childAbility = animal.GetAbility<ChildAbility>();
                // Only children whose ChildAbility object is active are tracked for feeding.
                if (childAbility != null && childAbility.gameObject.activeSelf)
                {
                    childs.Add(childAbility);
                }
            }
        }

        return base.CheckItem(item);
    }
    public override void UncheckItem(GameObject item)
    {
        if (item.CompareTag("ally"))
        {
            var animal = item.GetComponent<Animal>();
            if (animal != null && childs != null)
            {
                var childAbility = animal.GetAbility<ChildAbility>();
                if (childAbility != null)
                {
                    childs.Remove(childAbility);
                }
            }
        }

        // When an activator leaves while a candidate exists, the candidate is cleared even if
        // another item left, and the collided objects are checked again.
        if (RemoveActivator(item))
        {
            if (food == null)
            {
                return;
            }

            if (playerAbility)
            {
                buttonImage.sprite = grabSprite;
            }

            food = null;
            foreach (var collided in triggerCollider.collidedObjects)
            {
                if (CheckItem(collided))
                {
                    break;
                }
            }
        }
        if (foodInMouth == null)
        {
            attackAbility.RemoveDeactivator(this);
        }
        base.UncheckItem(item);
    }
}
