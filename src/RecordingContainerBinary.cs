/*
 * Converts a whole recording, with its checkpoints and character and ride ids, to bytes with
 * BinaryFormatter and back. ToObject limits which types may be read by using a nested binder. It
 * then fills in a missing checkpoint array and copies the list into recordingArray.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

[System.Serializable]
[UnityEngine.SerializeField]
public class RecordingContainerBinary
{
	public RecordObjectBinary[] recordingArray;

	public List<RecordObjectBinary> recording = new List<RecordObjectBinary>();

	public CheckpointObject[] checkpointArray;

	public string characterId;

	public string rideId;

	/// <summary>
	/// A null container yields null rather than an empty byte array.
	/// </summary>
	public static byte[] ToByteArray(RecordingContainerBinary obj)
	{
		if (obj == null)
			return null;
		BinaryFormatter bf = new BinaryFormatter();
		MemoryStream ms = new MemoryStream();
		bf.Serialize(ms, obj);
		return ms.ToArray();
	}

	public static RecordingContainerBinary ToObject(byte[] arrBytes)
	{
		MemoryStream memStream = new MemoryStream();
		BinaryFormatter binForm = new BinaryFormatter();
		binForm.Binder = new RecordingBinder();
		memStream.Write(arrBytes, 0, arrBytes.Length);
		memStream.Seek(0, SeekOrigin.Begin);
		System.Object obj = binForm.Deserialize(memStream);
		RecordingContainerBinary data = obj as RecordingContainerBinary;

		// A null checkpointArray is replaced with an empty one, so callers can loop over it
		// without a null check.
		if (data.checkpointArray == null)
		{
			data.checkpointArray = new CheckpointObject[] { };
		}

		// recordingArray is overwritten from the list only when the list has entries; with an
		// empty list, the deserialized array is kept as it was.
		if (data.recording.Count > 0)
		{
			data.recordingArray = new RecordObjectBinary[data.recording.Count];
			for (int i = 0; i < data.recording.Count; i++)
			{
				data.recordingArray[i] = data.recording[i];
			}
		}

		return data;
	}

	private sealed class RecordingBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
			if (type == null || !IsAllowed(type))
				throw new SerializationException("Type not allowed in recording: " + typeName);
			return type;
		}

		/// <summary>
		/// Arrays are judged by their element type, and generics pass only as List&lt;T&gt; of an
		/// allowed T, so List&lt;RecordObjectBinary&gt; passes and a Dictionary does not. Any other
		/// type must be primitive, an enum, string, or come from this assembly or Unity's Vector3
		/// assembly; an unresolvable name throws in BindToType.
		/// </summary>
		private static bool IsAllowed(Type type)
		{
			if (type.IsArray)
				return IsAllowed(type.GetElementType());
			if (type.IsGenericType)
				return type.GetGenericTypeDefinition() == typeof(List<>) && IsAllowed(type.GetGenericArguments()[0]);
			return type.IsPrimitive || type.IsEnum || type == typeof(string)
				|| type.Assembly == typeof(RecordingContainerBinary).Assembly
				|| type.Assembly == typeof(UnityEngine.Vector3).Assembly;
		}
	}
}
