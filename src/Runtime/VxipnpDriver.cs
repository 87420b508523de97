using System;
using System.Resources;
using Agilent.TMFramework.InstrumentIO;

namespace Agilent.TMFramework.InstrumentDriverInterop
{
	/// <summary>
	/// Base class of the generated VXIplug&amp;play driver wrappers. It keeps the instrument
	/// session and the last status code, and closes the session on Dispose. The required driver
	/// functions are virtual: a wrapper overrides those its driver has.
	/// </summary>
	public abstract class VxipnpDriver : IDisposable
	{
		private static readonly ResourceManager s_rm = new ResourceManager(typeof(VxipnpDriver));

		private string m_resourceName;
		private bool m_idQueryOnInit;
		private bool m_resetOnInit;
		private int m_viSessionHandle = VisaConstants.Null;
		private int m_lastStatusCode;
		private bool m_closed;

		/// <summary>
		/// Keeps what the derived class's constructor passes to the driver's init function.
		/// </summary>
		protected VxipnpDriver(string resourceName, bool idQuery, bool reset)
		{
			m_resourceName = resourceName;
			m_idQueryOnInit = idQuery;
			m_resetOnInit = reset;
		}

		/// <summary>
		/// Finalizer: closes a session the user did not dispose.
		/// </summary>
		~VxipnpDriver()
		{
			Dispose(false);
		}

		/// <summary>
		/// The messages of the wrappers (VxipnpDriver.resx), e.g. Driver_ErrorReturned.
		/// </summary>
		public static ResourceManager Rm
		{
			get { return s_rm; }
		}

		/// <summary>The VISA-style address of the instrument.</summary>
		public string ResourceName
		{
			get { return m_resourceName; }
		}

		/// <summary>Whether init verifies the instrument's identity.</summary>
		public bool IdQueryOnInit
		{
			get { return m_idQueryOnInit; }
		}

		/// <summary>Whether init resets the instrument.</summary>
		public bool ResetOnInit
		{
			get { return m_resetOnInit; }
		}

		/// <summary>The driver's session, VisaConstants.Null when there is none.</summary>
		public int ViSessionHandle
		{
			get { return m_viSessionHandle; }
		}

		/// <summary>The status the last driver call returned; positive values are warnings.</summary>
		public int LastStatusCode
		{
			get { return m_lastStatusCode; }
		}

		protected void SetViSessionHandle(int viSessionHandle)
		{
			m_viSessionHandle = viSessionHandle;
		}

		protected void SetLastStatusCode(int statusCode)
		{
			m_lastStatusCode = statusCode;
		}

		/// <summary>
		/// Throws once the object is closed or disposed.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">The object is closed.</exception>
		protected void VerifyObjectState()
		{
			if (m_closed)
				throw new ObjectDisposedException(GetType().FullName, Rm.GetString("Driver_Closed"));
		}

		/// <summary>
		/// The text for LastStatusCode: the driver's own, through ErrorMessage, where it gives
		/// one, else the resource text. LastStatusCode is kept.
		/// </summary>
		protected string GenerateErrorMessage()
		{
			int statusCode = m_lastStatusCode;
			string message = null;
			try
			{
				ErrorMessage(statusCode, ref message);
			}
			catch (Exception)
			{
				// The driver has no text for it; the resource text follows.
				message = null;
			}
			SetLastStatusCode(statusCode);

			if (message == null || message.Length == 0)
				message = String.Format(Rm.GetString("Driver_InitFailed"), statusCode, m_resourceName);
			return message;
		}

		/// <summary>
		/// Closes the instrument session, as Dispose does.
		/// </summary>
		public void Close()
		{
			Dispose();
		}

		/// <summary>
		/// Closes the instrument session; the object cannot be used afterwards.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Overridden by the wrapper to close the session; this base marks the object closed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			m_closed = true;
		}

		/// <summary>
		/// The driver's error_query: the instrument's next error.
		/// </summary>
		public virtual void ErrorQuery(ref int errorCode, ref string errorMessage)
		{
			throw NotSupported("ErrorQuery");
		}

		/// <summary>
		/// The driver's reset.
		/// </summary>
		public virtual void Reset()
		{
			throw NotSupported("Reset");
		}

		/// <summary>
		/// The driver's self_test.
		/// </summary>
		public virtual void SelfTest(ref short selfTestResult, ref string selfTestMessage)
		{
			throw NotSupported("SelfTest");
		}

		/// <summary>
		/// The driver's revision_query.
		/// </summary>
		public virtual void RevisionQuery(ref string driverRevision, ref string instrumentRevision)
		{
			throw NotSupported("RevisionQuery");
		}

		/// <summary>
		/// The driver's error_message: the text of a status code.
		/// </summary>
		public virtual void ErrorMessage(int statusCode, ref string message)
		{
			throw NotSupported("ErrorMessage");
		}

		/// <summary>
		/// The exception for a required function the driver does not have.
		/// </summary>
		protected Exception NotSupported(string functionName)
		{
			return new NotSupportedException(String.Format(Rm.GetString("Driver_FunctionNotSupported"),
				functionName, GetType().Name));
		}
	}
}
