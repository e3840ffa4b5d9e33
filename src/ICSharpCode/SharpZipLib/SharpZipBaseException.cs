using System;

namespace ICSharpCode.SharpZipLib
{	
  /// <summary>
  /// ComVisible(true) exposes the type to COM clients. Catching this type also catches any
  /// exception derived from it.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
	public class SharpZipBaseException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the SharpZipBaseException class.
		/// </summary>
		public SharpZipBaseException() : base() {}
		
		/// <summary>
		/// Initializes a new instance of the SharpZipBaseException class
		/// with a specified error message.
		/// </summary>
		public SharpZipBaseException(string message) : base(message) {}

		/// <summary>
		/// Initializes a new instance of  the SharpZipBaseException class
		/// with a specified error messsage and a reference to the
		/// inner exception that is the cause of this exception.
		/// </summary>
		public SharpZipBaseException(string message, Exception innerException) : base (message, innerException) {}
	}
}
