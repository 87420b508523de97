namespace Agilent.TMFramework.InstrumentIO
{
	/// <summary>
	/// Helpers for VISA status codes (ViStatus).
	/// </summary>
	public sealed class VisaUtil
	{
		private VisaUtil()
		{
		}

		/// <summary>
		/// Returns <see langword="true" /> when the status is an error. A negative ViStatus is an
		/// error; zero is success and a positive value is a warning.
		/// </summary>
		public static bool Failed(int status)
		{
			return status < 0;
		}
	}
}
