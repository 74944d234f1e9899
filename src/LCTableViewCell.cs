using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One shared level in a level creator list: its code, its rating and the day it was shared, with
/// a play button and a rate button (off once the player has rated it). Cells are recycled, so
/// SetData sets every part.
/// </summary>
public class LCTableViewCell : EnhancedScrollerCellView
{
	private const string UCL_PREFIX = "UCL_";

	[SerializeField]
	private Text codeText;
	[SerializeField]
	private Text ratingText;
	[SerializeField]
	private Text dateText;
	[SerializeField]
	private Button rateButton;

	private LCTableViewHandler handler;
	private UCLViewResponse view;

	public void SetData(LCTableViewHandler handler, UCLViewResponse view)
	{
		this.handler = handler;
		this.view = view;
		RefreshCellView();
	}

	public override void RefreshCellView()
	{
		if (view == null)
		{
			return;
		}

		if (codeText != null)
		{
			string id = view.UclId ?? string.Empty;
			codeText.text = id.StartsWith(UCL_PREFIX) ? id.Substring(UCL_PREFIX.Length) : id;
		}

		if (ratingText != null)
		{
			ratingText.text = view.RatingScore.ToString();
		}

		if (dateText != null)
		{
			dateText.text = DateTimeOffset.FromUnixTimeSeconds(view.TimeStampUTC).UtcDateTime.ToString("yyyy-MM-dd");
		}

		if (rateButton != null)
		{
			rateButton.interactable = handler == null || !handler.HasRated(view.UclId);
		}
	}

	public void OnPlayButtonClick()
	{
		if (handler != null)
		{
			handler.OnCellPlayClicked(view);
		}
	}

	public void OnRateButtonClick()
	{
		if (handler != null)
		{
			handler.OnCellRateClicked(view);
		}
	}
}
