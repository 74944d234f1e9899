using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide messages by GameEvent: a broadcast calls every listener of that event, in the order
/// they were added. A listener that throws is logged and the others still run.
/// </summary>
public static class Messager
{
	private static readonly Dictionary<GameEvent, List<Action>> listeners = new Dictionary<GameEvent, List<Action>>();

	public static void AddListener(GameEvent gameEvent, Action listener)
	{
		if (listener == null)
		{
			return;
		}

		List<Action> eventListeners;
		if (!listeners.TryGetValue(gameEvent, out eventListeners))
		{
			eventListeners = new List<Action>();
			listeners.Add(gameEvent, eventListeners);
		}
		eventListeners.Add(listener);
	}

	public static void RemoveListener(GameEvent gameEvent, Action listener)
	{
		List<Action> eventListeners;
		if (listeners.TryGetValue(gameEvent, out eventListeners))
		{
			eventListeners.Remove(listener);
		}
	}

	public static void Broadcast(GameEvent gameEvent)
	{
		List<Action> eventListeners;
		if (!listeners.TryGetValue(gameEvent, out eventListeners))
		{
			return;
		}

		// A copy, so listeners may add or remove listeners while the message goes out.
		Action[] current = eventListeners.ToArray();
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
