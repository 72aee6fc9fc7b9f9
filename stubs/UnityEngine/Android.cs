// Stands in for the Unity engine: the Android Java bridge. There is no Java here: calls do nothing
// and return default values, except that an asked-for Java object is a blank one (so the activity
// can be reached) and a runnable given to runOnUiThread is run, as the activity would.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		protected AndroidJavaObject() { }
		static T Answer<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T); }
		public void Call(string methodName, params object[] args)
		{
			if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable run) run();
		}
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }
		public T Get<T>(string fieldName) { return Answer<T>(); }
		public void Set<T>(string fieldName, T val) { }
		public T GetStatic<T>(string fieldName) { return Answer<T>(); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}

	public class AndroidJNI
	{
		public static void FatalError(string message) { Debug.LogError("AndroidJNI.FatalError: " + message); }
	}
}
