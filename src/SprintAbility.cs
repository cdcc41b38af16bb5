using UnityEngine;
using UnityEngine.UI;

public class SprintAbility : PassiveAbility
{
	public Button button;
	private MoveAbility moveAbility;

	private Endurance endurance;

	/// <summary>
	/// Уменьшение выносливости за секунду
	/// </summary>
	public float enduranceDecrease = 5;

	/// <summary>
	/// На сколько множить скорость для каждого уровня
	/// </summary>
	public float[] perLevelSpeedMultipliers;

	private float startTime;

	private bool sprinting;

	/// <summary>
	/// Вьювпорт камеры для отображения бега
	/// </summary>
	public Camera cam;

	/// <summary>
	/// Курс вью ворт для стоячего положения и для бега, соответственно
	/// </summary>
	public float camVievOld = 60f ,
		camVievNew = 70f;

	protected override void Start()
	{
		base.Start();
		moveAbility = GetAbility<MoveAbility>();
		endurance = GetAbility<Endurance>();
	}

	public void Enable()
	{
		if (!sprinting && endurance.Value > 0)
		{
			sprinting = true;
			// Disable divides by the same entry that this multiplies by. If level changes while
			// sprinting, the speed multiplier will not return to its old value.
			moveAbility.speedMultiplyer *= perLevelSpeedMultipliers[level];
		}
	}

	public void Disable()
	{
		if (sprinting)
		{
			moveAbility.speedMultiplyer /= perLevelSpeedMultipliers[level];
			sprinting = false;
		}
   	}

	public override void Act()
	{
		base.Act();
		if (inMenu)
		{
			return;
		}
		if (sprinting)
		{
			// Endurance drops per second, scaled by refreshTime. For example, 5 × 0.1 = 0.5 per
			// tick.
			endurance.Value -= enduranceDecrease * refreshTime;
			//Динамическое изменение для более плавного перехода камеры
			cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, camVievNew, refreshTime);
		}
		else
		{
			cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, camVievOld, refreshTime);
		}
		// At zero endurance the sprint stops and the button locks. It unlocks once endurance is
		// above zero again.
		if (endurance.Value <= 0)
		{
			button.interactable = false;
			Disable();
		}
		else
		{
			button.interactable = true; 
		}
	}
}
