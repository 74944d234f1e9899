/*
 * Shows a row of stars. Setting Stars to n lights the first n star objects, and -1 hides the whole
 * group through the canvas alpha. The setter and inspector validation share one refresh.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WorldLevelNodeStars : MonoBehaviour
{
	[SerializeField]
	private WorldLevelNodeStar[] StarObjects;
	[SerializeField]
	private CanvasGroup CanvasGroup;

	/// <summary>
	/// Starts at -1, so the group is hidden until a count is set.
	/// </summary>
	private int _stars	= -1;

	//
	// Properties
	//

	public int Stars
	{
		get { return _stars; }
		set
		{
			if (_stars == value)
			{
				return;
			}

			_stars	= value;
			OnValidate();
		}
	}


	//
	// Methods
	//

	private void OnValidate()
	{
		for (int n = 0; n < StarObjects.Length; n++)
		{
			if (StarObjects[n])
			{
				// For example, Stars 2 with three objects lights indices 0 and 1. Stars 0 shows
				// the group with every star off.
				StarObjects[n].On	= (n < _stars);
			}
		}

		if (CanvasGroup)
		{
			CanvasGroup.alpha	= (_stars != -1 ? 1.0f : 0.0f);
		}
	}
}
