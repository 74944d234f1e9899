using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a pack's contents on two lines of slots: the items (characters, rides...) and the
/// amounts (currencies, powerups). Slots without content are hidden, and so is a line without
/// any; on sale, the items the player owns already are dimmed.
/// </summary>
public class PackContentsDoubleLine : MonoBehaviour
{
	[SerializeField] private GameObject itemLineObject;
	[SerializeField] private List<GiftPanel> itemSlots = new List<GiftPanel>();

	[SerializeField] private GameObject amountLineObject;
	[SerializeField] private List<GiftPanel> amountSlots = new List<GiftPanel>();

	[SerializeField] [Range(0f, 1f)] private float ownedItemAlpha = 0.5f;

	public PackContentsLineData Data { get; private set; }

	public void SetData(PackContentsLineData data)
	{
		Data = data;
		if (data == null)
		{
			FillLine(itemLineObject, itemSlots, new List<SingleReward>(), null);
			FillLine(amountLineObject, amountSlots, new List<SingleReward>(), null);
			return;
		}

		FillLine(itemLineObject, itemSlots, data.itemLine, data);
		FillLine(amountLineObject, amountSlots, data.amountLine, data);
	}

	private void FillLine(GameObject lineObject, List<GiftPanel> slots, List<SingleReward> contents, PackContentsLineData data)
	{
		if (lineObject != null)
		{
			lineObject.SetActive(contents.Count > 0);
		}

		if (contents.Count > slots.Count)
		{
			Debug.LogWarningFormat("PackContentsDoubleLine: {0} contents for {1} slots; the rest is not shown.", contents.Count, slots.Count);
		}

		GiftPanel.SetRewards(slots, contents);
		for (int i = 0; i < slots.Count && i < contents.Count; i++)
		{
			GiftPanel slot = slots[i];
			if (slot != null && slot.RewardImg != null)
			{
				Color color = slot.RewardImg.color;
				color.a = (!data.isRewardDisplay && PackContentsLineData.IsOwned(contents[i])) ? ownedItemAlpha : 1f;
				slot.RewardImg.color = color;
			}
		}
	}
}
