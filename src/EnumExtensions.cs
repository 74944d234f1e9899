using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Maps enum values to and from the texts of their [Identifier] attributes, as the data sheet
/// writes them. A value without the attribute is known by its own name.
/// </summary>
public static class EnumExtensions
{
	private static readonly Dictionary<Type, Dictionary<string, object>> byText = new Dictionary<Type, Dictionary<string, object>>();

	public static string GetIdentifier(this Enum value)
	{
		FieldInfo field = value.GetType().GetField(value.ToString());
		if (field == null)
		{
			return value.ToString();
		}
		Identifier attribute = (Identifier)Attribute.GetCustomAttribute(field, typeof(Identifier));
		return attribute != null ? attribute.identifier : value.ToString();
	}

	private static Dictionary<string, object> Texts(Type type)
	{
		Dictionary<string, object> texts;
		lock (byText)
		{
			if (!byText.TryGetValue(type, out texts))
			{
				texts = new Dictionary<string, object>();
				foreach (object value in Enum.GetValues(type))
				{
					string text = GetIdentifier((Enum)value);
					if (!texts.ContainsKey(text))
					{
						texts.Add(text, value);
					}
				}
				byText.Add(type, texts);
			}
		}
		return texts;
	}

	public static bool TryParseIdentifierEnum<T>(this string text, out T value) where T : struct, IConvertible
	{
		object found;
		if (text != null && Texts(typeof(T)).TryGetValue(text, out found))
		{
			value = (T)found;
			return true;
		}
		value = default(T);
		return false;
	}

	/// <summary>
	/// A text that names no value gives the default value, which the enums use for none.
	/// </summary>
	public static T ParseIdentifierEnum<T>(this string text) where T : struct, IConvertible
	{
		T value;
		TryParseIdentifierEnum(text, out value);
		return value;
	}

	public static bool ValidateIdentifierEnum<T>(this string text) where T : struct, IConvertible
	{
		T value;
		return TryParseIdentifierEnum(text, out value);
	}
}
