using UnityEngine;

[System.Serializable]
public class Customizable
{
    public int price;
    public bool bought = false;
    public bool changeModel;
    public GameObject model;
    public bool changeMaterial = false;
    public Material material;

    public bool changeByInstantiating = true;
}

public class CustomizeAbillity : Ability
{
    public GameObject startModel;

    public int selected;
    public Customizable[] customizable;

    protected override void Start()
    {
        base.Start();

        if (animal == Player.Instance)
        {
            selected = PlayerPrefs.GetInt("Customizable_" + GetType() + "_selected");
            customizable[0].bought = true;
            for (int i = 1; i < customizable.Length; i++)
            {
                customizable[i].bought = PlayerPrefs.GetInt("Customizable_" + GetType() + "_" + i + "_bought") != 0;
            }
        }
        else
        {
            selected = Random.Range(0, customizable.Length);
        }

        SetCustom(selected);
    }

    public virtual void SetCustom(int set)
    {
        if (set < customizable.Length)
        {
            selected = set;

            if (customizable[selected].changeModel)
            {
                if (!customizable[selected].changeByInstantiating)
                {
                    foreach (Customizable skin in customizable)
                    {
                        skin.model.SetActive(false);
                    }
                    customizable[selected].model.SetActive(true);
                }
                else
                {
                    if (customizable[selected].model == null)
                    {
                        Debug.Log("There is no model!");
                    }
                    else
                    {
                        var model = Instantiate(customizable[selected].model, startModel.transform.position, startModel.transform.rotation);
                        model.transform.parent = startModel.transform.parent;
                        model.transform.localScale = startModel.transform.localScale;

                        Destroy(startModel);

                        startModel = model;
                    }
                }
            }

            if (customizable[selected].changeMaterial)
            {
                if (customizable[selected].material == null)
                {
                    Debug.Log("There is no material!");
                }
                else
                {
                    foreach (Transform t in startModel.transform)
                    {
                        var renderer = t.GetComponent<Renderer>();

                        if (renderer != null)
                        {
                            var mtrls = renderer.materials;
                            for (int i = 0; i < mtrls.Length; i++)
                            {
                                mtrls[i] = customizable[selected].material;
                            }
                            renderer.materials = mtrls;
                        }
                    }
                }
            }
        }

        SavePlayerPrefs();
    }

    public virtual bool BuyCustom(int index)
    {
        Customizable custom = customizable[index];

        if (!custom.bought)
        {
            if (LANRIDOR.GameManager.Instance.Buy(custom.price))
            {
                custom.bought = true;
                selected = index;
                SetCustom(selected);
                return true;
            }
            else
            {
                SetCustom(selected);
                return false;
            }
        }
        else
        {
            SetCustom(selected);
            return false;
        }
    }

    void SavePlayerPrefs()
    {
        if (playerAbility)
        {
            PlayerPrefs.SetInt("Customizable_" + GetType() + "_selected", selected);
            for (int i = 1; i < customizable.Length; i++)
            {
                PlayerPrefs.SetInt("Customizable_" + GetType() + "_" + i + "_bought", customizable[i].bought ? 1 : 0);
            }
        }
    }
}
