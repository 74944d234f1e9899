using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tab bar of which one tab is selected. Each tab has an object that shows it selected; the
/// tab buttons call OnTabButtonClick with their index.
/// </summary>
public class TabBarMenuHandler : MonoBehaviour
{
	[SerializeField] private List<GameObject> selectedTabObjects = new List<GameObject>();
	[SerializeField] private List<GameObject> unselectedTabObjects = new List<GameObject>();

	/// <summary>
	/// Raised with the tab's index when the player picks another tab.
	/// </summary>
	public event Action<int> onTabBarSelectionChanged;

	/// <summary>
	/// -1 until a tab is selected.
	/// </summary>
	public int SelectedIndex { get; private set; } = -1;

	/// <summary>
	/// Shows the tab as selected, without raising onTabBarSelectionChanged: the caller already
	/// shows that tab's content.
	/// </summary>
	public void Select(int index)
	{
		SelectedIndex = index;
		UpdateTabObjects();
	}

	/// <summary>
	/// A tab button was pressed. Picking the selected tab again changes nothing.
	/// </summary>
	public void OnTabButtonClick(int index)
	{
		if (index == SelectedIndex)
		{
			return;
		}

		Select(index);
		if (onTabBarSelectionChanged != null)
		{
			onTabBarSelectionChanged(index);
		}
	}

	private void OnEnable()
	{
		UpdateTabObjects();
	}

	private void UpdateTabObjects()
	{
		for (int i = 0; i < selectedTabObjects.Count; i++)
		{
			if (selectedTabObjects[i] != null)
			{
				selectedTabObjects[i].SetActive(i == SelectedIndex);
			}
		}

		for (int i = 0; i < unselectedTabObjects.Count; i++)
		{
			if (unselectedTabObjects[i] != null)
			{
				unselectedTabObjects[i].SetActive(i != SelectedIndex);
			}
		}
	}
}
