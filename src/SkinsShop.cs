using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс отвечает за выбор и покупку скинов
/// </summary>
public class SkinsShop : MonoBehaviour
{
    [System.Serializable]
    public class Skin
    {
        public Sprite sprite;
        public string name;
        public string description;
        public int minValue;
        public int maxValue;
    }

    /// <summary>
    /// Массив всех скинов, определенных в инспекторе редактора
    /// </summary>
    public Skin[] skins;
    public CustomizeAbillity customize;
    public SkinShopItem templateSkin;

    

    private SkinShopItem[] skinsItems;

    public int selectedSkin;

    public Image[] pushSelectedSkinImages;

    private static SkinsShop instance;

    /// <summary>
    /// Синглтон
    /// </summary>
    public static SkinsShop Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SkinsShop>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Задает свойства первого скина и восстанавливает последний выбранный
    /// </summary>
    public void Awake()
    {
        // The SkinsShop that runs Awake last becomes the instance.
        if (instance != this)
        {
            instance = this;
        }

        customize = Player.Instance.GetAbility<CustomizeAbillity>();

        var parentTr = templateSkin.transform.parent;


        // The template item serves as item 0 and the others are cloned from it, so skins needs at
        // least as many entries as customize.customizable.
        templateSkin.skin = skins[0];
        templateSkin.price = customize.customizable[0].price;

        // The null check keeps a repeated Awake from cloning the items a second time.
        if (skinsItems == null)
        {
            skinsItems = new SkinShopItem[customize.customizable.Length];
            skinsItems[0] = templateSkin;
            

            for (int i = 1; i < customize.customizable.Length; i++)
            {
                var c = customize.customizable[i];
                skinsItems[i] = Instantiate(templateSkin, parentTr);
                // Instantiate with a parent can alter the scale, so the template's local scale is
                // copied over.
                skinsItems[i].transform.localScale = templateSkin.transform.localScale;
                skinsItems[i].skin = skins[i];
                skinsItems[i].customizable = c;
                skinsItems[i].index = i;
            }

        }

        // Start is called here so the saved selection shows at once; Unity later calls Start
        // again, which reapplies the same skin.
        Start();
    }
    

    private void Start()
    {
        SelectSkin(customize.selected);
    }
    void Update()
    {
    }

    /// <summary>
    /// Задает текущий спрайт игрока.
    /// Производит покупку скина, если не удается изменить спрайт.
    /// </summary>
    /// <param name="index">Индекс выбранного скина в массиве skins</param>
    public void SelectSkin(int index)
    {
        // A bought skin is only selected. Otherwise a purchase is tried, and if it fails the
        // selected skin stays as it was.
        if (customize.customizable[index].bought)
        {
            selectedSkin = index;
            customize.SetCustom(selectedSkin);
            foreach (var image in pushSelectedSkinImages)
            {
                image.sprite = skins[selectedSkin].sprite;
            }
        }
        else
        {
            if (customize.BuyCustom(index))
            {
                    skinsItems[index].Bought = true;
                    skinsItems[index].priceText.gameObject.SetActive(false);

                selectedSkin = index;
                customize.SetCustom(selectedSkin);
                foreach (var image in pushSelectedSkinImages)
                {
                    image.sprite = skins[selectedSkin].sprite;
                }
                SelectSkin(index);

                LANRIDORFlurry.Instance.pSetEventKeyVal("BuyItem", "Skin " + skinsItems[index].name);
                GBNHZshow.Instance.Show("buyitem");
            }
        }

        // All labels are reset on every call, and only the selected skin's item is marked Selected.
        foreach (var s in skinsItems)
        {
            s.stateText.text = "Select";
        }
        skinsItems[selectedSkin].stateText.text = "Selected";
        
    }
}
