// Stand-in for the Unity engine: UnityException and MissingReferenceException.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's UnityException derives from SystemException; this one derives from Exception.
	/// </summary>
	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}

		public UnityException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException()
		{
		}

		public MissingReferenceException(string message) : base(message)
		{
		}
	}
}
