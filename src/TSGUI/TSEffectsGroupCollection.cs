using System.Collections.Generic;
using UnityEngine;

namespace TSGUI
{
	/// <summary>
	/// Several effect groups that are played or reset together.
	/// </summary>
	public class TSEffectsGroupCollection : MonoBehaviour
	{
		[SerializeField] private List<TSEffectsGroup> effectGroups = new List<TSEffectsGroup>();

		public void PlayAllEffects(bool forward)
		{
			for (int i = 0; i < effectGroups.Count; i++)
			{
				if (effectGroups[i] != null)
				{
					effectGroups[i].Play(forward);
				}
			}
		}

		/// <summary>
		/// Stops every group and puts its effects back at their start.
		/// </summary>
		public void ResetAllEffects()
		{
			for (int i = 0; i < effectGroups.Count; i++)
			{
				if (effectGroups[i] != null)
				{
					effectGroups[i].ResetTweensManual();
				}
			}
		}
	}
}
