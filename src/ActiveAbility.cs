/*
 * Adds a second set, activators, to the base ability: the ability is active only with at least one
 * activator and no deactivators. Each change to either set goes through the overridden
 * UpdateState. That method switches the GameObject, calls OnEnable or OnDisable directly to show
 * or hide the player's button, and toggles the cooldown indicator. Update prunes activators that
 * Unity has destroyed, so a destroyed object stops counting as an activator.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ActiveAbility : Ability
{
    [SerializeField]
    protected List<Object> activators;

    public Button button;
    public Sprite buttonSprite;
    public float coolDown;

    public AudioClip actionSound;

    protected btnCd buttonCoolDown;

    public bool disableButtonOnDeactivate = true;
    public bool changeInteractableValue = true;

    protected override void Awake()
    {
        base.Awake();
        activators = new List<Object>();
    }
    protected override void Start()
    {
        base.Start();
        if (playerAbility && !inMenu)
        {
            // The cooldown component is looked up, including in inactive children, only for the
            // player's ability outside the menu; otherwise buttonCoolDown stays null and
            // UpdateState skips it.
            buttonCoolDown = button.GetComponentInChildren<btnCd>(true);
        }
        // Applies the initial state: with an empty activator list the ability starts inactive.
        UpdateState();
    }
    protected virtual void Update()
    {
        for (int i = 0; i < activators.Count; i++)
        {
            // Unity's overloaded == makes destroyed objects compare equal to null; i-- keeps the
            // index on the element that shifted into the removed slot.
            if (activators[i] == null)
            {
                activators.RemoveAt(i);
                UpdateState();
                i--;
            }
        }
    }

    public override void Act()
    {
        base.Act();
        if (animal.audioSource != null && actionSound != null)
        {
            animal.audioSource.PlayOneShot(actionSound);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Runs on every state change to active, because UpdateState calls OnEnable directly as
        // well as Unity doing so.
        if (animal == Player.Instance && !inMenu)
        {
            if (changeInteractableValue)
            {
                button.interactable = true;
            }
            if (disableButtonOnDeactivate)
            {
                button.gameObject.SetActive(true);
            }
        }
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        if (animal == Player.Instance)
        {
            if (button != null)
            {
                if (changeInteractableValue)
                {
                    button.interactable = false;
                }
                if (disableButtonOnDeactivate)
                {
                    button.gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.Log("Button missing!");
            }
        }
    }
    
    protected override void UpdateState()
    {
        // Example: one activator and no deactivators gives true; adding any deactivator, or
        // removing the last activator, gives false.
        active = deactivators.Count == 0 && activators.Count > 0;
        if (disableAbilityItself)
        {
            gameObject.SetActive(active);
        }
        // Called explicitly because when disableAbilityItself is false the GameObject is not
        // switched, and the button must still follow the state.
        if (active)
        {
            OnEnable();
        }
        else
        {
            OnDisable();
        }

        if(buttonCoolDown != null && changeInteractableValue)
        {
            buttonCoolDown.gameObject.SetActive(active);
        }
    }

    public void AddActivator(Object activator)
    {
        if (!activators.Contains(activator))
        {
            activators.Add(activator);
            UpdateState();
        }
    }

    public bool RemoveActivator(Object activator)
    {
        bool removed = false;
        // Loops until no copy is left and reports true if at least one was removed.
        while (activators.Remove(activator))
        {
            removed = true;
        }

        UpdateState();

        return removed;
    }

    public virtual void ClearActivators()
    {
        // UpdateState runs once, after the list is empty.
        while (activators.Count > 0)
        {
            activators.RemoveAt(0);
        }
        UpdateState();
    }
}
