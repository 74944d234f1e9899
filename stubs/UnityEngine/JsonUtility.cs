// Engine stand-in: JsonUtility, on Newtonsoft.Json with the engine's rules: the public fields and
// [SerializeField] fields of [Serializable] types, lists and arrays of them; no properties, no
// dictionaries, no readonly or [NonSerialized] fields. A null string is written as "", a null
// list or array as [].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new EngineContractResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MaxDepth = 64,
			FloatFormatHandling = FloatFormatHandling.DefaultValue,
			Error = SkipMismatchedValue
		};

		/// <summary>
		/// As in the engine, a field whose JSON value is of another kind (a number where an object
		/// is expected, an object where a number is) keeps its value; malformed JSON still fails.
		/// </summary>
		private static void SkipMismatchedValue(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args)
		{
			if (args.ErrorContext.Error is JsonSerializationException && args.ErrorContext.Member != null && ReferenceEquals(args.CurrentObject, args.ErrorContext.OriginalObject))
			{
				args.ErrorContext.Handled = true;
			}
		}

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return string.Empty;
			}
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
		}

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrWhiteSpace(json))
			{
				return null;
			}
			if (type.IsPrimitive || type == typeof(string) || type.IsArray)
			{
				throw new ArgumentException("JSON must represent an object type.");
			}
			try
			{
				return JsonConvert.DeserializeObject(json, type, settings);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrWhiteSpace(json))
			{
				return;
			}
			try
			{
				JsonConvert.PopulateObject(json, objectToOverwrite, settings);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		/// <summary>
		/// Picks the fields the engine serializes.
		/// </summary>
		private sealed class EngineContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				List<Type> chain = new List<Type>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					chain.Insert(0, t);
				}
				foreach (Type t in chain)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (IsSerializedField(field))
						{
							members.Add(field);
						}
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				property.Ignored = false;
				property.PropertyName = member.Name;
				Type type = property.PropertyType;
				if (type == typeof(string))
				{
					property.ValueProvider = new DefaultingValueProvider(property.ValueProvider, () => string.Empty);
				}
				else if (type.IsArray)
				{
					property.ValueProvider = new DefaultingValueProvider(property.ValueProvider, () => Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					property.ValueProvider = new DefaultingValueProvider(property.ValueProvider, () => Activator.CreateInstance(type));
				}
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				if (objectType.IsAbstract || objectType.IsInterface)
				{
					return contract;
				}
				// Like the engine: the parameterless constructor when there is one, else an object
				// whose constructor does not run.
				if (objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				{
					contract.DefaultCreator = () => Activator.CreateInstance(objectType, true);
				}
				else
				{
					contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
				}
				contract.DefaultCreatorNonPublic = false;
				contract.OverrideCreator = null;
				contract.CreatorParameters.Clear();
				return contract;
			}

			private static bool IsSerializedField(FieldInfo field)
			{
				if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
				{
					return false;
				}
				if (field.Name.Contains("<"))
				{
					return false;
				}
				if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
				{
					return false;
				}
				return IsSerializableType(field.FieldType, 0);
			}

			private static bool IsSerializableType(Type type, int depth)
			{
				if (type.IsPrimitive || type.IsEnum || type == typeof(string))
				{
					return true;
				}
				if (typeof(Object).IsAssignableFrom(type))
				{
					return false;
				}
				if (type.IsArray)
				{
					return depth == 0 && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), depth + 1);
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					return depth == 0 && IsSerializableType(type.GetGenericArguments()[0], depth + 1);
				}
				if (type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type))
				{
					return false;
				}
				if (type.Namespace != null && type.Namespace.StartsWith("System"))
				{
					return false;
				}
				return type.IsDefined(typeof(SerializableAttribute), false) || type.GetCustomAttributes(typeof(JsonConverterAttribute), true).Length > 0;
			}
		}

		private sealed class DefaultingValueProvider : IValueProvider
		{
			private readonly IValueProvider inner;

			private readonly Func<object> makeDefault;

			public DefaultingValueProvider(IValueProvider inner, Func<object> makeDefault)
			{
				this.inner = inner;
				this.makeDefault = makeDefault;
			}

			public object GetValue(object target)
			{
				return inner.GetValue(target) ?? makeDefault();
			}

			public void SetValue(object target, object value)
			{
				inner.SetValue(target, value);
			}
		}
	}
}
