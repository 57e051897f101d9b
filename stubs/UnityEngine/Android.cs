// Stands in for UnityEngine's AndroidJavaObject and AndroidJavaClass: no Java runs; every call is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		// Every call, static-field read included, in order.
		public static readonly List<(string member, object[] args)> Calls = new List<(string, object[])>();

		// For an object a call or static field returned: "<owner class>.<member>" and that call's arguments,
		// so Uri.parse(path) gives className "android.net.Uri.parse" and args { path }.
		public readonly string className;
		public readonly object[] args;
		public readonly List<(string member, object[] args)> calls = new List<(string, object[])>();

		public AndroidJavaObject(string className, params object[] args) { this.className = className; this.args = args ?? new object[0]; }

		public void Call(string methodName, params object[] args) { Record(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Record<T>(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Record<T>(methodName, args); }
		public T GetStatic<T>(string fieldName) { return Record<T>(fieldName, new object[0]); }

		void Record(string member, object[] a) { calls.Add((member, a)); Calls.Add((member, a)); }

		// Objects come back as new recorded objects, string constants as their field name, the rest as default.
		T Record<T>(string member, object[] a)
		{
			Record(member, a);
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + member, a);
			if (typeof(T) == typeof(string)) return (T)(object)member;
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
