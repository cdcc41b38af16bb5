/*
 * Shop window with tabs: on Start it finds its ability and skin shops, inactive ones included, and
 * runs their setup methods directly; each enable selects the first tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour {

  public Tab[] tabs;
  public AbilitiesShop[] abilitiesShops;
  public SkinsShop skinsShop;

  public int selectedTab = 0;

  public Sprite activeTabSprite;
  public Sprite inactiveTabSprite;

  void Awake() {
  }

  public void Start () {
    abilitiesShops = GetComponentsInChildren<AbilitiesShop>(true);
    skinsShop = GetComponentInChildren<SkinsShop>(true);
    skinsShop.Awake();
    foreach (AbilitiesShop item in abilitiesShops) {
      item.Start();
    }
	}

  void OnEnable() {
    SelectTab(0);
  }

  #region using in unity inspector
  /// <summary>
  /// Every tab is hidden and marked inactive before the chosen one is shown; index must lie within
  /// tabs.
  /// </summary>
  public void SelectTab (int index) {
    foreach (Tab item in tabs) {
      item.panel.SetActive(false);
      item.button.sprite = inactiveTabSprite;
    }

    tabs[index].panel.SetActive(true);
    tabs[index].button.sprite = activeTabSprite;
  }
  #endregion

  [System.Serializable]
  public class Tab {
    public GameObject panel;
    public Image button;
  }
}
