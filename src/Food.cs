using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс представляет еду , которую можно съесть
/// </summary>
public class Food : MonoBehaviour
{
    /// <summary>
    /// Является ли еда бесконечной
    /// Бесконечная еда не удаляется при съедании
    /// </summary>
    public bool infinite;

    /// <summary>
    /// Начальный размер еды
    /// </summary>
    public float size;


    /// <summary>
    /// Прогресс поедания от 0 до 1
    /// </summary>
    public float progress;

    /// <summary>
    /// Является ли данный объект специальным
    /// </summary>
    public bool isSpecial = false;

    /// <summary>
    /// Колайдер объекта
    /// </summary>
    public Collider mainCollader;

    public List<Collider> colliders;


    /// <summary>
    /// Проверяет является ли объект едой(то есть есть ли у него компонент Food),
    /// если не является создает компонент и добавляет его в объект
    /// </summary>
    /// <param name="target">Проверяемый игровой объект</param>
    /// <returns>Ссылка на компонент</returns>
    public static Food Check(GameObject target)
    {
        if (target) {
            Food food = target.GetComponent<Food>();
            if (food == null)
            {
                food = target.AddComponent<Food>();
                var anim = target.GetComponent<Animal>();
                if(anim != null)
                {
                    food.size = anim.size;
                    if(anim.GetAbility<BossAbility>() != null)
                    {
                        food.isSpecial = true;
                    }
                }
            }
            return food;
        }

        return null;
    }

    void Awake()
    {
        mainCollader = GetComponent<Collider>();
        // A size of 0 means the renderer bound diagonals are summed, without the scale factor
        // Animal applies.
        if(size == 0)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();

            foreach (var r in renderers)
            {
                size += r.bounds.size.magnitude;
            }
        }

        colliders = new List<Collider>(GetComponentsInChildren<Collider>());
        // Trigger colliders are dropped; the i-- makes up for the shift after RemoveAt.
        for (int i = 0; i < colliders.Count; i++)
        {
            if (colliders[i].isTrigger)
            {
                colliders.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Уничтожает объект при съедании или при превышении порога прогрессии
    /// </summary>
    /// <param name="target">Ссылка на компонент класса EatAbility</param>
    /// <param name="damage">Выдаваемый урон</param>
    /// <returns></returns>
    public float Eat(EatAbility target, float damage)
    {
        // Returns the progress gained by this bite, capped at 1. With size 4, damage 1 and
        // progress 0.5, progress becomes 0.75 and the return is 0.25.
        float progressBefore = progress < 1 ? progress : 1;
        if (progress < 1)
        {
            progress += damage / size;
            if(progress >= 1)
            {
                target.Ate(size);
            
                if (!infinite)
                {
                    // Moves the food to y = 999999, out of reach during the one-second delay
                    // before it is destroyed.
                    transform.position = Vector3.down * -999999;
                    Destroy(gameObject, 1f);
                }
                else
                {
                    progress = 0;
                }
            }
        }
        float progressAfter = progress < 1 ? progress : 1;

        return progressAfter - progressBefore;
    }
    public void SetTrigger(bool isTrigger)
    {
        mainCollader.isTrigger = isTrigger;
    }
}
