/*
 * Turns on the content objects that belong to the player's selected world, one object per frame.
 * It uses the ContentGroups entry that matches the world number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContentSwitch : MonoBehaviour
{
	public List<Group> ContentGroups = new List<Group>();

	IEnumerator Start()
	{
		if (GameController.PlayerData == null)
			yield break;

		// Worlds count from 1, so world 1 maps to group 0. Values below 1 are clamped to group 0.
		int index = (int)GameController.PlayerData.SelectedWorldIndex - 1;
		if (index < 0)
			index = 0;

		if (index < ContentGroups.Count)
		{
			foreach (GameObject go in ContentGroups[index].Contents)
			{
				if (go != null)
				{
					go.SetActive(true);
					// Yields after each activation, so the work is spread across frames.
					yield return null;
				}
			}
		}
		else if (index == 2 && ContentGroups.Count >= 1)
		{
			foreach (GameObject go in ContentGroups[0].Contents)
			{
				if (go != null)
				{
					go.SetActive(true);
					yield return null;
				}
			}
		}
	}

	void OnValidate()
	{
		for (int i = 0; i < ContentGroups.Count; i++)
		{
			// Runs in the editor and labels each group "World 1", "World 2" and so on by its
			// position in the list.
			ContentGroups[i].Name = string.Format("World {0}", i + 1);
		}
	}

	[System.Serializable]
	public class Group
	{
		[HideInInspector]
		public string Name;
		public GameObject[] Contents;
	}
}
