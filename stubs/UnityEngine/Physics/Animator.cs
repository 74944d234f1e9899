// Engine stand-in: Animator. There are no controllers or clips: it keeps its parameters, the state
// each layer plays (by name hash) and that state's time, which runs with the frames at its speed.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private int m_FullPath;

		private int m_Name;

		private float m_Length;

		private float m_Speed;

		private float m_NormalizedTime;

		private bool m_Loop;

		internal AnimatorStateInfo(int fullPath, int shortName, float length, float speed, float normalizedTime, bool loop)
		{
			m_FullPath = fullPath;
			m_Name = shortName;
			m_Length = length;
			m_Speed = speed;
			m_NormalizedTime = normalizedTime;
			m_Loop = loop;
		}

		public int fullPathHash
		{
			get { return m_FullPath; }
		}

		public int shortNameHash
		{
			get { return m_Name; }
		}

		public int nameHash
		{
			get { return m_FullPath; }
		}

		/// <summary>
		/// Whole numbers count the times the state has played through.
		/// </summary>
		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		public float length
		{
			get { return m_Length; }
		}

		public float speed
		{
			get { return m_Speed; }
		}

		public bool loop
		{
			get { return m_Loop; }
		}

		/// <summary>
		/// Whether the state has that name, given as "Layer.State" or just "State".
		/// </summary>
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash != 0 && (hash == m_FullPath || hash == m_Name);
		}
	}

	public class Animator : Behaviour
	{
		/// <summary>
		/// Seconds a state lasts: a state without a motion lasts one second, as in the engine.
		/// </summary>
		private const float StateLength = 1f;

		private static readonly List<Animator> live = new List<Animator>();

		private static readonly Dictionary<int, string> namesByHash = new Dictionary<int, string>();

		private static readonly uint[] crcTable = BuildCrcTable();

		private sealed class LayerState
		{
			internal int fullPathHash;

			internal int shortNameHash;

			internal float time;

			internal float weight = 1f;
		}

		private readonly Dictionary<int, float> floats = new Dictionary<int, float>();

		private readonly Dictionary<int, int> integers = new Dictionary<int, int>();

		private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

		private readonly HashSet<int> triggers = new HashSet<int>();

		private readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();

		static Animator()
		{
			EngineLoop.FrameStart += AdvanceAll;
		}

		public Animator()
		{
			live.Add(this);
		}

		/// <summary>
		/// How fast the states play; 0 holds them.
		/// </summary>
		public float speed { get; set; } = 1f;

		/// <summary>
		/// The engine's name hash (CRC-32 of the UTF-8 name).
		/// </summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
			{
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			int hash = (int)(crc ^ 0xFFFFFFFF);
			if (name != null)
			{
				lock (namesByHash)
				{
					namesByHash[hash] = name;
				}
			}
			return hash;
		}

		private static uint[] BuildCrcTable()
		{
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				}
				table[i] = c;
			}
			return table;
		}

		private static void AdvanceAll()
		{
			live.RemoveAll(a => a.isDestroyed);
			foreach (Animator animator in live.ToArray())
			{
				if (animator.isActiveAndEnabled)
				{
					foreach (LayerState state in animator.layers.Values)
					{
						if (state.fullPathHash != 0)
						{
							state.time += Time.deltaTime * animator.speed;
						}
					}
				}
			}
		}

		private LayerState Layer(int layer)
		{
			LayerState state;
			if (!layers.TryGetValue(layer, out state))
			{
				state = new LayerState();
				layers[layer] = state;
			}
			return state;
		}

		/// <summary>
		/// Plays the state on the layer (-1: the first), from normalizedTime; with no time given a
		/// state that is already playing keeps its time and another starts from its beginning.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int fullPath;
			int shortName;
			if (stateName.Contains("."))
			{
				fullPath = StringToHash(stateName);
				shortName = StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1));
			}
			else
			{
				shortName = StringToHash(stateName);
				fullPath = layer <= 0 ? StringToHash("Base Layer." + stateName) : shortName;
			}
			Enter(layer < 0 ? 0 : layer, fullPath, shortName, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			string name;
			bool known;
			lock (namesByHash)
			{
				known = namesByHash.TryGetValue(stateNameHash, out name);
			}
			if (known)
			{
				Play(name, layer, normalizedTime);
				return;
			}
			Enter(layer < 0 ? 0 : layer, stateNameHash, stateNameHash, normalizedTime);
		}

		private void Enter(int layer, int fullPath, int shortName, float normalizedTime)
		{
			LayerState state = Layer(layer);
			bool same = state.fullPathHash == fullPath;
			state.fullPathHash = fullPath;
			state.shortNameHash = shortName;
			if (!float.IsNegativeInfinity(normalizedTime))
			{
				state.time = normalizedTime * StateLength;
			}
			else if (!same)
			{
				state.time = 0f;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState state;
			if (!layers.TryGetValue(layerIndex, out state) || state.fullPathHash == 0)
			{
				return new AnimatorStateInfo();
			}
			return new AnimatorStateInfo(state.fullPathHash, state.shortNameHash, StateLength, 1f, state.time / StateLength, false);
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			Layer(layerIndex).weight = weight;
		}

		public float GetLayerWeight(int layerIndex)
		{
			LayerState state;
			if (layers.TryGetValue(layerIndex, out state))
			{
				return state.weight;
			}
			return layerIndex == 0 ? 1f : 0f;
		}

		/// <summary>
		/// Back to the start: no state playing and every parameter at its default.
		/// </summary>
		public void Rebind()
		{
			floats.Clear();
			integers.Clear();
			bools.Clear();
			triggers.Clear();
			layers.Clear();
		}

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		/// <summary>
		/// The trigger stays set until ResetTrigger (no transitions consume it).
		/// </summary>
		public void SetTrigger(int id)
		{
			triggers.Add(id);
		}

		public void ResetTrigger(string name)
		{
			ResetTrigger(StringToHash(name));
		}

		public void ResetTrigger(int id)
		{
			triggers.Remove(id);
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
		}

		public void SetFloat(int id, float value)
		{
			floats[id] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			float value;
			return floats.TryGetValue(id, out value) ? value : 0f;
		}

		public void SetBool(string name, bool value)
		{
			SetBool(StringToHash(name), value);
		}

		public void SetBool(int id, bool value)
		{
			bools[id] = value;
		}

		public bool GetBool(string name)
		{
			return GetBool(StringToHash(name));
		}

		/// <summary>
		/// A bool parameter; a trigger reads as true while it is set.
		/// </summary>
		public bool GetBool(int id)
		{
			bool value;
			return (bools.TryGetValue(id, out value) && value) || triggers.Contains(id);
		}

		public void SetInteger(string name, int value)
		{
			SetInteger(StringToHash(name), value);
		}

		public void SetInteger(int id, int value)
		{
			integers[id] = value;
		}

		public int GetInteger(string name)
		{
			return GetInteger(StringToHash(name));
		}

		public int GetInteger(int id)
		{
			int value;
			return integers.TryGetValue(id, out value) ? value : 0;
		}
	}
}
