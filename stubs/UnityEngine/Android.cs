// Stand-in for the Unity engine's Android bridge (AndroidJNI, AndroidJavaObject, AndroidJavaClass): no Java here, every call returns the default value.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Every JNI and Java call here does nothing and returns zero, IntPtr.Zero or the type's
	/// default, unlike Unity on Android, where these calls reach Java through JNI.
	/// </summary>
	public sealed class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
		public static int DetachCurrentThread() { return 0; }
		public static int PushLocalFrame(int capacity) { return 0; }
		public static IntPtr PopLocalFrame(IntPtr ptr) { return IntPtr.Zero; }
		public static IntPtr FindClass(string name) { return IntPtr.Zero; }
		public static IntPtr ExceptionOccurred() { return IntPtr.Zero; }
		public static void ExceptionClear() { }
		public static void DeleteLocalRef(IntPtr obj) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected string m_ClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
		}

		protected AndroidJavaObject()
		{
		}

		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public void CallStatic(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
		public void Set<FieldType>(string fieldName, FieldType val) { }
		public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
		public void SetStatic<FieldType>(string fieldName, FieldType val) { }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public IntPtr GetRawClass() { return IntPtr.Zero; }

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			m_ClassName = className;
		}
	}
}
