namespace Agilent.TMFramework.InstrumentIO
{
	/// <summary>
	/// VISA constants the generated instrument driver wrappers use.
	/// </summary>
	public sealed class VisaConstants
	{
		private VisaConstants()
		{
		}

		/// <summary>
		/// VI_NULL: the value of a session handle that refers to no session.
		/// </summary>
		public const int Null = 0;
	}
}
