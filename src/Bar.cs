/*
 * Shows an integer fill level either by turning on the first fill child objects or by widening a
 * tiled image in proportion to fill out of total.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoBehaviour
{
	public enum Type
	{
		LayoutGroup,
		Tiled
	}

	public Type type;

	public int total = 10;

	[UnityEngine.SerializeField]
	private int fill;
	public int Fill
	{
		get
		{
			return fill;
		}
		set
		{
			fill = value;

			switch (type)
			{
				case Type.LayoutGroup:
					// LayoutGroup mode: each child whose index is below fill is active; with fill
					// 3, children 0 to 2 show.
					for (int i = 0; i < childsBgs.Length; i++)
					{
						childsBgs[i].SetActive(i < fill);
					}
					break;
				case Type.Tiled:
					var tiledSize = originSize;
					// Example: original width 200, total 10, fill 3 gives a width of 60.
					tiledSize.x = (originSize.x * fill) / total;
					onTiles.rectTransform.sizeDelta = tiledSize;
					break;
			}
		}
	}

	public GameObject[] childsBgs;

	public Image onTiles;
	private Vector2 originSize;
	private Rect originRect;

	void Start ()
	{
		if (type == Type.Tiled)
		{
			// The full width is recorded before the first Fill write; until Start runs, originSize
			// is zero and Tiled mode would draw zero width.
			originSize = onTiles.rectTransform.sizeDelta;
		}

		Fill = 0;
	}

	void Update ()
	{
		
	}
}
