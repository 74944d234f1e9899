/*
 * Serializable wheel option with a reward type, amount and weight; the empty constructor lets
 * serializers build it.
 */
using System;

[Serializable]
public class PrizeWheelOptionData {
	public string type;
    public int amount;
    public int weight;

    public PrizeWheelOptionData() { }

	public PrizeWheelOptionData(string type, int amount, int weight) {
		this.type = type;
		this.amount = amount;
		this.weight = weight;
	}
}
