using System;

/// <summary>
/// The texts a popup shows. An empty field keeps the text set on the popup itself.
/// </summary>
[Serializable]
public class PopupData
{
	public string title;

	public string message;

	public string yesMessage;

	public string noMessage;

	public string closeMessage;
}
