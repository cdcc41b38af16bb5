/*
 * Keeps a creature's hit points in the inherited Value and handles damage, regeneration, death and
 * resurrection. ApplyDamage lowers Value and calls Die when it reaches zero. Die disables every
 * ability by adding this component as a deactivator, and Resurrect undoes that. For the player,
 * each hit records lastDamage and starts a short red flash on the UI fader. Update clears the
 * fader two seconds after the last flash started.
 */
using LANRIDOR;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Health : StatAbility
{
    private Coroutine damageFadeCoroutine;
    public bool damageFade = false;
    private GetAllysAbility getAllysAbility;
    public AudioClip attackedSound;
    public float lastDamage = 0;
    private float lastShotTime;
    private bool lastShot;

    protected override void Start()
    {
        base.Start();
        getAllysAbility = GetAbility<GetAllysAbility>();
    }
    public void Update()
    {
        // lastShot makes this clearing run once per flash.
        if (Time.time > lastShotTime + 2 && lastShot)
        {
            lastShot = false;
            fadeDamage();
        }
    }
    public void Resurrect()
    {
        animal.animator.SetBool("dead", false);
        animal.animator.SetTrigger("die");
        foreach (var a in animal.abilities)
        {

            // This undoes the AddDeactivator calls made in Die.
            a.RemoveDeactivator(this);
        }

        fadeDamage();

        // Die froze all motion; only rotation stays frozen here.
        animal.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        Value = maxValue;
    }
    public void fadeDamage()
    {
        UIController.Instance.damageFader.color = new Color(1, 0, 0, 0);
        damageFade = false;
    }
    /// <summary>
    /// Returns true only for the hit that kills. Once Value is exactly zero, later hits change
    /// nothing and return false.
    /// </summary>
    public bool ApplyDamage(float damage, bool isAttack = false)
    {
        if (Value == 0)
        {
            return false;
        }

        Value -= damage;

        if (playerAbility)
        {
            if (getAllysAbility != null && isAttack)
            {
                // When the player is attacked and has allies, there is a one-in-ten chance that a
                // random ally takes 9999 damage.
                if (Random.value < 0.1f)
                {
                    var ally = getAllysAbility.allies.RandomItem();
                    if (ally != null)
                    {
                        ally.GetAbility<Health>().ApplyDamage(9999, true);
                    }
                }
            }

            // AdsControl reads this and waits ten seconds after the last hit before showing a
            // free-mode ad.
            lastDamage = Time.time;

            if (damageFadeCoroutine != null)
            {
                StopCoroutine(damageFadeCoroutine);
            }
            // Clearing the fader also resets damageFade on the player's Health, so a new flash
            // starts after each hit.
            Player.Instance.GetAbility<Health>().fadeDamage();
            if (!damageFade)
                damageFadeCoroutine = StartCoroutine(DamageFadeCoroutine());
        }

        if (Value <= 0)
        {
            // A killing hit returns here, before the attacked sound is played.
            Die();
            return true;
        }

        if (isAttack && animal.audioSource != null && attackedSound != null)
        {
            animal.audioSource.PlayOneShot(attackedSound);
        }

        return false;
    }
    public void Regen(float regen)
    {
        Value += regen;
    }
    private void Die()
    {
        animal.animator.SetBool("dead", true);
        animal.animator.SetTrigger("die");
        foreach (var a in animal.abilities)
        {
            a.AddDeactivator(this);
        }
        animal.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        if (playerAbility)
        {
            GameManager.Instance.Lose();
        }
        else
        {
            var allyAbility = GetAbility<AllyAbility>();
            if (allyAbility != null)
            {
                var child = GetAbility<ChildAbility>();
                if (child != null)
                {
                    // Losing a child lowers its parent's count and saves it; losing a recruited
                    // ally removes it from the player's list and saves the new count.
                    child.parent.childsCount--;
                    PlayerPrefs.SetInt("childsCount",child.parent.childsCount);
                }
                if (allyAbility.isAlly)
                {
                    var playerGetAllysAbility = Player.Instance.GetAbility<GetAllysAbility>();
                    playerGetAllysAbility.allies.Remove(allyAbility);
                    playerGetAllysAbility.alliesCount--;
                    PlayerPrefs.SetInt("alliesCount", playerGetAllysAbility.alliesCount);
                }

                LANRIDORFlurry.Instance.pSetEventStr("Ally killed");
                
            }
        }
    }

    IEnumerator DamageFadeCoroutine()
    {
        lastShotTime = Time.time;
        lastShot = true;
        damageFade = true;
        float t = Time.time + 0.3f;
        Color fadeColor = Color.white;
        fadeColor.a = 1;
        // The flash fades out over 0.3 seconds; for example, 0.15 seconds in, the alpha is 1 - 0.5
        // = 0.5.
        while (t > Time.time && fadeColor.a > 0)
        {
            float progress = (Time.time - (t - 0.3f)) / 0.3f;
            fadeColor.a = 1 - progress;

            UIController.Instance.damageFader.color = fadeColor;
            yield return 0;
        }
        damageFade = false;
    }
}
