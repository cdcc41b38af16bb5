using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс управляющий весом миром ботов
/// </summary>
public class BotManager : MonoBehaviour
{
    /// <summary>
    /// временная переменная
    /// </summary>
    public int currentStep = 0;

    /// <summary>
    /// массив трансформов всех путевых точек
    /// </summary>
    public Transform[] wayPoints;

    /// <summary>
    /// массив всех всевозможных трансформов ботов
    /// </summary>
    [HideInInspector]
    public List<Bot> bots;

    public float maxBotDistance = 30;

    /// <summary>
    /// максимально допустимое колличество
    /// </summary>
    public int maxBots = 5;

    /// <summary>
    /// The number of bots whose distance is checked each frame.
    /// </summary>
    public int botCheckStep = 10;

    /// <summary>
    /// Перменная хранит синглтон
    /// </summary>
    private static BotManager instance;

    /// <summary>
    /// Позиции спавна аллайсов
    /// </summary>
    public Transform[] allysPoints;

    /// <summary>
    /// Колличество аллайсов
    /// </summary>
    public int allysCount = 5;

    private List<Transform> pointToAlly;

    /// <summary>
    /// Свойство для возвращения ссылки на экземпляр синглтона
    /// </summary>
    public static BotManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<BotManager>();
            }
            return instance;
        }
    }
    private float sqrMaxBotDistance;


    private Transform player;
    private Transform botContainer;

    /// <summary>
    /// Стартовые задания задает колличество аллайсов, изначально задает первоначально колличество ботов
    /// и так же задает первоначальное колличество ботов
    /// </summary>
	private void Start()
    {
        botContainer = new GameObject("Container").transform;
        botContainer.parent = transform;
        player = Player.Instance.transform;
        // Squared to compare against sqrMagnitude without a square root; 30 gives 900.
        sqrMaxBotDistance = maxBotDistance * maxBotDistance;
        pointToAlly = new List<Transform>();
        Initialize();
    }

    /// <summary>
    /// Обновляет боеее мировые условия для ботов, добавляя их
    /// </summary>
    private void Update()
    {
        // Round robin over the list. With 25 bots and a step of 10, frames cover 0-9, 10-19 and
        // 20-24, then wrap. With exactly 20, one frame checks nothing before the wrap.
        int firstCheck = currentStep * botCheckStep;
        for (int i = firstCheck; i < firstCheck + botCheckStep && i < bots.Count; i++)
        {
            CheckBot(bots[i]);
        }

        currentStep++;
        if (currentStep * botCheckStep > bots.Count)
        {
            currentStep = 0;
        }


        // Runs every frame, so destroyed bots are replaced right away.
        InstantiateBots();
    }

    /// <summary>
    /// Добавляет игровые объекты ботов и аллайсов
    /// </summary>
    private void Initialize()
    {
        // One bot is spawned on each waypoint at start.
        foreach (Transform wayPoint in wayPoints)
        {
            var bot = Instantiate(GamePrefabs.Instance.bots.RandomItem(), wayPoint.position, wayPoint.rotation);
            bot.transform.parent = botContainer;
        }
        for (int i = 0; i < allysCount; i++)
        {
            // If more allies are asked for than there are points, none spawn. Otherwise a repeated
            // point is retried, so every ally gets its own point.
            if (allysCount > allysPoints.Length)
                break;
            Transform tr = allysPoints.RandomItem();
            if (pointToAlly.Contains(tr))
            {
                i--;
                print("Дубль");
            }
            else
            {
                var ally = Instantiate(GamePrefabs.Instance.allys.RandomItem(), tr.position, tr.rotation);
                ally.transform.parent = botContainer;
                pointToAlly.Add(tr);
            }
        }
        pointToAlly.Clear();
    }

    /// <summary>
    /// Добавляет ботов
    /// </summary>
    private void InstantiateBots()
    {
        // A new bot adds itself to bots only in its own Start, after this loop, so this loop
        // spawns maxBots minus the current count, or nothing if the count is already at maxBots.
        for (int i = 0; i < maxBots - bots.Count; i++)
        {
            var bot = Instantiate(GamePrefabs.Instance.bots.RandomItem(), wayPoints.RandomItem().position, Quaternion.identity);
            bot.transform.parent = botContainer;
        }
    }

    private void CheckBot(Bot bot)
    {
        float sqrDistance = (player.position - bot.transform.position).sqrMagnitude;

        if (sqrDistance > sqrMaxBotDistance)
        {
            // An inactive bot keeps its position, but its Update and the round-robin enabling are
            // its only way back.
            bot.gameObject.SetActive(false);
        }
        else
        {
            bot.gameObject.SetActive(true);
        }
    }
}
