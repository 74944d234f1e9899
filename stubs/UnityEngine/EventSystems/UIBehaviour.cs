// Stand-in for the engine's UI base behaviour (UnityEngine.EventSystems.UIBehaviour): a
// MonoBehaviour whose messages are protected virtual methods that UI components override.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		/// <summary>
		/// Whether the component is enabled and its game object active in the hierarchy.
		/// </summary>
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}
