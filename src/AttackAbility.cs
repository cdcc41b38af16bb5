using UnityEngine;
using System.Collections;

public class AttackAbility : ActiveAbility
{
    public PlayerTriggerCollider trigger;
    public float damage = 10;
    public float[] perLevelDamage;
    public StatBar enemyHealthBar;
    public float animationDuration = 0.3f;
    public bool singeAnimalPerAttack = true;

    public float enduranceCost = 5;

    private MoveAbility moveAbility;
    private Endurance endurance;
    [HideInInspector]
    public Coroutine showEnemiesHealthCoroutine;

    protected override void Awake()
    {
        base.Awake();

        AddActivator(this);
    }

    protected override void Start()
    {
        base.Start();

        moveAbility = GetAbility<MoveAbility>();
        endurance = GetAbility<Endurance>();

        if (playerAbility && !inMenu)
        {
            enemyHealthBar.gameObject.SetActive(false);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (inMenu) return;

        if (playerAbility)
        {
            if (showEnemiesHealthCoroutine == null)
                enemyHealthBar.gameObject.SetActive(false);
        }
    }

    bool CheckEndurance()
    {
        if (endurance != null)
        {
            if (endurance.Value >= enduranceCost)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    public override void Act()
    {
        base.Act();

        foreach (GameObject obj in trigger.collidedObjects)
        {
            if (obj == null) continue;
            Animal enemyAnimal = obj.GetComponent<Animal>();

            if (enemyAnimal != null)
            {
                if (animal.side != enemyAnimal.side)
                {
                    Health enemyHealth = enemyAnimal.GetAbility<Health>();
                    if (enemyHealth != null)
                    {
                        bool killed = enemyHealth.ApplyDamage(damage, true);

                        if (killed)
                        {
                            if (playerAbility)
                            {
                                LANRIDORFlurry.Instance.pSetEventStr("Animal killed");

                                if (enemyAnimal.GetAbility<AgressiveAbility>() == null)
                                {
                                    LANRIDOR.GameManager.Instance.AddMoney(25);
                                }
                                else
                                {
                                    if (enemyAnimal.GetAbility<BossAbility>() != null)
                                    {
                                        LANRIDOR.GameManager.Instance.AddMoney(100);
                                        LANRIDOR.GameManager.Instance.KillBoss();
                                        LANRIDORFlurry.Instance.pSetEventStr("Boss killed");
                                    }
                                    else
                                    {
                                        LANRIDOR.GameManager.Instance.AddMoney(50);
                                    }
                                }
                            }

                            if (!playerAbility && enemyAnimal.GetAbility<BossAbility>() != null)
                            {
                                LANRIDOR.GameManager.Instance.KillBoss();
                            }
                        }

                        if (playerAbility)
                            ShowEnemyHealth(enemyHealth.Value / enemyHealth.maxValue);
                    }
                    else
                    {
                        Debug.Log("There is no Health on " + enemyAnimal.name + ". Make sure everything is fine.");
                    }

                    if (singeAnimalPerAttack) break;
                }
            }
        }

        animal.animator.SetTrigger("attack");
        moveAbility.delay += animationDuration;

        if (endurance != null)
        {
            endurance.Change(-enduranceCost);
        }
    }

    public void ShowEnemyHealth(float value)
    {
        enemyHealthBar.FillAmount = value;

        if (showEnemiesHealthCoroutine != null)
            StopCoroutine(showEnemiesHealthCoroutine);

        showEnemiesHealthCoroutine = StartCoroutine(ShowEnemiesHealthCoroutine());
    }

    IEnumerator ShowEnemiesHealthCoroutine()
    {
        enemyHealthBar.gameObject.SetActive(true);

        float t = Time.time + 3;

        while (t > Time.time)
        {
            yield return 0;
        }

        enemyHealthBar.gameObject.SetActive(false);
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();

        if (playerAbility)
            damage = perLevelDamage[level];
    }
}
