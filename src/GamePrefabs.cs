/*
 * Spawns each configured GameItem at its spawn points on Awake and, each frame, checks one spawned
 * entry per item for destruction. A GameItem keeps its spawned objects with their points, plus a
 * list of free points. A destroyed item frees its point or, with keepCount, is replaced so the
 * count holds. Spawns sit under a per-item container below this object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GamePrefabs : MonoBehaviour {
  #region Singleton
  private static GamePrefabs instance;
  /// <summary>
  /// The first lookup finds the object in the scene and caches it.
  /// </summary>
  public static GamePrefabs Instance {
    get {
      if (instance == null) {
        instance = FindObjectOfType<GamePrefabs>();
      }
      return instance;
    }
  }
  #endregion

  public GameItem[] items;

  public GameObject[] bots;
  public GameObject[] allys;
  public GameObject[] bosses;

  public GameObject makeChildParticles;
  public GameObject childBot;
  public GameObject childGrowUpParticles;

  public GameObject mapMark;

  public GameObject egg;

  void Awake() {
    foreach (GameItem item in items) {
      item.Spawn();
    }
  }

  void Start() {
  }


  void Update() {
    foreach (GameItem item in items) {
      item.CheckSpawned();
    }
  }

  [Serializable]
  public class GameItem {
    public string name;
    public string tag;
    public GameObject[] items;
    public Transform pointsContainer;
    [HideInInspector]
    public Transform container;
    [HideInInspector]
    public Transform[] points;
    public bool spawnAll = true;
    public int spawnCount;
    public bool keepCount = false;
    public bool randomYRotation = true;

    int checkIndex = 0;
    List<Spawned> spawned;
    List<Transform> usefulPoints;

    /// <summary>
    /// Points are reread on every call, but the container and both lists are made only on the
    /// first, so a repeat call keeps the current free-point list.
    /// </summary>
    public void Spawn() {
      points = pointsContainer.Childs();

      if (container == null) {
        container = new GameObject(name).transform;
        container.parent = GamePrefabs.Instance.transform;
        usefulPoints = new List<Transform>(points);
        spawned = new List<Spawned>();
      }

      if (spawnAll) {
        for (int i = 0; i < points.Length; i++) {
          SpawnItem(points[i]);
        }
      } else {
        for (int i = 0; i < spawnCount; i++) {
          SpawnItem(usefulPoints.RandomItem());
        }
      }
    }

    void SpawnItem(Transform point) {
      Quaternion rotation = (randomYRotation) ? QuaternionExtensions.RandomYRotation() : point.rotation;
      GameObject item = Instantiate(items.RandomItem(), point.position, rotation);
      item.transform.parent = container;
      if (!string.Equals(tag, string.Empty)) {
        item.tag = tag;
      }

      Spawned spawn = new Spawned(item, point);
      spawned.Add(spawn);
      // Removing the point from the free list marks it taken; if it was not free, Remove changes
      // nothing.
      usefulPoints.Remove(point);
    }

    public void CheckSpawned() {
      if (checkIndex >= spawned.Count || checkIndex < 0) {
        checkIndex = 0;
        return;
      }

      if (spawned[checkIndex].go == null) {
        // The respawn picks a free point before the destroyed item's point is handed back, so it
        // lands on that same point only when no other point is free.
        bool noFreePoint = usefulPoints.Count == 0;
        if (keepCount) {
          SpawnItem(noFreePoint ? spawned[checkIndex].point : usefulPoints.RandomItem());
        }
        if (!keepCount || !noFreePoint) {
          usefulPoints.Add(spawned[checkIndex].point);
        }
        spawned.RemoveAt(checkIndex);
        // Stepping back means the entry that slid into this slot is checked soon. With index 1
        // removed, the next call checks index 0 again; an index of -1 makes the next call only
        // reset to 0.
        checkIndex--;
      } else {
        checkIndex++;
      }
    }

    public class Spawned {
      public GameObject go;
      public Transform point;

      public Spawned(GameObject _go, Transform _point) {
        go = _go;
        point = _point;
      }
    }
  }
}
