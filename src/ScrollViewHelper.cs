/*
 * Steps a horizontal ScrollRect left or right by a fixed number of items, easing the normalized
 * position toward a target over several frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewHelper : MonoBehaviour {
  public int itemsPerScroll = 3;
  public ScrollRect scrollRect;
  public bool contentIsChild = true;
  public int totalItems;

  float scrollTarget;

  Coroutine moveScrollCoroutine;

  void Start() {
    if (scrollRect == null) {
      scrollRect = GetComponent<ScrollRect>();
    }

    if (contentIsChild) {
      // With contentIsChild, items are counted as children of the content's first child.
      totalItems = scrollRect.content.GetChild(0).childCount;
    } else {
      totalItems = scrollRect.content.childCount;
    }

    scrollTarget = scrollRect.horizontalNormalizedPosition;
  }

  public void ScrollRight() {
    // For example, 3 items per scroll out of 12 moves the target by 0.25, clamped at 1.
    scrollTarget += (float)itemsPerScroll / totalItems;
    if (scrollTarget > 1f) {
      scrollTarget = 1f;
    }

    MoveScroll();
  }

  public void ScrollLeft() {
    scrollTarget -= (float)itemsPerScroll / totalItems;
    if (scrollTarget < 0f) {
      scrollTarget = 0f;
    }

    MoveScroll();
  }

  void MoveScroll() {
    // Stopping the running coroutine leaves only one easing toward the newest target.
    if (moveScrollCoroutine != null) {
      StopCoroutine(moveScrollCoroutine);
    }
    moveScrollCoroutine = StartCoroutine(MoveScrollCoroutine());
  }

  IEnumerator MoveScrollCoroutine() {
    float distance = Mathf.Infinity;
    // Each frame halves the gap; from a gap of 0.25 it ends after five frames, within 0.01 of the
    // target.
    while(scrollRect.horizontalNormalizedPosition != scrollTarget && distance > 0.01f) {
      scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, scrollTarget, 0.5f);
      distance = Mathf.Abs(scrollTarget - scrollRect.horizontalNormalizedPosition);
      yield return null;
    }
  }
}
