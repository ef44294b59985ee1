/*
 * Exception that carries an ActivationResult beside the usual message and inner exception, so a
 * handler can act on the result code.
 */
using System;

namespace RalnoNex
{
	[Serializable]
	public class ActivationException : Exception
	{
		public ActivationResult Result;

		public ActivationException()
		{ }

		public ActivationException(ActivationResult result)
		{
			Result = result;
		}

		public ActivationException(string message, ActivationResult result)
			: base(message)
		{
			Result = result;
		}

		/// <summary>
		/// The message comes from string.Format, so a placeholder with no matching argument throws
		/// FormatException while this exception is being built.
		/// </summary>
		public ActivationException(string format, ActivationResult result, params object[] args)
			: base(string.Format(format, args))
		{
			Result = result;
		}

		public ActivationException(string message, ActivationResult result, Exception innerException)
			: base(message, innerException)
		{
			Result = result;
		}

		public ActivationException(string format, ActivationResult result, Exception innerException, params object[] args)
			: base(string.Format(format, args), innerException)
		{
			Result = result;
		}
	}
}
