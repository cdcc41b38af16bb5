/*
 * A numeric stat run as a passive ability and kept between 0 and maxValue. The Value setter fires
 * OnLowValue or OnNormalValue when the value crosses lowValue and updates the player's stat bar.
 * In the menu, writes to Value are ignored.
 */
using UnityEngine;

public class StatAbility : PassiveAbility
{
    public StatBar statBar;
    public int[] perLevelStats;
    [SerializeField]
    private float value;
    public float Value {
        get
        {
            return value;
        }
        set
        {
            if (!inMenu)
            {
                // Crossing is tested on the unclamped new value: with lowValue 0.25, going from 1
                // to 0.1 calls OnLowValue, while 0.1 to 0.25 calls neither.
                if (value < lowValue && this.value >= lowValue)
                {
                    OnLowValue();
                }
                else if (value > lowValue && this.value <= lowValue)
                {
                    OnNormalValue();
                }
                if (value <= maxValue)
                {
                    if (value > 0)
                    {
                        this.value = value;
                    }
                    else
                    {
                        this.value = 0;
                    }
                }
                else
                {
                    this.value = maxValue;
                }

                if (playerAbility)
                {
                    statBar.FillAmount = this.value / maxValue;
                }
            }
        }
    }
    public float lowValue = 0.25f;
    public float maxValue = 100;


    protected override void Awake()
    {
        // Set on the field before base.Awake, so the stat is full even in the menu, where the
        // setter ignores writes.
        value = maxValue;
        base.Awake();
    }


    protected override void Start()
    {
        base.Start();
        Value = maxValue;
    }



    protected virtual void OnNormalValue()
    {

    }

    protected virtual void OnLowValue()
    {
        
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();
        // The current value is not rescaled, so after a rise in maxValue it stays lower until
        // UpdateToMaxValue.
        maxValue = perLevelStats[level];
    }
    
    public void UpdateToMaxValue()
    {
        Value = maxValue;
    }
}
