/*
 * Provides a lazily created singleton that hosts coroutines for timed Animator changes and delayed
 * messages. SetFinitAnimation sets a bool parameter at once and schedules the opposite value after
 * a delay, so the bool acts as a short pulse. SetAnimationEvent waits the event's delay, then
 * broadcasts its named message to the target GameObject.
 */
using UnityEngine;
using System.Collections;

public class MecanimHelper: MonoBehaviour
{
	static MecanimHelper instance;

	/// <summary>
	/// When no instance is registered, this creates a GameObject carrying the component and calls
	/// Awake directly, so instance is set before returning.
	/// </summary>
	public static MecanimHelper Instance()
	{
		if(instance == null)
		{
			MecanimHelper m = new GameObject("MecanimHelper",typeof(MecanimHelper)).GetComponent<MecanimHelper>();
			m.Awake();
			return m;
		}
		else
			return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public static void SetFinitAnimation(Animator animator, string _name)
	{
        SetFinitAnimation(animator, _name, true);
	}

    public static void SetFinitAnimation(Animator animator, string _name, bool _value)
    {
        // Makes sure a host exists before the coroutine is started on it.
        if (instance == null) Instance();
        animator.SetBool(_name, _value);
        AnimToSet m = new AnimToSet();
        m.animator = animator;
        m.name = _name;
        // The inverse is stored, so passing true now yields false 0.1 seconds later.
        m.boolValue = !(_value);
        instance.StartCoroutine(instance.ChangeAnimState(m, 0.1f));
    }

    public static void SetFinitAnimation(Animator animator, string _name, bool _value, float delay)
	{
		if (instance == null) Instance();
		animator.SetBool(_name, _value);
		AnimToSet m = new AnimToSet();
		m.animator = animator;
		m.name = _name;
		m.boolValue = !(_value);
		instance.StartCoroutine(instance.ChangeAnimState(m, delay));
	}

	public static void SetAnimationEvent(CharacterAction.AnimationEvent animationEvent)
	{
        Instance().StartCoroutine(Instance().ApplyEvent(animationEvent));
	}

    IEnumerator ApplyEvent(CharacterAction.AnimationEvent animationEvent)
    {
        yield return new WaitForSeconds(animationEvent.delay);
        animationEvent.go.BroadcastMessage(animationEvent.functionName);
    }

	IEnumerator ChangeAnimState(AnimToSet animToSet, float time)
	{
		yield return new WaitForSeconds(time);
		// Skips the reset if the Animator was destroyed during the wait.
		if(animToSet.animator != null)
			animToSet.animator.SetBool(animToSet.name, animToSet.boolValue);
	}
	
}

/// <summary>
/// Carries what ChangeAnimState needs; this class fills only animator, name and boolValue.
/// </summary>
struct AnimToSet
{
	public Animator animator;

	public string name;

	public bool boolValue;
	
	public int intValue;

	public float floatValue;
}
