/*
 * Exception carrying its own message, an integer code and a wrapped exception, each filled by one
 * of its constructors.
 */
using System;

namespace ClrProfilerManager.Kernel
{
	public class ProfilerException : Exception
	{
		private string _message;
		private int _code;
		private Exception _innerExc;

		/// <summary>
		/// The code defaults to the message's hash, so a null message throws NullReferenceException
		/// here.
		/// </summary>
		public ProfilerException(string message)
			:this (message, message.GetHashCode())
		{
		}

		public ProfilerException(string message, int code)
			:base(message)
		{
			_message = message;
			_code = code;
			_innerExc = null;
		}

		/// <summary>
		/// Only InnerExc is set: Message is null, Code is zero and the base InnerException stays
		/// unset.
		/// </summary>
		public ProfilerException (Exception exc)
		{
			_message = null;
			_code = 0;
			_innerExc = exc;
		}
		
		/// <summary>
		/// Hides Exception.Message, so a caller holding the object as Exception sees the base
		/// message instead.
		/// </summary>
		public string Message
		{
			get
			{
				return _message;
			}
		}

		public int Code
		{
			get
			{
				return _code;
			}
		}

		public Exception InnerExc
		{
			get
			{
				return _innerExc;
			}
		}
	}
}
