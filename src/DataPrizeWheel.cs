/*
 * Holds one prize wheel: an identifier and a list of options, which the raw-row constructor fills
 * from the row's eight flat groups of type, amount and weight columns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataPrizeWheel
{
  public string spinIdentifier;
  public List<PrizeWheelOptionData> options = new List<PrizeWheelOptionData>();

  public DataPrizeWheel()
      { }

  public DataPrizeWheel(RawDataSheet.RawPrizeWheelData raw)
  {
    spinIdentifier = raw.spinIdentifier;
    options = new List<PrizeWheelOptionData>();

    // Options are added in column order 1 to 8, so list position is the index that weighted
    // selection returns and that reward lookup reads back.
    options.Add(new PrizeWheelOptionData(raw.o1Type, raw.o1Amount, raw.o1Weight));
    options.Add(new PrizeWheelOptionData(raw.o2Type, raw.o2Amount, raw.o2Weight));
    options.Add(new PrizeWheelOptionData(raw.o3Type, raw.o3Amount, raw.o3Weight));
    options.Add(new PrizeWheelOptionData(raw.o4Type, raw.o4Amount, raw.o4Weight));

    options.Add(new PrizeWheelOptionData(raw.o5Type, raw.o5Amount, raw.o5Weight));
    options.Add(new PrizeWheelOptionData(raw.o6Type, raw.o6Amount, raw.o6Weight));
    options.Add(new PrizeWheelOptionData(raw.o7Type, raw.o7Amount, raw.o7Weight));
    options.Add(new PrizeWheelOptionData(raw.o8Type, raw.o8Amount, raw.o8Weight));

  }
}
