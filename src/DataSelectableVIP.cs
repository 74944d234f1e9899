/*
 * Menu entry for the VIP offer, with the fixed identifier "VIP" and all other fields at defaults.
 */
using System;

[Serializable]
public class DataSelectableVIP : DataSelectable
{
	public DataSelectableVIP()
	{
		identifier = "VIP";
	}
}
