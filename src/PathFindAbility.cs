using UnityEngine;

/// <summary>
/// Steers its animal toward target on the ground plane: moveDirection is a world-space direction
/// while the target is farther than reachDistance, and zero once it is reached. No navigation graph
/// ships with the game, so the animal steers straight at the target.
/// </summary>
public class PathFindAbility : PassiveAbility
{
    public Transform target;
    public Vector3 moveDirection;
    public float reachDistance = 1f;
    public bool needToLookAtTarget;

    private bool targetReached;

    public bool TargetReached
    {
        get
        {
            return targetReached;
        }
    }

    public override void Act()
    {
        base.Act();

        // Without a target there is nowhere to go and nothing reached.
        if (target == null)
        {
            moveDirection = Vector3.zero;
            targetReached = false;
            return;
        }

        Vector3 offset = target.position - animal.transform.position;
        offset.y = 0;

        targetReached = offset.magnitude <= reachDistance;

        if (targetReached)
        {
            moveDirection = Vector3.zero;

            // A reached target is faced, unless the animal is its own target.
            if (needToLookAtTarget && target != animal.transform)
            {
                animal.transform.LookAt(target.position.XZ(animal.transform.position));
            }
        }
        else
        {
            moveDirection = offset.normalized;
        }
    }
}
