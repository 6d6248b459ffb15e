// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass: there is no Android here. Calls do
// nothing; asking for a Java object gives an inert one (so call chains run through), anything else
// gives default(T). The names of the void methods called are kept (stand-in: Calls) until a restart.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		/// <summary>Stand-in: the void Java methods called since the last restart, in order.</summary>
		public static readonly List<string> Calls = new List<string>();

		static AndroidJavaObject() { EngineLoop.Resetting += Calls.Clear; }

		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { Calls.Add(methodName); }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }
		public T Get<T>(string fieldName) { return Answer<T>(); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(); }
		public void Set<T>(string fieldName, T value) { }

		static T Answer<T>()
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
