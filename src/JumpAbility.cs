/*
 * Makes the animal jump forward by setting its Rigidbody velocity and spending endurance. The
 * per-level table scales the jump for the player.
 */
using UnityEngine;

public class JumpAbility : ActiveAbility
{
    public float jumpHeight = 5;
    public float jumpLength = 3;
    public float jumpMultiplier = 1;

    private Rigidbody rb;
    private MoveAbility moveAbility;
    private Endurance endurance;
    public float[] perLevelMultiplier;
    

    protected override void Start()
    {
        base.Start();
        endurance = GetAbility<Endurance>();
        moveAbility = GetAbility<MoveAbility>();
        rb = animal.GetComponent<Rigidbody>();

        // MoveAbility is the activator, so jumping is available while it exists; Update drops it
        // once destroyed.
        AddActivator(moveAbility);

        UpdateLevel();
    }
    public override void Act()
    {
        base.Act();
       
        endurance.Value -= 10;
      
       
        animal.animator.SetTrigger("jump");
        // Example: height 5, length 3 and multiplier 1 give 5 up plus 3 forward, and a multiplier
        // of 2 doubles both.
        rb.velocity = (Vector3.up * jumpHeight + animal.transform.forward * jumpLength) * jumpMultiplier;
    }
    
    
    #region JumpHeight

    public override void UpdateLevel()
    {
        base.UpdateLevel();
        
        // Without a table the multiplier keeps its inspector value.
        if (playerAbility && perLevelMultiplier != null && perLevelMultiplier.Length > 0)
        {
            jumpMultiplier = perLevelMultiplier[level];
        }
    }

    #endregion
}
