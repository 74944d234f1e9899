// Stand-in for the anti-cheat library's obscured types (CodeStage.AntiCheat.ObscuredTypes): each
// keeps its value as a plain value, converts to and from it, and is saved by JsonUtility and
// Newtonsoft.Json as that plain value.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Writes an obscured value as its plain value and reads it back from one.
	/// </summary>
	public sealed class ObscuredValueConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return true;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			serializer.Serialize(writer, value == null ? null : ((IObscuredValue)value).PlainValue);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			Type plain = (Type)objectType.GetField("PlainType").GetValue(null);
			if (reader.TokenType == JsonToken.Null)
			{
				return plain == typeof(string) ? null : Activator.CreateInstance(objectType);
			}
			object value = serializer.Deserialize(reader, plain);
			return objectType.GetMethod("FromPlain").Invoke(null, new[] { value });
		}
	}

	internal interface IObscuredValue
	{
		object PlainValue { get; }
	}

	[Serializable]
	[JsonConverter(typeof(ObscuredValueConverter))]
	public struct ObscuredInt : IObscuredValue, IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IFormattable
	{
		public static readonly Type PlainType = typeof(int);

		private int hiddenValue;

		private ObscuredInt(int value)
		{
			hiddenValue = value;
		}

		public static ObscuredInt FromPlain(int value)
		{
			return new ObscuredInt(value);
		}

		object IObscuredValue.PlainValue
		{
			get { return hiddenValue; }
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.hiddenValue;
		}

		public static bool operator ==(ObscuredInt a, ObscuredInt b)
		{
			return a.hiddenValue == b.hiddenValue;
		}

		public static bool operator !=(ObscuredInt a, ObscuredInt b)
		{
			return a.hiddenValue != b.hiddenValue;
		}

		public bool Equals(ObscuredInt other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredInt && Equals((ObscuredInt)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public int CompareTo(ObscuredInt other)
		{
			return hiddenValue.CompareTo(other.hiddenValue);
		}

		public override string ToString()
		{
			return hiddenValue.ToString();
		}

		public string ToString(string format)
		{
			return hiddenValue.ToString(format);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return hiddenValue.ToString(format, provider);
		}
	}

	[Serializable]
	[JsonConverter(typeof(ObscuredValueConverter))]
	public struct ObscuredLong : IObscuredValue, IEquatable<ObscuredLong>, IComparable<ObscuredLong>, IFormattable
	{
		public static readonly Type PlainType = typeof(long);

		private long hiddenValue;

		private ObscuredLong(long value)
		{
			hiddenValue = value;
		}

		public static ObscuredLong FromPlain(long value)
		{
			return new ObscuredLong(value);
		}

		object IObscuredValue.PlainValue
		{
			get { return hiddenValue; }
		}

		public static implicit operator ObscuredLong(long value)
		{
			return new ObscuredLong(value);
		}

		public static implicit operator long(ObscuredLong value)
		{
			return value.hiddenValue;
		}

		public bool Equals(ObscuredLong other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredLong && Equals((ObscuredLong)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public int CompareTo(ObscuredLong other)
		{
			return hiddenValue.CompareTo(other.hiddenValue);
		}

		public override string ToString()
		{
			return hiddenValue.ToString();
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return hiddenValue.ToString(format, provider);
		}
	}

	[Serializable]
	[JsonConverter(typeof(ObscuredValueConverter))]
	public struct ObscuredFloat : IObscuredValue, IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IFormattable
	{
		public static readonly Type PlainType = typeof(float);

		private float hiddenValue;

		private ObscuredFloat(float value)
		{
			hiddenValue = value;
		}

		public static ObscuredFloat FromPlain(float value)
		{
			return new ObscuredFloat(value);
		}

		object IObscuredValue.PlainValue
		{
			get { return hiddenValue; }
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat value)
		{
			return value.hiddenValue;
		}

		public static bool operator ==(ObscuredFloat a, ObscuredFloat b)
		{
			return a.hiddenValue == b.hiddenValue;
		}

		public static bool operator !=(ObscuredFloat a, ObscuredFloat b)
		{
			return a.hiddenValue != b.hiddenValue;
		}

		public bool Equals(ObscuredFloat other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredFloat && Equals((ObscuredFloat)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public int CompareTo(ObscuredFloat other)
		{
			return hiddenValue.CompareTo(other.hiddenValue);
		}

		public override string ToString()
		{
			return hiddenValue.ToString();
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return hiddenValue.ToString(format, provider);
		}
	}

	[Serializable]
	[JsonConverter(typeof(ObscuredValueConverter))]
	public struct ObscuredDouble : IObscuredValue, IEquatable<ObscuredDouble>, IComparable<ObscuredDouble>, IFormattable
	{
		public static readonly Type PlainType = typeof(double);

		private double hiddenValue;

		private ObscuredDouble(double value)
		{
			hiddenValue = value;
		}

		public static ObscuredDouble FromPlain(double value)
		{
			return new ObscuredDouble(value);
		}

		object IObscuredValue.PlainValue
		{
			get { return hiddenValue; }
		}

		public static implicit operator ObscuredDouble(double value)
		{
			return new ObscuredDouble(value);
		}

		public static implicit operator double(ObscuredDouble value)
		{
			return value.hiddenValue;
		}

		public bool Equals(ObscuredDouble other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredDouble && Equals((ObscuredDouble)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public int CompareTo(ObscuredDouble other)
		{
			return hiddenValue.CompareTo(other.hiddenValue);
		}

		public override string ToString()
		{
			return hiddenValue.ToString();
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return hiddenValue.ToString(format, provider);
		}
	}

	[Serializable]
	[JsonConverter(typeof(ObscuredValueConverter))]
	public struct ObscuredBool : IObscuredValue, IEquatable<ObscuredBool>, IComparable<ObscuredBool>, IFormattable
	{
		public static readonly Type PlainType = typeof(bool);

		private bool hiddenValue;

		private ObscuredBool(bool value)
		{
			hiddenValue = value;
		}

		public static ObscuredBool FromPlain(bool value)
		{
			return new ObscuredBool(value);
		}

		object IObscuredValue.PlainValue
		{
			get { return hiddenValue; }
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.hiddenValue;
		}

		public bool Equals(ObscuredBool other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredBool && Equals((ObscuredBool)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public int CompareTo(ObscuredBool other)
		{
			return hiddenValue.CompareTo(other.hiddenValue);
		}

		public override string ToString()
		{
			return hiddenValue.ToString();
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return hiddenValue.ToString(provider);
		}
	}

	[Serializable]
	[JsonConverter(typeof(ObscuredValueConverter))]
	public sealed class ObscuredString : IObscuredValue, IEquatable<ObscuredString>, IComparable<ObscuredString>
	{
		public static readonly Type PlainType = typeof(string);

		private readonly string hiddenValue;

		private ObscuredString(string value)
		{
			hiddenValue = value;
		}

		public static ObscuredString FromPlain(string value)
		{
			return value == null ? null : new ObscuredString(value);
		}

		object IObscuredValue.PlainValue
		{
			get { return hiddenValue; }
		}

		public static implicit operator ObscuredString(string value)
		{
			return FromPlain(value);
		}

		public static implicit operator string(ObscuredString value)
		{
			return ReferenceEquals(value, null) ? null : value.hiddenValue;
		}

		public static bool operator ==(ObscuredString a, ObscuredString b)
		{
			return (string)a == (string)b;
		}

		public static bool operator !=(ObscuredString a, ObscuredString b)
		{
			return (string)a != (string)b;
		}

		public bool Equals(ObscuredString other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ObscuredString) || (obj is string && hiddenValue == (string)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public int CompareTo(ObscuredString other)
		{
			return string.CompareOrdinal(hiddenValue, other);
		}

		public override string ToString()
		{
			return hiddenValue;
		}
	}
}
