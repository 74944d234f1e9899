// Stand-in for the debug console's command system (Opencoding.CommandHandlerSystem): methods, properties and fields marked [CommandHandler] are registered as console commands and run from a typed line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Opencoding.CommandHandlerSystem
{
	/// <summary>
	/// Marks a method (a command), or a property or field (typed alone: shows the value; with a
	/// value: sets it). The command's name is the member's name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class CommandHandlerAttribute : Attribute
	{
		public string Description { get; set; }
	}

	/// <summary>
	/// The registered commands. Instance members are registered with their object, static ones
	/// with their type. A typed line "name arg1 arg2" (quotes keep spaces in an argument) runs
	/// the command of that name (any case) whose parameters fit the arguments; each argument is
	/// converted to its parameter's type (int, long, float, double, bool, string, enum by name or
	/// number). Unknown commands and bad arguments are reported as errors.
	/// </summary>
	public static class CommandHandlers
	{
		private sealed class Command
		{
			internal string name;

			internal object owner;

			internal MemberInfo member;

			internal bool IsLive
			{
				get
				{
					UnityEngine.Object unityOwner = owner as UnityEngine.Object;
					return ReferenceEquals(unityOwner, null) || unityOwner != null;
				}
			}
		}

		private static readonly List<Command> commands = new List<Command>();

		private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private const BindingFlags StaticMembers = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Registers the marked instance members of the object, or the marked static members when
		/// the object is a Type.
		/// </summary>
		public static void RegisterCommandHandlers(object obj)
		{
			if (obj == null)
			{
				return;
			}
			Type type = obj as Type;
			if (type != null)
			{
				Register(type, type, StaticMembers);
				return;
			}
			Register(obj.GetType(), obj, InstanceMembers);
		}

		public static void UnregisterCommandHandlers(object obj)
		{
			commands.RemoveAll(c => ReferenceEquals(c.owner, obj));
		}

		private static void Register(Type type, object owner, BindingFlags flags)
		{
			commands.RemoveAll(c => ReferenceEquals(c.owner, owner));
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MemberInfo member in t.GetMembers(flags | BindingFlags.DeclaredOnly))
				{
					if (!(member is MethodInfo || member is PropertyInfo || member is FieldInfo))
					{
						continue;
					}
					CommandHandlerAttribute attribute = (CommandHandlerAttribute)Attribute.GetCustomAttribute(member, typeof(CommandHandlerAttribute), true);
					if (attribute == null)
					{
						continue;
					}
					commands.Add(new Command { name = member.Name, owner = owner, member = member });
				}
			}
		}

		private static List<Command> Live()
		{
			commands.RemoveAll(c => !c.IsLive);
			return commands.ToList();
		}

		/// <summary>
		/// Runs the typed line. Returns whether a command ran (without throwing).
		/// </summary>
		public static bool ExecuteCommand(string commandLine)
		{
			List<string> parts = Split(commandLine ?? string.Empty);
			if (parts.Count == 0)
			{
				return false;
			}
			string name = parts[0];
			string[] args = parts.Skip(1).ToArray();
			List<Command> named = Live().Where(c => string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase)).ToList();
			if (named.Count == 0)
			{
				Debug.LogError("Unknown command: " + name);
				return false;
			}
			Command command = named.FirstOrDefault(c => Accepts(c, args.Length)) ?? named[0];
			if (!Accepts(command, args.Length))
			{
				Debug.LogError("Wrong number of arguments for " + command.name + ". Usage: " + Usage(command));
				return false;
			}
			try
			{
				return Run(command, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return false;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}

		private static bool Accepts(Command command, int argumentCount)
		{
			MethodInfo method = command.member as MethodInfo;
			if (method != null)
			{
				ParameterInfo[] parameters = method.GetParameters();
				int required = parameters.Count(p => !p.IsOptional);
				return argumentCount >= required && argumentCount <= parameters.Length;
			}
			return argumentCount <= 1;
		}

		private static string Usage(Command command)
		{
			StringBuilder usage = new StringBuilder(command.name);
			MethodInfo method = command.member as MethodInfo;
			if (method != null)
			{
				foreach (ParameterInfo p in method.GetParameters())
				{
					usage.Append(p.IsOptional ? " [" : " <").Append(p.ParameterType.Name).Append(' ').Append(p.Name).Append(p.IsOptional ? "]" : ">");
				}
			}
			else
			{
				usage.Append(" [").Append(MemberType(command.member).Name).Append(" value]");
			}
			return usage.ToString();
		}

		private static Type MemberType(MemberInfo member)
		{
			PropertyInfo property = member as PropertyInfo;
			return property != null ? property.PropertyType : ((FieldInfo)member).FieldType;
		}

		private static bool Run(Command command, string[] args)
		{
			object target = command.owner is Type ? null : command.owner;
			MethodInfo method = command.member as MethodInfo;
			if (method != null)
			{
				ParameterInfo[] parameters = method.GetParameters();
				object[] values = new object[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
				{
					if (i >= args.Length)
					{
						values[i] = parameters[i].DefaultValue;
						continue;
					}
					if (!TryConvert(args[i], parameters[i].ParameterType, out values[i]))
					{
						Debug.LogError("Could not convert '" + args[i] + "' to " + parameters[i].ParameterType.Name + " for parameter '" + parameters[i].Name + "' of " + command.name + ". Usage: " + Usage(command));
						return false;
					}
				}
				object result = method.Invoke(target, values);
				if (method.ReturnType != typeof(void) && result != null)
				{
					Debug.Log(command.name + ": " + result);
				}
				return true;
			}
			Type valueType = MemberType(command.member);
			PropertyInfo property = command.member as PropertyInfo;
			FieldInfo field = command.member as FieldInfo;
			if (args.Length == 0)
			{
				object current = property != null ? property.GetValue(target, null) : field.GetValue(target);
				Debug.Log(command.name + " = " + (current == null ? "null" : current.ToString()));
				return true;
			}
			object value;
			if (!TryConvert(args[0], valueType, out value))
			{
				Debug.LogError("Could not convert '" + args[0] + "' to " + valueType.Name + " for " + command.name + ". Usage: " + Usage(command));
				return false;
			}
			if (property != null)
			{
				if (!property.CanWrite)
				{
					Debug.LogError(command.name + " cannot be set.");
					return false;
				}
				property.SetValue(target, value, null);
			}
			else
			{
				if (field.IsInitOnly || field.IsLiteral)
				{
					Debug.LogError(command.name + " cannot be set.");
					return false;
				}
				field.SetValue(target, value);
			}
			Debug.Log(command.name + " = " + (value == null ? "null" : value.ToString()));
			return true;
		}

		private static bool TryConvert(string text, Type type, out object value)
		{
			value = null;
			CultureInfo culture = CultureInfo.InvariantCulture;
			if (type == typeof(string))
			{
				value = text;
				return true;
			}
			if (type == typeof(int))
			{
				int i;
				bool ok = int.TryParse(text, NumberStyles.Integer, culture, out i);
				value = i;
				return ok;
			}
			if (type == typeof(long))
			{
				long l;
				bool ok = long.TryParse(text, NumberStyles.Integer, culture, out l);
				value = l;
				return ok;
			}
			if (type == typeof(float))
			{
				float f;
				bool ok = float.TryParse(text, NumberStyles.Float, culture, out f);
				value = f;
				return ok;
			}
			if (type == typeof(double))
			{
				double d;
				bool ok = double.TryParse(text, NumberStyles.Float, culture, out d);
				value = d;
				return ok;
			}
			if (type == typeof(bool))
			{
				string lower = text.ToLowerInvariant();
				if (lower == "true" || lower == "1" || lower == "yes" || lower == "on")
				{
					value = true;
					return true;
				}
				if (lower == "false" || lower == "0" || lower == "no" || lower == "off")
				{
					value = false;
					return true;
				}
				return false;
			}
			if (type.IsEnum)
			{
				foreach (string enumName in Enum.GetNames(type))
				{
					if (string.Equals(enumName, text, StringComparison.OrdinalIgnoreCase))
					{
						value = Enum.Parse(type, enumName);
						return true;
					}
				}
				long number;
				if (long.TryParse(text, NumberStyles.Integer, culture, out number))
				{
					object candidate = Enum.ToObject(type, number);
					if (Enum.IsDefined(type, candidate))
					{
						value = candidate;
						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Splits at spaces; double quotes keep spaces inside an argument.
		/// </summary>
		private static List<string> Split(string line)
		{
			List<string> parts = new List<string>();
			StringBuilder current = new StringBuilder();
			bool quoted = false;
			bool hasPart = false;
			foreach (char c in line)
			{
				if (c == '"')
				{
					quoted = !quoted;
					hasPart = true;
					continue;
				}
				if (char.IsWhiteSpace(c) && !quoted)
				{
					if (hasPart)
					{
						parts.Add(current.ToString());
						current.Clear();
						hasPart = false;
					}
					continue;
				}
				current.Append(c);
				hasPart = true;
			}
			if (hasPart)
			{
				parts.Add(current.ToString());
			}
			return parts;
		}
	}
}
