/*
 * Defines an exception that carries a numeric error code and a trace severity, and puts the code
 * into both the message text and HResult.
 */
using System;
using System.Diagnostics;

namespace BriveDor
{
	public class EquipmentException : Exception
	{
		public int ErrorCode
		{
			get;
			set;
		}

		public TraceEventType ExceptionPriorityLevel
		{
			get;
			set;
		}

		public EquipmentException()
		{
		}

		public EquipmentException(string message) : base(message)
		{
		}

		public EquipmentException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// The message reads "Error code: N", a blank line, "Details:", then the given message, and
		/// HResult mirrors ErrorCode.
		/// </summary>
		public EquipmentException(int errorCode, string message, TraceEventType exceptionPriorityLevel) : base($"Error code: {errorCode}\r\n\r\nDetails:\r\n{message}")
		{
			HResult = errorCode;
			ErrorCode = errorCode;
			ExceptionPriorityLevel = exceptionPriorityLevel;
		}

		/// <summary>
		/// The inner exception's Message is read and appended after another blank line, so inner
		/// must not be null.
		/// </summary>
		public EquipmentException(int errorCode, string message, TraceEventType exceptionPriorityLevel, Exception inner) : base($"Error code: {errorCode}\r\n\r\nDetails:\r\n{message}\r\n\r\n{inner.Message}", inner)
		{
			HResult = errorCode;
			ErrorCode = errorCode;
			ExceptionPriorityLevel = exceptionPriorityLevel;
		}
	}
}
