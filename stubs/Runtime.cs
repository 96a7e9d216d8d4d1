// Stand-in for the Boo and UnityScript runtime helpers (Boo.Lang, Boo.Lang.Runtime, UnityScript.Lang) that
// Unity ships and that C# decompiled from UnityScript calls directly: late-bound member access by name,
// the UnityScript Array and the `length` extension.
using System;
using System.Collections;
using System.Reflection;

namespace Boo.Lang
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class DuckTypedAttribute : Attribute { }
}

namespace Boo.Lang.Runtime
{
	public class RuntimeServices
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Sets a field or property by name (public or not, declared anywhere up the class chain).
		public static object SetProperty(object target, string name, object value)
		{
			if (target == null) throw new NullReferenceException("SetProperty '" + name + "' on null");
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Members);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return value; }
				PropertyInfo p = t.GetProperty(name, Members);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); return value; }
			}
			throw new MissingMemberException(target.GetType().Name, name);
		}

		internal static object GetMember(object target, string name)
		{
			if (target == null) throw new NullReferenceException("GetProperty '" + name + "' on null");
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Members);
				if (f != null) return f.GetValue(target);
				PropertyInfo p = t.GetProperty(name, Members);
				if (p != null && p.CanRead) return p.GetValue(target);
			}
			throw new MissingMemberException(target.GetType().Name, name);
		}

		// Numbers become the member's numeric type; everything else is passed as it is.
		internal static object Convert(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (value is IConvertible && (toType.IsPrimitive || toType == typeof(decimal) || toType.IsEnum))
				return toType.IsEnum ? Enum.ToObject(toType, value) : System.Convert.ChangeType(value, toType);
			return value;
		}

		public static string op_Addition(string lhs, object rhs) { return lhs + rhs; }

		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (value is IConvertible) return System.Convert.ChangeType(value, toType);
			throw new InvalidCastException("Cannot coerce " + value.GetType().Name + " to " + toType.Name);
		}

		// Element-wise equality (null equals only null).
		public static bool op_Equality(System.Array lhs, System.Array rhs)
		{
			if (ReferenceEquals(lhs, rhs)) return true;
			if (lhs == null || rhs == null || lhs.Length != rhs.Length) return false;
			for (int i = 0; i < lhs.Length; i++)
				if (!Equals(lhs.GetValue(i), rhs.GetValue(i))) return false;
			return true;
		}

		public static float UnboxSingle(object value) { return System.Convert.ToSingle(value); }

		public static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool b) return b;
			if (value is IConvertible) return System.Convert.ToDouble(value) != 0;
			return true;
		}
	}
}

namespace UnityScript.Lang
{
	public class Array : CollectionBase
	{
		public Array() { }
		public Array(IEnumerable collection) { foreach (object o in collection) InnerList.Add(o); }

		// A new Array with this one's items followed by value's.
		public Array Concat(ICollection value)
		{
			Array result = new Array(this);
			foreach (object o in value) result.InnerList.Add(o);
			return result;
		}
	}

	public class Extensions
	{
		public static int get_length(System.Array a) { return a.Length; }
	}

	public class UnityRuntimeServices
	{
		// Calls a method by name (public or not) whose parameter count fits the arguments.
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			if (target == null) throw new NullReferenceException("Invoke '" + name + "' on null");
			if (args == null) args = new object[0];
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length != args.Length) continue;
					object[] converted = new object[args.Length];
					for (int i = 0; i < args.Length; i++)
						converted[i] = Boo.Lang.Runtime.RuntimeServices.Convert(args[i], ps[i].ParameterType);
					return m.Invoke(target, converted);
				}
			}
			throw new MissingMethodException(target.GetType().Name, name);
		}

		public static object GetProperty(object target, string name)
		{
			return Boo.Lang.Runtime.RuntimeServices.GetMember(target, name);
		}

		public static IEnumerator GetEnumerator(object obj)
		{
			if (obj == null) return new object[0].GetEnumerator();
			return ((IEnumerable)obj).GetEnumerator();
		}

		// UnityScript writes a loop variable back into the collection it enumerates; the kit only writes back
		// the value it read, so nothing needs to change.
		public static void Update(IEnumerator e, object newValue) { }
	}
}
