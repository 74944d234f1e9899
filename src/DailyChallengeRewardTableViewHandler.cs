/*
 * Builds the reward rows for the current daily challenge league from the data sheet and serves
 * them to an EnhancedScroller, acting as its delegate. OnEnable registers this handler with the
 * scroller. ReloadData fills cellData and then asks the scroller to rebuild. The scroller then
 * calls GetNumberOfCells, GetCellViewSize and GetCellView back to size and populate the rows.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using TSCore.Data;
using UnityEngine;

public class DailyChallengeRewardTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate 
{
	[SerializeField]
	private DailyChallengeRewardTableViewCell cellPrefab;
	[SerializeField]
	private EnhancedScroller enhancedScroller;
	[SerializeField]
	private float cellViewSize = 100f;

	[Tooltip("Number of cells shown, '-1' means that it will try to load all the data that is present in the list.")]
	[SerializeField]
	private int numberOfCells = -1;

	private List<DailyChallengeRewardCellData> cellData = new List<DailyChallengeRewardCellData>();

	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    private void OnEnable()
    {
        enhancedScroller.Delegate = this;
    }

    public void ReloadData()
    {
		cellData.Clear();
        Sex charSex = PlayerData.CharacterSkinSelections.GetSelectedSex();
        if (numberOfCells == -1)
        {
            // This overwrites the serialized field, so later calls keep this count even if the
            // collection changes size.
            numberOfCells = DataSheet.DailyChallengeRewards.collection.Count;
        }
        // The first three rows that match the league produce no cell. For example, with six
        // matching rows, only the fourth through sixth become cells.
        int startIteration = 3;
        for (int i = 0; i < numberOfCells; i++)
        {
            DataDailyChallengeReward data = DataSheet.DailyChallengeRewards.collection[i];
            if (data.league == DailyChallengeController.Instance.league)
            {
                if (startIteration > 0)
                {
                    startIteration--;
                    continue;
                }
                // Male reward text is the default; only a selected sex of Female switches to
                // femaleRewards.
                string LocalDrops = data.maleRewards;
                if(charSex == Sex.Female) {
                    LocalDrops = data.femaleRewards;
                }

                DailyChallengeRewardCellData cellDataSet =  new DailyChallengeRewardCellData
				{
					MinimumRank = data.minimumRank,
					MaximumRank = data.maximumRank,

					DiamondAmount = (int)data.RewardObject.diamondAmount,
					GoldAmount = (int)data.RewardObject.goldAmount,
					XPAmount = data.RewardObject.xpAmount,
					Other = LocalDrops
				};
				cellData.Add(cellDataSet);
            }
        }			
        // The scroller is rebuilt from position 0 only after cellData is complete, because its
        // delegate callbacks read that list.
        enhancedScroller.ReloadData(0);
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return cellData.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
		return cellViewSize;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        DailyChallengeRewardTableViewCell cellView = scroller.GetCellView(cellPrefab) as DailyChallengeRewardTableViewCell;
		// dataIndex indexes cellData directly, so it must stay below GetNumberOfCells.
		cellView.SetData(dataIndex, cellData[dataIndex]);
        return cellView;
    }
}
