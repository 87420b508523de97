namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// The kinds of instrument driver a wrapper can be generated for.
	/// </summary>
	internal enum VppDriverType
	{
		/// <summary>A VXIplug&amp;play driver.</summary>
		VXIplugNplay,

		/// <summary>An IVI-C driver.</summary>
		IviC
	}
}
