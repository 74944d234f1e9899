using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// Puts the object and every child under it, active or not, on the given layer.
	/// </summary>
	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		if (gameObject == null)
		{
			return;
		}

		gameObject.layer = layer;
		foreach (Transform child in gameObject.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}
}
