/*
 * Follower that keeps its starting offset in the target's local space, easing position and
 * rotation toward it in LateUpdate.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour {

  public LayerMask wallClipMask;

	[SerializeField]
  public Transform target;
	[SerializeField]
  private float positionDamping;
  [SerializeField]
  private float rotationDamping;
	[SerializeField]
  private float xRotationDamping;

  private Vector3 offset;
  private Vector3 rotationOffset;

	void Start () {
    offset = target.InverseTransformPoint(transform.position);
    rotationOffset = target.eulerAngles - transform.eulerAngles;
  }
	
	void LateUpdate () {
    if (!target) {
      Debug.LogError("There is no target!");
      return;
    }
    // The factor is deltaTime times damping: with damping 5 at 60 frames per second it is about
    // 0.083, and height follows at 30 percent of that rate.
    var wantedPosition = Vector3.Lerp(transform.position, target.TransformPoint(offset), Time.deltaTime * positionDamping);
    wantedPosition.y = Mathf.Lerp(transform.position.y, target.TransformPoint(offset).y, Time.deltaTime * positionDamping*0.3f); 
    transform.position = wantedPosition;
    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(target.eulerAngles - rotationOffset), Time.deltaTime * rotationDamping);
  }
}
