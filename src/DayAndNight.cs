/*
 * Makes the skybox exposure and the ambient intensity rise and fall along a cosine of game time,
 * producing a day and night cycle.
 */
using UnityEngine;

public class DayAndNight : MonoBehaviour
{
	private float DayFrequency;

	private float exposure;

	private float DayLength = 360;
	private float defaultExposure = 0.8f;

	void Start()
	{
		// A frequency of PI/360 gives a 720 second cycle: exposure is 1.1 at time 0 and 0.5 at 360
		// seconds.
		DayFrequency = Mathf.PI/DayLength;
	}

	void Update()
	{
		exposure = defaultExposure + (0.3f * Mathf.Cos(Time.time * DayFrequency));

		RenderSettings.skybox.SetFloat("_Exposure", exposure);
		RenderSettings.ambientIntensity = exposure;
	}
}
