namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// The C types of driver function parameters. The VXIplug&amp;play and the IVI-C spellings both
	/// occur; two names for one C type map to the same .NET type in VppParameter.
	/// </summary>
	internal enum VppParameterType
	{
		/// <summary>A type the header parser cannot map; its function is excluded.</summary>
		Unknown,

		// VXIplug&play names.

		/// <summary>ViString, ViConstString, ViRsrc: an input string.</summary>
		ViString,
		/// <summary>ViChar[] or ViChar*: an output character buffer.</summary>
		ViStringOut,
		/// <summary>ViBoolean.</summary>
		ViBoolean,
		/// <summary>ViInt16.</summary>
		ViInt16,
		/// <summary>ViInt32 or ViAttr.</summary>
		ViInt32,
		/// <summary>ViUInt16.</summary>
		ViUInt16,
		/// <summary>ViUInt32.</summary>
		ViUInt32,
		/// <summary>ViReal32.</summary>
		ViReal32,
		/// <summary>ViReal64.</summary>
		ViReal64,
		/// <summary>ViInt16* or ViBoolean*.</summary>
		ViPInt16,
		/// <summary>ViInt32*, ViAttr* or ViStatus*.</summary>
		ViPInt32,
		/// <summary>ViUInt16*.</summary>
		ViPUInt16,
		/// <summary>ViUInt32*.</summary>
		ViPUInt32,
		/// <summary>ViReal32*.</summary>
		ViPReal32,
		/// <summary>ViReal64*.</summary>
		ViPReal64,
		/// <summary>ViInt16[].</summary>
		ViInt16Array,
		/// <summary>ViInt32[].</summary>
		ViInt32Array,
		/// <summary>ViReal64[].</summary>
		ViReal64Array,
		/// <summary>ViSession.</summary>
		ViSessionHandle,
		/// <summary>ViSession*.</summary>
		ViSessionHandlePointer,
		/// <summary>ViStatus.</summary>
		VisaStatus,
		/// <summary>An output character buffer (the IVI-C spelling).</summary>
		String,

		// IVI-C names.

		/// <summary>ViSession.</summary>
		Session,
		/// <summary>ViSession*.</summary>
		SessionPtr,
		/// <summary>ViConstString: an input string.</summary>
		ConstantString,
		/// <summary>ViInt32 or ViAttr.</summary>
		Int32,
		/// <summary>ViInt32*.</summary>
		Int32Ptr,
		/// <summary>ViInt16* or ViBoolean*.</summary>
		Int16Ptr,
		/// <summary>ViReal64.</summary>
		Real64,
		/// <summary>ViReal64*.</summary>
		Real64Ptr,
		/// <summary>ViBoolean.</summary>
		Boolean
	}
}
