/*
 * Runs the per-skin ability shop: it persists upgrade levels and purchase flags in PlayerPrefs,
 * applies them to abilities, sells the next level, and mirrors levels on the UI. On enable it
 * reads the selected skin from SkinsShop, then loads the saved values and redraws. Upgrade charges
 * through GameManager, raises the level, saves and redraws. Every frame UpdateScreen syncs bars,
 * buy buttons and prices with the current levels.
 */
using UnityEngine;
using LANRIDOR;
using UnityEngine.UI;
using System;

[Serializable]
public class BuyableAbility
{
	public Ability ability;
	public GameObject container;
	public int price;
	public bool bought;
	public Text priceText;
}

public class AbilitiesShop : MonoBehaviour
{
	/// <summary>
	/// Filled lazily by the Instance getter on first access, using the first AbilitiesShop found in
	/// the scene.
	/// </summary>
	private static AbilitiesShop instance;
	public static AbilitiesShop Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<AbilitiesShop>();
			}
			return instance;
		}
	}

	/// <summary>
	/// When baseUpgrade is set, stored levels are offsets above the skin's minValue, and the
	/// upgrade cap shown on screen is the skin's maxValue instead of the number of prices.
	/// </summary>
	public bool baseUpgrade, perSkinAbilityUpgrade;

	public BuyableAbility[] buyableAbilities;

	public UpgradableAbility[] upgradableAbilities;

	public StatAbility[] stats;

	private SkinsShop.Skin skin;
	private int selectedSkin;

	private void Awake()
	{
		// Each UpgradableAbility child's Awake is called here so its ability reference is resolved
		// before any prefs are loaded.
		upgradableAbilities = GetComponentsInChildren<UpgradableAbility>();

		foreach (var upgradable in upgradableAbilities)
		{
			upgradable.Awake();
		}
	}

	private void OnEnable()
	{
		var skinsShop = SkinsShop.Instance;
		// The skin must be captured before LoadPlayerPrefs, because the start level and the cap
		// both come from it.
		selectedSkin = skinsShop.selectedSkin;
		skin = skinsShop.skins[selectedSkin];

		LoadPlayerPrefs();

		UpdateScreen();
	}

	public void Start()
	{
		OnEnable();

		LoadPlayerPrefs();
		UpdateScreen();
	}

	/// <summary>
	/// Builds "Ability_&lt;type full name&gt;_skin&lt;n&gt;" from the selectedSkin field, so every
	/// skin keeps its own saved values.
	/// </summary>
	private string AbilityName(Ability ability, int skin)
	{
		return "Ability_" + ability.GetType().FullName + "_skin" + selectedSkin;
	}

	private void LoadPlayerPrefs()
	{
		// Example: minValue 2 and a stored "_level" of 1 give level 3; a missing key reads as 0
		// and gives the bare start level.
		var startLevel = baseUpgrade ? skin.minValue : 0;

		foreach (var upgradable in upgradableAbilities)
		{
			if (upgradable.ability == null)
			{
				// A child that has not resolved its ability yet is resolved here before its level
				// is applied.
				upgradable.Awake();
			}
			var level = PlayerPrefs.GetInt(AbilityName(upgradable.ability, selectedSkin) + "_level");

			upgradable.ability.level = level + startLevel;

			upgradable.ability.UpdateLevel();
		}

		foreach (var buyable in buyableAbilities)
		{
			// A missing key reads as 0, so an ability counts as not bought until it has been saved
			// as 1.
			buyable.bought = PlayerPrefs.GetInt(AbilityName(buyable.ability, selectedSkin) + "_bought") == 0 ? false : true;

			if (!buyable.bought)
			{
				// While the ability is unbought, the shop registers itself as a deactivator;
				// buying it removes that registration.
				buyable.ability.AddDeactivator(this);
			}
			else
			{
				buyable.ability.RemoveDeactivator(this);
			}
		}
	}

	private void SavePlayerPrefs()
	{
		var startLevel = baseUpgrade ? skin.minValue : 0;

		foreach (var upgradable in upgradableAbilities)
		{
			// Subtracts the same start level that loading adds, so a save followed by a load
			// returns the same level.
			PlayerPrefs.SetInt(AbilityName(upgradable.ability, selectedSkin) + "_level", upgradable.ability.level - startLevel);
		}

		foreach (var buyable in buyableAbilities)
		{
			PlayerPrefs.SetInt(AbilityName(buyable.ability, selectedSkin) + "_bought", buyable.bought ? 1 : 0);
		}
	}

	public void Upgrade(int index)
	{
		var upgradable = upgradableAbilities[index];
		var ability = upgradable.ability;

		// The check always uses the skin's maxValue, whichever mode baseUpgrade selects.
		if (ability.level < skin.maxValue)
		{
			var level = ability.level;

			// The price is read at the current level, so levelsPrices[0] pays for the step from
			// level 0 to level 1.
			if (GameManager.Instance.Buy(upgradable.levelsPrices[level]))
			{
				ability.level++;
				ability.UpdateLevel();

				var stat = ability as StatAbility;
				if(stat != null)
				{
					// A StatAbility is raised to its new maximum as soon as the upgrade goes
					// through.
					stat.UpdateToMaxValue();
				}

				SavePlayerPrefs();

				GBNHZshow.Instance.Show("upgrade");

				if (baseUpgrade)
				{
					// The analytics event goes under "Upgrade" in base mode and under "Skill"
					// otherwise, with the ability's type name as its value.
					LANRIDORFlurry.Instance.pSetEventKeyVal("Upgrade", upgradable.abilityTypeName);					
				}
				else
				{
					LANRIDORFlurry.Instance.pSetEventKeyVal("Skill", upgradable.abilityTypeName);
				}
			}
		}

		UpdateScreen();
	}

	private void Update()
	{
		UpdateScreen();
	}

	private void UpdateScreen()
	{
		foreach (var upgradable in upgradableAbilities)
		{
			var ability = upgradable.ability;
			upgradable.bar.Fill = ability.level;
			// Example: without baseUpgrade and three prices, level 3 hides the button and price;
			// level 1 shows levelsPrices[1].
			if (ability.level >= (baseUpgrade ? skin.maxValue : upgradable.levelsPrices.Length))
			{
				upgradable.buyButton.SetActive(false);
				upgradable.priceText.gameObject.SetActive(false);
			}
			else
			{
				upgradable.buyButton.SetActive(true);
				upgradable.priceText.gameObject.SetActive(true);
				upgradable.priceText.text = upgradable.levelsPrices[ability.level].ToString();
			}
		}
	}
}
