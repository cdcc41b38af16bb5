/*
 * Lets callers drive a character by parameter name, whether it uses an Animator or the legacy
 * Animation component. With an Animator, names go straight to it. Otherwise SetBool and SetTrigger
 * look up a CharacterAction of that name, cross-fade or queue its clip, and broadcast its event
 * messages. currentAction records the action last started. Update moves it back to the action
 * using the default clip once the current clip stops playing.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterAction {
  public string name;
  public string animationName;
  public float speed = 1f;
  public bool interrupt = false;
  public bool mustEnd = false;
  public float blendTime = 0f;
  public AnimationEvent[] events;

  /// <summary>
  /// Each event's function name goes through BroadcastMessage, so its object and every child
  /// receive it at once.
  /// </summary>
  public void Act () {
    foreach (AnimationEvent item in events) {
      item.go.BroadcastMessage(item.functionName);
    }
  }

  [Serializable]
  public class AnimationEvent {
    public GameObject go;
    public string functionName;
    public float delay;
  }
}

public class AnimationsHelper : MonoBehaviour {
  public Animator animator;
  public new Animation animation;
  public GameObject target;
  public CharacterAction[] actions;
  public CharacterAction currentAction;

	// Use this for initialization
	void Awake () {
    animator = GetComponentInChildren<Animator>();
    animation = GetComponentInChildren<Animation>();

    if (animator != null) {
      target = animator.gameObject;
    } else if (animation != null) {
      target = animation.gameObject;
    }
	}
	
	// Update is called once per frame
	void Update () {
		if (animator == null && !animation.IsPlaying(currentAction.animationName)) {
			foreach (CharacterAction item in actions) {
				if (item.animationName == animation.clip.name) {
					currentAction = item;
					break;
				}
			}
		}
	}

  public void SetBool (string _name, bool value) {
    if (animator != null) {
      animator.SetBool(_name, value);
    } else {
      ApplyAction(_name);
    }
  }

  public void SetTrigger (string _name) {
    if (animator != null) {
      animator.SetTrigger(_name);
    } else {
      ApplyAction(_name);
    }
  }

  void ApplyAction (string _name) {
    for (int i = 0; i < actions.Length; i++) {
      if (actions[i].name == _name) {
        if (PlayAnimation(actions[i])) {
          currentAction = actions[i];
        }
        actions[i].Act();
        break;
      }
    }
  }

  /// <summary>
  /// Events with no object are pointed at the animation's own object. An interrupting action
  /// cross-fades at once unless the current one is marked mustEnd. Otherwise its clip queues behind
  /// the current one, and false leaves currentAction unchanged.
  /// </summary>
  bool PlayAnimation(CharacterAction action) {
    foreach (CharacterAction.AnimationEvent item in action.events) {
      if (item.go == null) {
        item.go = animation.gameObject;
      }
    }

    if (action.interrupt && !currentAction.mustEnd) {
      animation[action.animationName].speed = action.speed;
      animation.CrossFade(action.animationName, action.blendTime);
    } else {
      animation.CrossFadeQueued(action.animationName, action.blendTime);
      return false;
    }

    return true;
  }
}
