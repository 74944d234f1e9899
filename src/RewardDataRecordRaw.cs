/*
 * Holds one serialized reward row with diamonds, gold, experience, characters and rides columns
 * for each game variant, prefixed og, tr and usa.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardDataRecordRaw : DataSheetRecordRaw
{
    /// <summary>
    /// A prefix's amount columns are read only when the game type selects that variant.
    /// </summary>
    public int ogdiamonds;
    public int oggold;
    public int ogexperience;
    public string ogcharacters;
    public string ogrides;
    
    public int trdiamonds;
    public int trgold;
    public int trexperience;
    public string trcharacters;
    public string trrides;
    
    public int usadiamonds;
    public int usagold;
    public int usaexperience;
    public string usacharacters;
    public string usarides;
}
