/*
 * Singleton that loads the saved sound and music volumes from PlayerPrefs on Awake and shows them
 * on the two sliders.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour {

  #region Singleton
  private static SettingsManager instance;
  public static SettingsManager Instance {
    get {
      if (instance == null) {
        instance = FindObjectOfType<SettingsManager>();
      }
      return instance;
    }
  }
  #endregion

  [Header("GUI")]
  public Slider soundSlider;
  public Slider musicSlider;

  [Header("Sounds")]
  public AudioSource[] soundEffects;
  public AudioSource music;

  public float soundVolume = 1f;
  public float musicVolume = 1f;

  void Awake() {
    LoadPlayerPrefs();
  }

  void LoadPlayerPrefs() {
    // A missing key yields 1; sound is read under "sound" and music under "musicVolume".
    soundVolume = PlayerPrefs.GetFloat("sound", 1f);
    musicVolume = PlayerPrefs.GetFloat("musicVolume", 1f);

    soundSlider.value = soundVolume;
    musicSlider.value = musicVolume;
  }
}
