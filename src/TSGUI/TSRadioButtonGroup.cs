using System;
using System.Collections.Generic;
using UnityEngine;

namespace TSGUI
{
	/// <summary>
	/// A row of options of which one is selected: each option's buttons call SelectOption with
	/// its index. The selected option's "on" object shows and the others' "off" objects show, and
	/// OnOptionSelected is raised with the new index.
	/// </summary>
	public class TSRadioButtonGroup : MonoBehaviour
	{
		[Serializable]
		public class RadioButtonOption
		{
			public GameObject selectedObject;

			public GameObject deselectedObject;
		}

		[SerializeField] private List<RadioButtonOption> options = new List<RadioButtonOption>();
		[SerializeField] private int selectedIndex;

		/// <summary>
		/// Raised with the index of the option that was selected.
		/// </summary>
		public Action<int> OnOptionSelected;

		private void Awake()
		{
			UpdateVisuals();
		}

		/// <summary>
		/// Selects the option at index; selecting the option already selected changes nothing and
		/// raises nothing. An index outside the options is ignored.
		/// </summary>
		public void SelectOption(int index)
		{
			if (index < 0 || (options.Count > 0 && index >= options.Count) || index == selectedIndex)
			{
				return;
			}
			selectedIndex = index;
			UpdateVisuals();
			if (OnOptionSelected != null)
			{
				OnOptionSelected(index);
			}
		}

		private void UpdateVisuals()
		{
			for (int i = 0; i < options.Count; i++)
			{
				RadioButtonOption option = options[i];
				if (option == null)
				{
					continue;
				}
				bool selected = i == selectedIndex;
				if (option.selectedObject != null)
				{
					option.selectedObject.SetActive(selected);
				}
				if (option.deselectedObject != null)
				{
					option.deselectedObject.SetActive(!selected);
				}
			}
		}
	}
}
