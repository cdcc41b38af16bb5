using UnityEngine;

/// <summary>
/// The gecko model's character: each action sets a trigger on its Animator, and Move sets the
/// forward and turn parameters.
/// </summary>
public class GeckoCharactor : MonoBehaviour
{
    private Animator animator;

    void Awake()
    {
        animator = GetComponentInChildren<Animator>();
    }

    public void Attack()
    {
        animator.SetTrigger("Attack");
    }

    public void AttackJump()
    {
        animator.SetTrigger("AttackJump");
    }

    public void Hit()
    {
        animator.SetTrigger("Hit");
    }

    public void Jump()
    {
        animator.SetTrigger("Jump");
    }

    public void Move(float v, float h)
    {
        animator.SetFloat("Forward", v);
        animator.SetFloat("Turn", h);
    }
}
