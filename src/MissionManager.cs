/*
 * Reads the mission-mode flag from PlayerPrefs in Awake and shows the active task's name on three
 * labels, fading the main label after each update. Restart and Reset act on Mission.Instance only
 * in mission mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MissionManager : MonoBehaviour {
	static MissionManager instance;
	public static MissionManager Instance{ 
		get { if(instance==null){ instance = FindObjectOfType<MissionManager>(); } return instance; } 
	}
	
	public TaskType[] availableTasks;
	
	public Mission currentMission;
	
	public Text missionName;
	public Text pauseMissionName;
	public Text  mapMissionName;
	public Text anountKilledText;

	public GameObject arrow;

	public bool missionMode;
	
	void Awake()
	{
		missionMode = PlayerPrefs.GetInt("MissionsMode")==1;
		if(!missionMode)
		{
			pauseMissionName.text = "Free play";
			mapMissionName.text = "Free play";
		}
	}
	
	Coroutine missionInfoFadeCoroutine;
	
	// Update is called once per frame
	void Update () 
	{

	}
	
	public void Restart()
	{
		if(missionMode)
			Mission.Instance.Restart();
	}
	
	public void Reset()
	{
		if(missionMode)
		{
			// Starts at index 1, then NextTask steps from 0 to 1, so with three tasks the saved
			// index becomes 1. With one task, NextTask wraps to 0 and resets it.
			for(int i=1; i<Mission.Instance.tasks.Count; i++)
			{
				Mission.Instance.tasks[i].ResetProgress();
			}
			
			Mission.Instance.currentTask = 0;
			Mission.Instance.NextTask();
			GBNHZshow.Instance.Show("missiontrigger1");
		}
	}
	
	public void SetProgress(string _missionName, string _progress)
	{
		if(!missionMode)
			return;
		
		missionName.text = _missionName;
		pauseMissionName.text = _missionName;
		mapMissionName.text = _missionName;
		
		// Stopping the running fade lets each update restart the three-second hold at full
		// opacity.
		if(missionInfoFadeCoroutine!=null)
			StopCoroutine(missionInfoFadeCoroutine);
		
		missionInfoFadeCoroutine = StartCoroutine(MissionInfoFadeCoroutine());
	}
	
	IEnumerator MissionInfoFadeCoroutine()
	{
		Color color = Color.white;
		missionName.color = color;
		
		yield return new WaitForSeconds(3f);
		
		float t = Time.realtimeSinceStartup;
		while(t+1f > Time.realtimeSinceStartup)
		{
			// Alpha falls from 1 to 0 over one second of real time.
			color.a = t+1-Time.realtimeSinceStartup;
			missionName.color = color;
			yield return 0;			
		}
		color.a = 0f;
		missionName.color = color;
	}
}
