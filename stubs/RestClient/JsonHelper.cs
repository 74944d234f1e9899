// Stand-in for the REST client's JSON utilities (RestClient.Core.JSON): top-level JSON arrays read and written through the engine's JsonUtility.
using System;
using UnityEngine;

namespace RestClient.Core.JSON
{
	/// <summary>
	/// JsonUtility reads and writes objects only; these wrap an array in an object to do arrays.
	/// </summary>
	public static class JsonHelper
	{
		[Serializable]
		private class Wrapper<T>
		{
			public T[] array;
		}

		/// <summary>
		/// The items of a JSON array ("[...]"), by JsonUtility's rules.
		/// </summary>
		public static T[] ArrayFromJson<T>(string json)
		{
			Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"array\":" + json + "}");
			return wrapper == null ? null : wrapper.array;
		}

		/// <summary>
		/// The array written as a JSON array.
		/// </summary>
		public static string ArrayToJsonString<T>(T[] array, bool prettyPrint = false)
		{
			Wrapper<T> wrapper = new Wrapper<T> { array = array };
			string json = JsonUtility.ToJson(wrapper, prettyPrint);
			int start = json.IndexOf('[');
			int end = json.LastIndexOf(']');
			return start >= 0 && end > start ? json.Substring(start, end - start + 1) : "[]";
		}
	}
}
