// Engine stand-in: Animator. There are no controllers or clips, so parameters change nothing: it
// keeps the state each layer plays (by name hash) and that state's time, which runs with the
// frames at its speed.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private int m_FullPath;

		private float m_Length;

		internal AnimatorStateInfo(int fullPath, float length)
		{
			m_FullPath = fullPath;
			m_Length = length;
		}

		public int fullPathHash
		{
			get { return m_FullPath; }
		}

		public float length
		{
			get { return m_Length; }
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

		private sealed class LayerState
		{
			internal int fullPathHash;

			internal float time;
		}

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
			byte[] bytes = Encoding.UTF8.GetBytes(name ?? string.Empty);
			int hash = (int)(PngEncoder.Crc32(bytes, 0, bytes.Length) ^ 0xFFFFFFFF);
			if (name != null)
			{
				lock (namesByHash)
				{
					namesByHash[hash] = name;
				}
			}
			return hash;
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
			if (stateName.Contains("."))
			{
				fullPath = StringToHash(stateName);
				// The state is known by its short name's hash too.
				StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1));
			}
			else
			{
				int shortName = StringToHash(stateName);
				fullPath = layer <= 0 ? StringToHash("Base Layer." + stateName) : shortName;
			}
			Enter(layer < 0 ? 0 : layer, fullPath, normalizedTime);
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
			Enter(layer < 0 ? 0 : layer, stateNameHash, normalizedTime);
		}

		private void Enter(int layer, int fullPath, float normalizedTime)
		{
			LayerState state = Layer(layer);
			bool same = state.fullPathHash == fullPath;
			state.fullPathHash = fullPath;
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
			return new AnimatorStateInfo(state.fullPathHash, StateLength);
		}

		/// <summary>
		/// Nothing blends layers here, so the weight is not kept.
		/// </summary>
		public void SetLayerWeight(int layerIndex, float weight)
		{
			Layer(layerIndex);
		}

		/// <summary>
		/// Back to the start: no state playing.
		/// </summary>
		public void Rebind()
		{
			layers.Clear();
		}

		/// <summary>
		/// No transitions consume triggers, so it is not kept.
		/// </summary>
		public void SetTrigger(int id)
		{
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
		}

		/// <summary>
		/// No controller reads parameters, so the value is not kept.
		/// </summary>
		public void SetFloat(int id, float value)
		{
		}

		public void SetInteger(int id, int value)
		{
		}
	}
}
