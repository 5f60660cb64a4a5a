// Stand-in for the Unity engine: UnityEngine.Assertions (a failed assertion is logged as an error, as in Unity).
namespace UnityEngine.Assertions
{
	/// <summary>
	/// These methods always run here; Unity marks them conditional on UNITY_ASSERTIONS, so builds
	/// without that symbol drop the calls.
	/// </summary>
	public static class Assert
	{
		public static bool raiseExceptions = false;

		static void Fail(string what, string message)
		{
			string text = "Assertion failed. " + what + (string.IsNullOrEmpty(message) ? "" : "\n" + message);
			if (raiseExceptions)
			{
				throw new AssertionException(text, message);
			}
			Debug.LogError(text);
		}

		public static void IsTrue(bool condition)
		{
			IsTrue(condition, null);
		}

		public static void IsTrue(bool condition, string message)
		{
			if (!condition)
			{
				Fail("Value was False", message);
			}
		}

		public static void IsFalse(bool condition)
		{
			IsFalse(condition, null);
		}

		public static void IsFalse(bool condition, string message)
		{
			if (condition)
			{
				Fail("Value was True", message);
			}
		}

		public static void IsNull(Object value)
		{
			IsNull(value, null);
		}

		public static void IsNull(Object value, string message)
		{
			if (value != null)
			{
				Fail("Value was not Null", message);
			}
		}

		public static void IsNotNull(Object value)
		{
			IsNotNull(value, null);
		}

		public static void IsNotNull(Object value, string message)
		{
			if (value == null)
			{
				Fail("Value was Null", message);
			}
		}

		public static void AreEqual<T>(T expected, T actual)
		{
			AreEqual(expected, actual, null);
		}

		public static void AreEqual<T>(T expected, T actual, string message)
		{
			if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(expected, actual))
			{
				Fail("Values are not equal. Expected: " + expected + " == " + actual, message);
			}
		}

		public static void AreNotEqual<T>(T expected, T actual)
		{
			AreNotEqual(expected, actual, null);
		}

		public static void AreNotEqual<T>(T expected, T actual, string message)
		{
			if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(expected, actual))
			{
				Fail("Values are equal. Expected: " + expected + " != " + actual, message);
			}
		}
	}

	public class AssertionException : UnityException
	{
		/// <summary>
		/// The userMessage argument is dropped here; Unity keeps it and adds it to Message.
		/// </summary>
		public AssertionException(string message, string userMessage) : base(message)
		{
		}
	}
}
