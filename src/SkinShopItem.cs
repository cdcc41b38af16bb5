/*
 * Shows one skin's card in the skin shop and forwards a click to the shop's SelectSkin with this
 * card's index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinShopItem : MonoBehaviour
{
	public Text priceText, stateText, skinName, descriptionText;
	public Outline selectedOutline;
    public int price;
	public int index;
	public SkinsShop.Skin skin;

	public Image skinImage;

	public SkinsShop shop;

	public bool Bought
	{
		set
		{
			// Only a setter exists: bought cards hide the price and show the state text, unbought
			// cards do the opposite.
			priceText.gameObject.SetActive(!value);
			stateText.gameObject.SetActive(value);
		}
	}

	private void Start()
	{
		Initialize();
	}

	private void Initialize()
	{
		// The price text and the bought flag come from the customizable field.
		priceText.text = customizable.price.ToString();
		// The skin at index 0 is always shown as bought.
		Bought = index == 0 ? true : customizable.bought;

		skinImage.sprite = skin.sprite;

		skinName.text = skin.name;
		descriptionText.text = skin.description;
	}

	public Customizable customizable;

	public void Select()
	{
		shop.SelectSkin(index);
	}
}
