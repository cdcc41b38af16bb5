/*
 * Keeps a list of tasks for mission mode and stores the current task index in PlayerPrefs under a
 * key built from the object's name. Start restores and repairs that index, then activates the
 * task. The static Progress forwards game events to the active task, and completing that task
 * calls NextTask to save the index and activate the next one.
 */
using UnityEngine;
using System.Collections.Generic;
	
	
public class Mission : MonoBehaviour {
	static Mission instance;
	public static Mission Instance{ 
		get { if(instance==null){ instance = FindObjectOfType<Mission>(); } return instance; } 
	}
	
	public bool generate;
	public List<Task> tasks;
	public int currentTask;
	
	GamePrefabs gamePrefabs;
	
	/// <summary>
	/// Returns true only when the active task finished with this call, and false outside mission
	/// mode or when the index is past the list.
	/// </summary>
	public static bool Progress(TaskType progressType, int count = 1)
	{
		if(!MissionManager.Instance.missionMode)
			return false;
			
		if(Instance.currentTask<Instance.tasks.Count)
			return Instance.tasks[Instance.currentTask].SetProgress(progressType, count);
			
		return false;
	}
	
	// Use this for initialization
	void Start () 
	{
		if(MissionManager.Instance.missionMode)
		{
			gamePrefabs = GamePrefabs.Instance;
			if(generate) Generate();
			
			// A missing key reads as 0, so a new mission starts at the first task.
			currentTask = PlayerPrefs.GetInt("Mission_"+name+"_progress");
			// When saved progress has run past the list, there is a 20% chance to restart at task
			// 1 (task 0 when there is only one); otherwise tasks are appended until the index is valid.
			if(currentTask>=tasks.Count)
			{
				if(Random.value<0.2f)
				{
					currentTask = tasks.Count > 1 ? 1 : 0;
					PlayerPrefs.SetInt("Mission_"+name+"_progress", currentTask);
				}
				else
					while(currentTask>=tasks.Count)
					{
						Generate();
					}
			}
			
			tasks[currentTask].Activate();
		}
	}
	
	/// <summary>
	/// Only the saved index is cleared; the in-memory currentTask and task progress are left as
	/// they are.
	/// </summary>
	public void Restart()
	{
		PlayerPrefs.SetInt("Mission_"+name+"_progress", 0);
	}
	
	void SpawnBosses()
	{
		List<Transform> spawns = new List<Transform>();
		for(int i=0; i<5; i++)
		{
			Transform spawn = GamePointsManager.Instance.bossSpawns.RandomItem();
			
			while(spawns.Contains(spawn))
				spawn = GamePointsManager.Instance.bossSpawns.RandomItem();
			
			spawns.Add(spawn);
			
			Instantiate(GamePrefabs.Instance.bosses.RandomItem(), spawn.position, Quaternion.identity);
		}
	}
	
	void Generate()
	{
		int difficulty = PlayerPrefs.GetInt("difficulty", 1);
		TaskType prev = TaskType.None;
		TaskType current = TaskType.None;
		
		while(current==TaskType.None || current==prev)
			current = MissionManager.Instance.availableTasks.RandomItem();
			
		// Task difficulty is the truncated square root of the saved difficulty, so 5 gives 2.
		tasks.Add( new Task(current, (int)Mathf.Sqrt(difficulty)) );
		prev = current;
	}
	
	public void NextTask()
	{
		currentTask++;
		PlayerPrefs.SetInt("Mission_"+name+"_progress", currentTask);
		// Running past the end wraps to the first task and clears every task's progress.
		if(currentTask>=tasks.Count)
		{
			currentTask = 0;
			
			foreach(Task task in tasks)
			{
				task.ResetProgress();
			}
			
			tasks[currentTask].Activate();
		}
		else
			tasks[currentTask].Activate();
	}
}
