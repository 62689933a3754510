// Stand-in for UnityEngine.AndroidJavaClass and AndroidJavaObject (Unity engine): there is no Java side. A static field read
// gives a plain AndroidJavaObject; Call does nothing itself but hands every call to AndroidJavaObject.CallHandler, which
// the game's services stand-in sets (the billing call "MainBuy" is answered through it).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		// (method name, arguments) of every Call; set by the services stand-in
		public static Action<string, object[]> CallHandler;

		private string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		public string className
		{
			get { return m_className; }
		}

		public void Call(string methodName, params object[] args)
		{
			if (CallHandler != null)
			{
				CallHandler(methodName, args);
			}
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		// an object field ("currentActivity") gives an AndroidJavaObject standing for it; nothing else is known
		public T GetStatic<T>(string fieldName)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(className + "." + fieldName);
			}
			return default(T);
		}
	}
}
