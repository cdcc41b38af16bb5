using LANRIDOR;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс управляющий показом рекламы во время игрового процесса
/// </summary>
public class AdsControl : MonoBehaviour
{

    private int countPauses = 0;
    private int countUpgrades = 0;
    private static AdsControl _instance;
    
    /// <summary>
    /// Количество выигрышей и проигрышей
    /// </summary>
    private int countWinLose = 0;

    /// <summary>
    /// Время последнего показа рекламы
    /// </summary>
    private float lastAds;

    /// <summary>
    /// Время последнего показа рекламы в свободном режиме
    /// </summary>
    public float lastFreeModeAds;

    /// <summary>
    /// Синглтон
    /// </summary>
    public static AdsControl Instance {

        get
        {

            // Если экземпляра нету.
            if (_instance == null)
            {

                // Найдем экземпляр прикрепленный к игровым объектам сцены.
                _instance = FindObjectOfType<AdsControl>();

                // Если все же экземпляр не найден, создадим его и прикрепим к игровому объекту.
                if (_instance == null)
                {
                    // If no AdsControl exists in the scene, one is created, so Instance never
                    // returns null.
                    _instance = new GameObject("AdsControl", typeof(AdsControl)).GetComponent<AdsControl>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Задает переменной _instance экземпляр класса, если переменная пуста,
    /// иначе отключает игровой объект
    /// </summary>
    private void Awake()
    {
        // A second AdsControl disables its own GameObject instead of replacing the first.
        if (_instance == null) _instance = this;
        else if (_instance != this)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Задает первоначальные свойства объекта и загружает количество выигрышей и поражений 
    /// </summary>
    void Start()
    {
        // The object survives scene loads; Update takes the next scene's Player's Health once
        // this one is destroyed.
        DontDestroyOnLoad(gameObject);

        countWinLose = PlayerPrefs.GetInt("countWinLose", 0);
        playerHealth = Player.Instance.GetAbility<Health>();
    }

    private Health playerHealth;

    /// <summary>
    /// Показывает рекламу для указанного события и запоминает время показа
    /// </summary>
    private void ShowAds(string eventName)
    {
        // realtimeSinceStartup ignores Time.timeScale, so the interval keeps counting while the
        // game is paused.
        lastAds = Time.realtimeSinceStartup;
        GBNHZshow.Instance.Show(eventName);
    }

    public void Update()
    {
        if(MissionManager.Instance != null)
        {
            if(!MissionManager.Instance.missionMode)
            {
                if (playerHealth == null)
                {
                    playerHealth = Player.Instance.GetAbility<Health>();
                }
                // In free mode, an ad shows at most once every 150 s, and only if the player took
                // no damage in the last 10 s.
                if( (lastFreeModeAds + 150 < Time.realtimeSinceStartup) && (playerHealth.lastDamage + 10 < Time.realtimeSinceStartup) )
                {
                    // The timer is reset before the ad is shown, so a slow ad call cannot cause a
                    // repeat on the next frame.
                    lastFreeModeAds = Time.realtimeSinceStartup;
                    if (!MissionManager.Instance.missionMode)
                    {
                        ShowAds("missiontrigger2");
                    }
                }
            }
        }

    }

    public void ShowDelayedAds(string eventName, float delay)
    {
        StartCoroutine(ShowDelayedAdsCoroutine(eventName, delay));
    }

    /// <summary>
    /// The delay is counted in real time, so it still runs out when Time.timeScale is 0.
    /// </summary>
    private IEnumerator ShowDelayedAdsCoroutine(string eventName, float delay)
    {
        float t = Time.realtimeSinceStartup + delay;
        while (t > Time.realtimeSinceStartup)
        {
            yield return 0;
        }
        ShowAds(eventName);
    }
}
