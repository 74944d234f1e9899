using System;
using System.Collections.Generic;

/// <summary>
/// Lookups that treat a null collection as empty instead of throwing.
/// </summary>
public static class CollectionExtensions
{
	/// <summary>
	/// The first item that matches, or the default value.
	/// </summary>
	public static T FindSafe<T>(this IEnumerable<T> items, Func<T, bool> match)
	{
		T found;
		TryFindSafe(items, match, out found);
		return found;
	}

	public static bool TryFindSafe<T>(this IEnumerable<T> items, Func<T, bool> match, out T found)
	{
		found = default(T);
		if (items == null)
		{
			return false;
		}
		foreach (T item in items)
		{
			if (match(item))
			{
				found = item;
				return true;
			}
		}
		return false;
	}

	public static bool AnySafe<T>(this IEnumerable<T> items, Func<T, bool> match)
	{
		T found;
		return TryFindSafe(items, match, out found);
	}

	public static List<T> WhereSafeList<T>(this IEnumerable<T> items, Func<T, bool> match)
	{
		List<T> result = new List<T>();
		if (items == null)
		{
			return result;
		}
		foreach (T item in items)
		{
			if (match(item))
			{
				result.Add(item);
			}
		}
		return result;
	}

	public static List<TResult> SelectSafe<T, TResult>(this IEnumerable<T> items, Func<T, TResult> selector)
	{
		List<TResult> result = new List<TResult>();
		if (items == null)
		{
			return result;
		}
		foreach (T item in items)
		{
			result.Add(selector(item));
		}
		return result;
	}
}
