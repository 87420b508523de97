using System;
using System.Text;
using Agilent.TMFramework.InstrumentDriverInterop;
using Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers;

/// <summary>
/// Uses the wrapper generated from the stand-in driver sdmm (make example).
/// </summary>
class UseWrapper
{
	static void Main()
	{
		// A static driver function: the signal at the simulated instrument's input.
		Sdmm.SimulateInput("GPIB0::22::INSTR", 1.234567, 0.0);

		using (Sdmm dmm = new Sdmm("GPIB0::22::INSTR"))
		{
			dmm.Configure(Sdmm.MeasurementFunction.DCVolts, Sdmm.Resolution._6_1_2Digits);
			dmm.ConfigureRange(Sdmm.Range._10V);
			double reading = 0;
			dmm.Read(ref reading);
			StringBuilder display = new StringBuilder(256);
			dmm.ReadDisplay(display);
			Console.WriteLine("Reading: {0} (display \"{1}\")", reading, display);

			try
			{
				dmm.Configure((Sdmm.MeasurementFunction) 9, Sdmm.Resolution._4_1_2Digits);
			}
			catch (VxipnpException e)
			{
				Console.WriteLine("Driver error {0}: {1}", e.StatusCode, e.Message);
			}
		}
	}
}
