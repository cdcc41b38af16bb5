/*
 * Bar whose width eases toward FillAmount times its original width, with an optional fader image
 * that blinks while the fill is below 0.25.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StatBar : MonoBehaviour {
  public Image bar;
  public Image fader;

  public Vector2 originSize;
  float fillAmount = 1f;
  Coroutine faderCoroutine;

  public float FillAmount {
    get {
      return fillAmount;
    }
    set {
      fillAmount = value;
      CheckState();
    }
  }

  void Awake() {
    if (originSize.x == 0f || originSize.y == 0f) {
      originSize = bar.rectTransform.sizeDelta;
    }
  }

  void Update() {
    Vector2 size = bar.rectTransform.sizeDelta;
    // Unscaled time keeps the bar moving while the game is paused; with original width 200 and
    // fill 0.5 it heads to 100.
    size.x = Mathf.Lerp(size.x, fillAmount * originSize.x, Time.unscaledDeltaTime * 8);
    bar.rectTransform.sizeDelta = size;
  }

  /// <summary>
  /// Sets the width at once without touching FillAmount, so Update then eases it back toward
  /// FillAmount.
  /// </summary>
  public void FillRaw(float fillValue) {
    if (originSize.x == 0f || originSize.y == 0f) {
      originSize = bar.rectTransform.sizeDelta;
    }

    Vector2 size = bar.rectTransform.sizeDelta;
    size.x = fillValue * originSize.x;
    bar.rectTransform.sizeDelta = size;
  }

  void CheckState() {
    if (fader != null && gameObject.activeInHierarchy) {
      if (fillAmount < 0.25f) {
        if (faderCoroutine == null) {
          faderCoroutine = StartCoroutine(FaderCoroutine(Color.white));
        }
      } else {
        fader.color = Color.white;
      }
    }
  }

  /// <summary>
  /// Alpha starts at 0, so it first rises, then cycles at 8 units per second. On exit the fader is
  /// left opaque and the handle cleared so a later blink can start.
  /// </summary>
  IEnumerator FaderCoroutine (Color fadeColor) {
    Color color = fadeColor;
    color.a = 0f;
    while (fillAmount < 0.25f) {
      while (fillAmount < 0.25f && color.a > 0f) {
        color.a -= Time.deltaTime * 8;
        fader.color = color;
        yield return null;
      }
      while (fillAmount < 0.25f && color.a < 1f) {
        color.a += Time.deltaTime * 8;
        fader.color = color;
        yield return null;
      }
      color.a = 1f;
      fader.color = color;
    }
    color.a = 1f;
    fader.color = color;
    faderCoroutine = null;
  }
}
