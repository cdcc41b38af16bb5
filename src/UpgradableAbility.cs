/*
 * Ties a shop upgrade row to one of the player's abilities, matched by type name, and holds the
 * row's prices, bar, buy button and price text.
 */
using UnityEngine;
using UnityEngine.UI;
using LANRIDOR;

public class UpgradableAbility : MonoBehaviour
{
	public string abilityTypeName;
	public Ability ability;
	public GameObject buyButton;
	public int[] levelsPrices;
	public Bar bar;
	public Text priceText;

	/// <summary>
	/// In the editor, assigning an ability stores its full type name, which Awake later uses to
	/// find the matching ability at runtime.
	/// </summary>
	private void OnValidate()
	{
		if (ability != null)
		{
			abilityTypeName = ability.GetType().FullName;
		}
	}

	public void Awake()
	{
		// The first ability in Player.Instance.abilities whose full type name matches is taken;
		// with no match, the field keeps its previous value.
		foreach (var ability in Player.Instance.abilities)
		{
			if (string.Equals(ability.GetType().FullName, abilityTypeName))
			{
				this.ability = ability;
				break;
			}
		}
	}
}
