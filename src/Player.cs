/*
 * Singleton player character that, each frame after the Animal base update, feeds the
 * cross-platform Horizontal and Vertical axes into its MoveAbility as the move direction.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class Player : Animal {
  #region Singleton
  private static Player instance;
  public static Player Instance {
    get {
      if (instance == null) {
        instance = FindObjectOfType<Player>();
      }
      return instance;
    }
  }
  #endregion

  private MoveAbility moveAbility;
  [SerializeField]
  private Vector2 joystick;

  /// <summary>
  /// A second Player only logs the duplicate and still runs the base Awake.
  /// </summary>
  void Awake() {
    if (instance != null && instance != this) {
      Debug.Log("There is more than one player in scene!");
    } else {
      instance = this;
    }
    base.Awake();
  }

  void Start() {
    moveAbility = this.GetAbility<MoveAbility>();
  }

  protected override void Update() {
    base.Update();

    joystick = new Vector2(
      CrossPlatformInputManager.GetAxis("Horizontal"),
      CrossPlatformInputManager.GetAxis("Vertical"));

    moveAbility.moveDirection = joystick;
  }
}
