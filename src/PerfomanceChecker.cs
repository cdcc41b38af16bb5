/*
 * Keeps one checker that samples frame throughput and, when it falls short, raises a saved
 * performance grade that lengthens the physics step. Start reads the grade from PlayerPrefs,
 * applies it, and starts a loop that compares Time.frameCount every ten seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PerfomanceChecker : MonoBehaviour
{

	static PerfomanceChecker instance;
	/// <summary>
	/// Returns a checker already in the scene, or creates one on first access.
	/// </summary>
	public static PerfomanceChecker Instance
	{
		get
		{
			if(instance == null)
			{
				instance = FindObjectOfType<PerfomanceChecker>();
				if(instance == null)
				{
					instance = new GameObject("PerfomanceChecker", typeof(PerfomanceChecker)).GetComponent<PerfomanceChecker>();
				}
			}
			return instance;
		}
	}

    public bool isLowFps;
    public bool isVeryLowFps;

    public static int PerfomanceGrade
    {
        get
        {
            return Instance.perfomanceGrade;
        }
    }
    [SerializeField]
    private int perfomanceGrade = 0;

	void Start()
	{
		transform.parent = null;
		Application.targetFrameRate = 200;
		perfomanceGrade = PlayerPrefs.GetInt("PerfomanceGrade", 0);
        UpdatePerfomanceGrade();
        StartCoroutine(CheckPerfomanceGrade());
	}

    IEnumerator CheckPerfomanceGrade()
    {
        yield return new WaitForSeconds(3);
        float frames = Time.frameCount;
        // Starting 10000 frames back makes the first comparison pass, so the first real check
        // covers the following ten seconds.
        float lastFramesCount = Time.frameCount - 10000;
        while(true)
        {
            frames = Time.frameCount;
            // Fewer than 290 frames in ten seconds, about 29 fps, raises, saves and reapplies the
            // grade. It then waits three more seconds before resetting the baseline.
            if(frames - lastFramesCount < 290)
            {
                Debug.Log((frames - lastFramesCount).ToString()+" frames per 10 seconds");
                perfomanceGrade++;
                PlayerPrefs.SetInt("PerfomanceGrade", perfomanceGrade);
                UpdatePerfomanceGrade();
                yield return new WaitForSeconds(3);
            }       
            lastFramesCount = Time.frameCount;
            yield return new WaitForSeconds(10);
        }
    }

    void UpdatePerfomanceGrade()
    {
        // Applies every level up to the grade in order, so the last matching case wins. Grade 0
        // ends at a 0.02 s physics step, and grade 1 or any higher grade ends at 0.03 s.
        for(int i = 0; i <= perfomanceGrade; i++)
        {
            switch(i)
            {
                case 0:
                {
                    Time.fixedDeltaTime = 0.02f; 
                    break;
                }
                case 1:
                {
                    Time.fixedDeltaTime = 0.03f;
                    break;
                }
            }
        }
    }
}
