using System;

namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// The driver's header (.h) cannot be read or lacks what a wrapper needs.
	/// </summary>
	public class VxipnpParseIncludeFileException : ApplicationException
	{
		private int m_lineNumber = -1;
		private string m_fileName;

		public VxipnpParseIncludeFileException(string message)
			: base(message)
		{
		}

		public VxipnpParseIncludeFileException(string message, int lineNumber, string fileName)
			: base(message)
		{
			m_lineNumber = lineNumber;
			m_fileName = fileName;
		}

		/// <summary>The line the error is on, or -1.</summary>
		public int LineNumber { get { return m_lineNumber; } }

		/// <summary>The header's file name, or null.</summary>
		public string FileName { get { return m_fileName; } }
	}

	/// <summary>
	/// The driver's function panel file (.fp) cannot be read or lacks what a wrapper needs.
	/// </summary>
	public class VxipnpParseFpFileException : ApplicationException
	{
		private string m_fileName;

		public VxipnpParseFpFileException(string message)
			: base(message)
		{
		}

		public VxipnpParseFpFileException(string message, string fileName)
			: base(message)
		{
			m_fileName = fileName;
		}

		/// <summary>The function panel file's name, or null.</summary>
		public string FileName { get { return m_fileName; } }
	}

	/// <summary>
	/// The driver's files cannot be translated to a .NET wrapper.
	/// </summary>
	public class VxipnpTranslateException : ApplicationException
	{
		public VxipnpTranslateException(string message)
			: base(message)
		{
		}
	}
}
