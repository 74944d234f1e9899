using System;
using UnityEngine;

/// <summary>
/// Class to store essential currency info that's passed between methods
/// </summary>

[Serializable]
public struct URCurrency
{
    public CurrencyType currencyType;
    public int amount;

    /// <summary>
    /// Value type: assigning or passing it copies both the currency type and the amount.
    /// </summary>
    public URCurrency(CurrencyType currencyType, int amount)
    {
        this.currencyType = currencyType;
        this.amount = amount;
    }
}
