// Engine stand-in: RemoteSettings, the remote key/value switches. With no settings service here,
// every key reads its default until StandInSetValues gives it a value.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class RemoteSettings
	{
		public delegate void UpdatedEventHandler();

		/// <summary>
		/// Raised when a fetch of the settings has finished.
		/// </summary>
		public static event UpdatedEventHandler Updated;

		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>
		/// The stand-in's own (not in the engine): stores the given values, as a fetch from the
		/// service would, and raises Updated. Values are bool, string or numbers.
		/// </summary>
		public static void StandInSetValues(IDictionary<string, object> settings)
		{
			foreach (KeyValuePair<string, object> pair in settings)
			{
				values[pair.Key] = pair.Value;
			}
			RaiseUpdated();
		}

		public static bool GetBool(string key)
		{
			return GetBool(key, false);
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			object value;
			if (TryGet(key, out value) && value is bool)
			{
				return (bool)value;
			}
			return defaultValue;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			if (TryGet(key, out value) && IsNumber(value))
			{
				return Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object value;
			if (TryGet(key, out value) && IsNumber(value))
			{
				return Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			if (TryGet(key, out value) && value is string)
			{
				return (string)value;
			}
			return defaultValue;
		}

		private static bool TryGet(string key, out object value)
		{
			value = null;
			return key != null && values.TryGetValue(key, out value);
		}

		private static bool IsNumber(object value)
		{
			return value is int || value is long || value is float || value is double || value is short || value is byte || value is decimal;
		}

		private static void RaiseUpdated()
		{
			if (Updated != null)
			{
				Updated();
			}
		}
	}
}
