/*
 * A serializable task with a type, a counter and a target. SetProgress counts only events of its
 * own type, refreshes the mission labels, and on reaching the target pays 50 money and advances
 * the mission.
 */
using UnityEngine;

[System.Serializable]
public class Task {
	public string name;
	
	[SerializeField]
	private int progress;
	public int neededProgress = 1;
	
	private bool completed;
	public bool Completed{ get{ return completed; } }
	
	public TaskType type;
	public int difficulty;
	
	public GameObject targetObject;
	
	public Task(TaskType _type, int _difficulty)
	{
		difficulty = _difficulty;
		type = _type;
		switch(type)
		{
			case TaskType.Eat:
				// The integer Random.Range excludes its upper bound, so a difficulty of 3 gives 1
				// or 2.
				neededProgress = Random.Range(1, difficulty);
		
				name = "Eat "+neededProgress+" times";
				break;
		}
		

	}
	
	public void ResetProgress()
	{
		progress = 0;
	}
	
	public bool SetProgress(TaskType progressType, int count)
	{
		if(type == progressType)
			progress+=count;
		
		MissionManager.Instance.SetProgress(name, progress.ToString()+"/"+neededProgress.ToString());
		if(progress>=neededProgress)
		{
			LANRIDOR.GameManager.Instance.AddMoney(50);
			GBNHZshow.Instance.Show("missiontrigger1");
			Mission.Instance.NextTask();
			
			LANRIDORFlurry.Instance.pSetEventKeyVal("Mission complete", name);
			return true;
		}
		return false;
	}
	
	public Task Activate()
	{
		// Raises a target below 1 to 1, so an activated task needs at least one event.
		if(neededProgress<1)
			neededProgress = 1;
		SpawnObjects();
		// A zero-count call with no type refreshes the labels with the current count.
		SetProgress(TaskType.None, 0);
		
		LANRIDORFlurry.Instance.pSetEventKeyVal("Mission", name);
		
		return this;
	}
	
	void SpawnObjects()
	{
	}
}
