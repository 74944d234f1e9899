// Engine stand-in: UnityEngine.Audio's AudioMixer. Nothing is mixed; the exposed parameters set on
// a mixer are kept by name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		internal AudioMixer()
		{
		}

		/// <summary>
		/// Sets an exposed parameter (volumes in decibels, for example).
		/// </summary>
		public bool SetFloat(string name, float value)
		{
			if (name == null)
			{
				return false;
			}
			parameters[name] = value;
			return true;
		}

		/// <summary>
		/// False (value 0) for a parameter that was never set.
		/// </summary>
		public bool StandInGetFloat(string name, out float value)
		{
			if (name != null && parameters.TryGetValue(name, out value))
			{
				return true;
			}
			value = 0f;
			return false;
		}
	}
}
