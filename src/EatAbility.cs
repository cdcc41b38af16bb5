/*
 * Lets an animal eat Food objects reported by a trigger collider. CheckItem registers items tagged
 * food or specialFood as activators and remembers the current Food. Act starts eating, and Update
 * then takes a bite each frame, raising Health and Satiety in proportion to the amount eaten. Ate
 * ends eating and grants the player's rewards, while UncheckItem drops food that left the trigger
 * and looks for another candidate.
 */
using UnityEngine;

public class EatAbility : ActiveAbility
{
    public PlayerTriggerCollider trigger;
    public float eatSpeed = 10;

    public int specialFoodReward = 200;

    public Food food;
    public bool isEating;

    private Health health;
    private Satiety satiety;
    private MoveAbility moveAbility;

    protected override void Start()
    {
        base.Start();
        health = GetAbility<Health>();
        satiety = GetAbility<Satiety>();
        moveAbility = GetAbility<MoveAbility>();
        // Registers this ability so the trigger forwards items to CheckItem and UncheckItem.
        trigger.itemCheckers.Add(this);
    }
    public override void Act()
    {
        if (food != null)
        {
            isEating = true;
            UIController.Instance.ResetProgressBar(buttonSprite, food.progress);
        }
    }
    protected override void Update()
    {
        base.Update();

        if (food != null && isEating)
        {
            animal.animator.SetTrigger("eating");
            var lastFoodProgress = food.progress;
            // The requested bite scales with frame time: eatSpeed 10 at 0.02 s per frame asks for
            // 0.2.
            var eat = food.Eat(this, eatSpeed * Time.deltaTime);
            // Stats change only when something was eaten; each unit eaten adds a random 20 to 29
            // health and 25 to 49 satiety, for example 0.2 eaten with a roll of 25 adds 5 health.
            if (food != null && eat > 0)
            {
                UIController.Instance.ShowProgress(buttonSprite, food.progress, 1.0f, false);
                if (health != null)
                {
                    health.Value += Random.Range(20, 30) * eat;
                }
                if (satiety != null)
                {
                    satiety.Value += Random.Range(25, 50) * eat;
                }
            }
        }
    }
    public void Ate(float size)
    {
        if (playerAbility)
        {
            // Reads food, so food must still be set when Ate is called.
            if (food.isSpecial)
            {
                LANRIDOR.GameManager.Instance.AddMoney(specialFoodReward);
            }
            Mission.Progress(TaskType.Eat, 1);
        }
        isEating = false;
    }
    public override bool CheckItem(GameObject item)
    {
        bool catched = false;
        if (food == null)
        {
            isEating = false;
        }

        // Both tags take the same path, and the newest caught item replaces the current food.
        if (item.CompareTag("food"))
        {
            AddActivator(item);
            food = Food.Check(item);
            catched = true;
        }
        else if (item.CompareTag("specialFood"))
        {
            AddActivator(item);
            food = Food.Check(item);
            catched = true;
        }

        if (food == null)
        {
            isEating = false;
        }

        return catched;
    }
    public override void UncheckItem(GameObject item)
    {
        // Acts only when the item was a registered activator; if it was the current food, eating
        // stops and the first other collided object that CheckItem accepts becomes the new
        // candidate.
        if (RemoveActivator(item))
        {
            if (food != null && food.gameObject == item)
            {
                isEating = false;
                food = null;
            }

            foreach (var col in trigger.collidedObjects)
            {
                if (col != null && CheckItem(col))
                {
                    break;
                }
            }
        }
    }
}
