using System;

namespace Agilent.TMFramework.InstrumentDriverInterop
{
	/// <summary>
	/// A VXIplug&amp;play driver function returned an error status.
	/// </summary>
	public class VxipnpException : ApplicationException
	{
		private int m_statusCode;

		public VxipnpException(string message, int statusCode)
			: base(message)
		{
			m_statusCode = statusCode;
		}

		/// <summary>The ViStatus the driver returned.</summary>
		public int StatusCode
		{
			get { return m_statusCode; }
		}
	}

	/// <summary>
	/// An IVI-C driver function returned an error status.
	/// </summary>
	public class IviCException : VxipnpException
	{
		public IviCException(string message, int statusCode)
			: base(message, statusCode)
		{
		}
	}
}
