/*
 * Base class for generated IVI-C wrappers. It adds an option string and virtual IVI-C inherent
 * functions to VxipnpDriver. Each default body throws whatever NotSupported builds from the
 * method's own name, so a wrapper whose driver lacks a function keeps that behavior. VppTranslator
 * checks these member names with GetMember and builds no enumerations for a generated method named
 * like one of them. That keeps an override's parameter types equal to the ones declared here.
 */
namespace Agilent.TMFramework.InstrumentDriverInterop
{
	/// <summary>
	/// Base class of the generated IVI-C driver wrappers: a VxipnpDriver with the option string
	/// of InitWithOptions and the IVI-C inherent functions, which a wrapper overrides where its
	/// driver has them.
	/// </summary>
	public abstract class IviCDriver : VxipnpDriver
	{
		/// <summary>
		/// Set only by the four-argument constructor and never changed afterwards; it stays null
		/// otherwise.
		/// </summary>
		private string m_optionString;

		/// <summary>
		/// Leaves OptionString null.
		/// </summary>
		protected IviCDriver(string resourceName, bool idQuery, bool reset)
			: base(resourceName, idQuery, reset)
		{
		}

		/// <summary>
		/// Keeps what the derived class's constructor passes to InitWithOptions.
		/// </summary>
		protected IviCDriver(string resourceName, bool idQuery, bool reset, string optionString)
			: base(resourceName, idQuery, reset)
		{
			m_optionString = optionString;
		}

		/// <summary>The option string given to InitWithOptions, or null.</summary>
		public string OptionString
		{
			get { return m_optionString; }
		}

		/// <summary>
		/// The string passed to NotSupported matches the method name, so its message names the
		/// missing function.
		/// </summary>
		public virtual void ClearError()
		{
			throw NotSupported("ClearError");
		}

		public virtual void Disable()
		{
			throw NotSupported("Disable");
		}

		public virtual void GetAttributeViInt32(string channelName, int attributeId, ref int attributeValue)
		{
			throw NotSupported("GetAttributeViInt32");
		}

		public virtual void GetAttributeViReal64(string channelName, int attributeId, ref double attributeValue)
		{
			throw NotSupported("GetAttributeViReal64");
		}

		/// <summary>
		/// The value comes back as a ref short, not a bool. The translator maps ViBoolean* this way
		/// too, as ViPInt16 with type short and direction Ref.
		/// </summary>
		public virtual void GetAttributeViBoolean(string channelName, int attributeId, ref short attributeValue)
		{
			throw NotSupported("GetAttributeViBoolean");
		}

		public virtual void GetAttributeViSession(string channelName, int attributeId, ref int attributeValue)
		{
			throw NotSupported("GetAttributeViSession");
		}

		public virtual void GetAttributeViString(string channelName, int attributeId, int bufferSize, ref string attributeValue)
		{
			throw NotSupported("GetAttributeViString");
		}

		public virtual void GetError(ref int errorCode, int bufferSize, ref string description)
		{
			throw NotSupported("GetError");
		}

		public virtual void InvalidateAllAttributes()
		{
			throw NotSupported("InvalidateAllAttributes");
		}

		/// <summary>
		/// callerHasLock is ref short for the same reason: it is a ViBoolean* in the IVI-C
		/// signature.
		/// </summary>
		public virtual void LockSession(ref short callerHasLock)
		{
			throw NotSupported("LockSession");
		}

		public virtual void ResetWithDefaults()
		{
			throw NotSupported("ResetWithDefaults");
		}

		public virtual void SetAttributeViInt32(string channelName, int attributeId, int attributeValue)
		{
			throw NotSupported("SetAttributeViInt32");
		}

		public virtual void SetAttributeViReal64(string channelName, int attributeId, double attributeValue)
		{
			throw NotSupported("SetAttributeViReal64");
		}

		public virtual void SetAttributeViString(string channelName, int attributeId, string attributeValue)
		{
			throw NotSupported("SetAttributeViString");
		}

		public virtual void SetAttributeViBoolean(string channelName, int attributeId, bool attributeValue)
		{
			throw NotSupported("SetAttributeViBoolean");
		}

		public virtual void SetAttributeViSession(string channelName, int attributeId, int attributeValue)
		{
			throw NotSupported("SetAttributeViSession");
		}

		public virtual void UnlockSession(ref short callerHasLock)
		{
			throw NotSupported("UnlockSession");
		}
	}
}
