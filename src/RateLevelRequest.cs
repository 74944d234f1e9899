/*
 * Serializable request carrying a level key and whether the rating is up.
 */
using System;

[Serializable]
public class RateLevelRequest : BaseRequest
{
	public string UCLKey;

	public bool IsRatedUp;
}
