/*
 * Gives a creature its ability set, size estimate and map marker. OnValidate, and Awake when the
 * list is missing, gather the Ability components of the children and link each back to this
 * object. Awake indexes them by exact type, and GetAbility<T> falls back to the first ability
 * castable to T, caching it under T. Update keeps an optional map mark on this object's position
 * and rotation, and OnDestroy removes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Animal : MonoBehaviour
{
    public Side side;
    [HideInInspector] public List<Ability> abilities;
    public AudioSource audioSource;
    public float size = 0;

    private Dictionary<Type, Ability> abilitiesDictionary;
    public Animator animator;
    public Rigidbody rb;
    public enum Side
    {
        Ally,
        Neutral,
        Enemie
    }

    private void OnValidate()
    {
        // Each gathered ability gets this object as its animal, so abilities can reach their
        // owner.
        abilities = new List<Ability>(GetComponentsInChildren<Ability>());

        foreach (Ability abil in abilities)
        {
            abil.animal = this;
        }
    }

    protected void Awake()
    {
        if (abilities == null)
        {
            OnValidate();
        }

        abilitiesDictionary = new Dictionary<Type, Ability>();
        foreach (var ability in abilities)
        {
            // When several abilities share a runtime type, only the first in the list is indexed.
            if (!abilitiesDictionary.ContainsKey(ability.GetType()))
            {
                abilitiesDictionary.Add(ability.GetType(), ability);
            }
        }

        animator = GetComponentInChildren<Animator>();
        audioSource = GetComponentInChildren<AudioSource>();
        rb = GetComponent<Rigidbody>();

        // A size set above zero is kept; zero means estimate it from the summed diagonals of all
        // child renderer bounds.
        if (size == 0)
        {
            Renderer [] renderers = GetComponentsInChildren<Renderer>();

            foreach (var r in renderers)
            {
                size += r.bounds.size.magnitude;
            }

            // This relies on the animator found above, so the lookups must stay before this step.
            size *= animator.transform.localScale.x;
        }
    }

    /// <summary>
    /// Looks up only the exact runtime type, returning null for base types or when nothing matches.
    /// </summary>
    public Ability GetAbility(Type type)
    {
        Ability ability;
        if (abilitiesDictionary.TryGetValue(type, out ability))
        {
            return ability;
        }
        return null;
    }

    public T GetAbility<T> () where T:Ability
    {
        Ability ability;
        if (abilitiesDictionary.TryGetValue(typeof(T), out ability))
        {
            return ability as T;
        }

        // Abilities that cannot be cast to T throw here and are skipped, so this returns the first
        // subclass of T in list order.
        foreach (Ability abil in abilities)
        {
            try
            {
                T r = (T)abil;
                if (r != null)
                {
                    abilitiesDictionary.Add(typeof(T), r);
                    return r;
                }
            }
            catch(Exception e)
            {

            }
        }

        return null;
    }

    public GameObject mapMark;

    protected virtual void Update()
    {
        // The mark takes this object's position through XZ and copies its rotation.
        if(mapMark != null)
        {
            mapMark.transform.position = transform.position.XZ(mapMark.transform.position);
            mapMark.transform.rotation = transform.rotation;
        }
    }

    protected virtual void OnDestroy()
    {
        Destroy(mapMark);
    }
}
