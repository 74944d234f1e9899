/*
 * Switches one star between its on and off images. Runs in edit mode, so inspector edits to _On
 * refresh the images through OnValidate, and the On setter reuses that same refresh.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class WorldLevelNodeStar : MonoBehaviour
{
	[SerializeField]
	private bool _On;
	[SerializeField]
	private Image ImageOn;
	[SerializeField]
	private Image ImageOff;

	//
	// Properties
	//

	public bool On
	{
		get { return _On; }
		set
		{
			if (_On == value)
			{
				return;
			}

			_On		= value;
			OnValidate();
		}
	}


	//
	// Methods
	//

	private void OnValidate()
	{
		if (ImageOn)
		{
			ImageOn.enabled		= _On;
		}

		if (ImageOff)
		{
			ImageOff.enabled	= !_On;
		}
	}
}
