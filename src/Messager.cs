using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide notifications: listeners added for an event are called, in the order added, each
/// time it is broadcast.
/// </summary>
public static class Messager
{
	private static readonly Dictionary<GameEvent, List<Action>> listeners = new Dictionary<GameEvent, List<Action>>();

	public static void AddListener(GameEvent gameEvent, Action listener)
	{
		List<Action> list;
		if (!listeners.TryGetValue(gameEvent, out list))
		{
			list = new List<Action>();
			listeners[gameEvent] = list;
		}
		list.Add(listener);
	}

	public static void RemoveListener(GameEvent gameEvent, Action listener)
	{
		List<Action> list;
		if (listeners.TryGetValue(gameEvent, out list))
		{
			list.Remove(listener);
		}
	}

	/// <summary>
	/// A listener that throws is logged and does not stop the others.
	/// </summary>
	public static void Broadcast(GameEvent gameEvent)
	{
		List<Action> list;
		if (!listeners.TryGetValue(gameEvent, out list))
		{
			return;
		}
		Action[] current = list.ToArray();
		for (int i = 0; i < current.Length; i++)
		{
			try
			{
				current[i]();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
