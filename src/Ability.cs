/*
 * Base component for an animal's abilities. It keeps a set of deactivator objects, and the ability
 * counts as active only while that set is empty. AddDeactivator and RemoveDeactivator change the
 * set and then call UpdateState, which by default also switches the whole GameObject on or off.
 * Subclasses override the virtual hooks (Act, CheckItem, UncheckItem, UpdateLevel) and call the
 * base lifecycle methods first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ability : MonoBehaviour
{
    public bool active;
    [HideInInspector]
    public Animal animal;
    [HideInInspector]
    public bool playerAbility;
    [HideInInspector]
    public bool inMenu;
    public List<Object> deactivators;
    public int level = 0;

    public bool disableAbilityItself = true;

    protected virtual void Awake()
    {
        // Scene index 0 marks menu mode, and subclasses skip gameplay work while inMenu is set.
        if (Application.loadedLevel == 0)
        {
            inMenu = true;
        }

        // Replaces any serialized list, so the deactivator set always starts empty at runtime.
        deactivators = new List<Object>();
    }

    protected virtual void Start()
    {
        if (animal == Player.Instance)
        {
            playerAbility = true;
        }
    }
    protected virtual void OnEnable()
    {
        if (Application.loadedLevel == 0)
        {
            inMenu = true;
        }

        if (inMenu)
        {
            return;
        }
    }
    protected virtual void OnDisable()
    {
        if (inMenu)
        {
            return;
        }
    }

    protected virtual void UpdateState()
    {
        active = deactivators.Count == 0;
        if (disableAbilityItself)
        {
            gameObject.SetActive(active);
        }
    }
    
    public void AddDeactivator(Object deactivator)
    {
        // Duplicates are ignored, so one removal undoes any number of adds of the same object.
        if (!deactivators.Contains(deactivator))
        {
            deactivators.Add(deactivator);
            UpdateState();
        }
    }
    
    public bool RemoveDeactivator(Object deactivator)
    {
        var removed = deactivators.Remove(deactivator);
        // UpdateState runs even when nothing was removed.
        UpdateState();
        return removed;
    }

    public virtual void Act()
    {

    }

    public T GetAbility<T>() where T : Ability
    {
        return animal.GetAbility<T>();
    }
    public virtual bool CheckItem(GameObject item)
    {
        return true;
    }
    public virtual void UncheckItem(GameObject item)
    {

    }

    public virtual void UpdateLevel()
    {

    }
    protected virtual void OnDestroy()
    {

    }
}
