// Engine stand-in: ScriptableObject, a data asset. Assets are not written here, so instances come
// from CreateInstance (Awake and OnEnable run, as in the engine).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.name = string.Empty;
			Messages.Send(instance, "Awake", new object[0]);
			Messages.Send(instance, "OnEnable", new object[0]);
			return instance;
		}
	}
}
