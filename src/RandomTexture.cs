/*
 * On Awake, applies the material RandomItem picks from the list to the attached Renderer when the
 * list is non-empty; SetMaterial also records what was applied.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class RandomTexture : MonoBehaviour 
{
	public Material[] materials;

    public Material appliedMaterial;

    Renderer renderer;

	void Awake () 
	{
        renderer = GetComponent<Renderer>();
		if (materials != null) 
		{
			if (materials.Length > 0) 
			{
				SetMaterial( materials.RandomItem () );
			}
		}
	}
	
	void Update () 
	{
	
	}

    public void SetMaterial(Material mat)
    {
        appliedMaterial = mat;
        renderer.material = mat;
    }
}
