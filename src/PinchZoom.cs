using UnityEngine;
using UnityEngine.UI;

public class PinchZoom : MonoBehaviour {
  public float perspectiveZoomSpeed = 0.5f;        // The rate of change of the field of view in perspective mode.
  public float orthoZoomSpeed = 0.5f;        // The rate of change of the orthographic size in orthographic mode.
  public float minZoom = 1f;
  public float maxZoom = 7f;

  public float screenScale;

  public ScrollRect scrollRect;

  RectTransform rect;

  void Awake() {
    // Screen width normalises the pinch distance, so the same finger travel gives the same zoom on
    // any resolution.
    screenScale = Screen.width;

    rect = GetComponent<RectTransform>();
  }

  void Update() {
    if (Input.touchCount == 2) {
      // Scrolling is turned off during a two-finger pinch so the pinch does not also drag the
      // list.
      scrollRect.enabled = false;

      // Store both touches.
      Touch touchZero = Input.GetTouch(0);
      Touch touchOne = Input.GetTouch(1);

      // Find the position in the previous frame of each touch.
      Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
      Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

      // Find the magnitude of the vector (the distance) between the touches in each frame.
      float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
      float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

      // Find the difference in the distances between each frame.
      float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

      // The position is stored in unscaled units so that it can be scaled back after the zoom,
      // keeping the content anchored.
      Vector2 anchoredPosition = rect.anchoredPosition / transform.localScale.x;

      transform.localScale -= Vector3.one * deltaMagnitudeDiff * orthoZoomSpeed / screenScale;

      // maxZoom is the larger scale, so clamping above it limits zooming in and clamping below
      // minZoom limits zooming out.
      if (transform.localScale.x > maxZoom) {
        transform.localScale = Vector3.one * maxZoom;
      } else if (transform.localScale.x < minZoom) {
        transform.localScale = Vector3.one * minZoom;
      }
      rect.anchoredPosition = anchoredPosition * transform.localScale.x;
    } else {
      scrollRect.enabled = true;
    }
  }
}
