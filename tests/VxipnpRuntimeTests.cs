/*
 * Runs a generated sdmm wrapper through the dynamic binder. Open creates the wrapper class by
 * reflection from a resource name, and Member parses values of its nested enums, so the tests need
 * no compile-time reference to the generated assembly. SimulateInput feeds readings for a
 * resource; Configure, ConfigureRange, Read and the other driver calls are then checked against
 * them. Driver errors surface as VxipnpException carrying the driver's text and status, and
 * Dispose closes the session.
 */
using System;
using System.Text;
using Xunit;

namespace Agilent.TMFramework.InstrumentDriverInterop.Tests
{
	/// <summary>
	/// A generated VXIplug&amp;play wrapper running against the stand-in driver sdmm.
	/// </summary>
	public class VxipnpRuntimeTests
	{
		/// <summary>
		/// Returning dynamic lets calls bind at runtime; a constructor failure arrives wrapped in
		/// TargetInvocationException, with the driver's exception as InnerException.
		/// </summary>
		private static dynamic Open(string resource)
		{
			return Activator.CreateInstance(Drivers.SdmmWrapper.GetType(
				"Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers.Sdmm"), resource);
		}

		/// <summary>
		/// Reflection names nested types with '+', so this resolves Sdmm+Range and the like;
		/// Enum.Parse throws for an unknown member name.
		/// </summary>
		private static object Member(string enumName, string member)
		{
			return Enum.Parse(Drivers.SdmmWrapper.GetType(
				"Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers.Sdmm+" + enumName), member);
		}

		[Fact]
		public void WrapperConfiguresReadsAndCallsRequiredFunctions()
		{
			dynamic dmm = Open("GPIB0::22::INSTR");
			Type sdmm = Drivers.SdmmWrapper.GetType("Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers.Sdmm");
			// Called by reflection with the resource name and two readings before any
			// configuration; the first is read back at 6½ digits as 1.23456, the second shows on
			// the AC display below.
			sdmm.GetMethod("SimulateInput").Invoke(null, new object[] { "GPIB0::22::INSTR", 1.234567, 0.5 });

			dmm.Configure((dynamic) Member("MeasurementFunction", "DCVolts"), (dynamic) Member("Resolution", "_6_1_2Digits"));
			dmm.ConfigureRange((dynamic) Member("Range", "_10V"));
			// Out values pass by ref through the dynamic call and are overwritten by it.
			double reading = 0;
			dmm.Read(ref reading);
			Assert.Equal(1.23456, reading, 9);

			// A mapped (real-valued) ring: the 1 V range overloads at 1.23 V, a warning.
			dmm.ConfigureRange((dynamic) Member("Range", "_1V"));
			dmm.Read(ref reading);
			Assert.Equal(9.9e37, reading);
			// A warning does not throw; it shows only as a positive LastStatusCode.
			Assert.True(dmm.LastStatusCode > 0);

			dmm.Configure((dynamic) Member("MeasurementFunction", "ACVolts"), (dynamic) Member("Resolution", "_4_1_2Digits"));
			// The caller sets the buffer capacity the driver writes into; 256 characters holds the
			// display text.
			StringBuilder display = new StringBuilder(256);
			dmm.ReadDisplay(display);
			Assert.Equal("+0.5000 VAC", display.ToString());

			double[] waveform = new double[32];
			int count = 0;
			dmm.ConfigureRange((dynamic) Member("Range", "_10V"));
			dmm.Configure((dynamic) Member("MeasurementFunction", "DCVolts"), (dynamic) Member("Resolution", "_5_1_2Digits"));
			dmm.FetchWaveform(32, waveform, ref count);
			Assert.Equal(32, count);
			// Sample 4 is compared with the sum shown to 3 decimal places.
			Assert.Equal(1.2346 + 0.7071, waveform[4], 3);

			short result = -1;
			string message = null, driverRev = null, instrRev = null;
			dmm.SelfTest(ref result, ref message);
			Assert.Equal(0, result);
			Assert.Equal("Self test passed", message);
			dmm.RevisionQuery(ref driverRev, ref instrRev);
			Assert.Equal("SDMM simulated at GPIB0::22::INSTR", instrRev);
			int code = -1;
			dmm.ErrorQuery(ref code, ref message);
			Assert.Equal(0, code);
			dmm.Dispose();
		}

		[Fact]
		public void DriverErrorBecomesVxipnpExceptionWithDriverText()
		{
			dynamic dmm = Open("GPIB0::23::INSTR");
			// Casting 9 to the enum type passes a value outside its members, which the driver
			// rejects; the wrapper turns that status into a VxipnpException whose message starts
			// with the driver text and names the method.
			VxipnpException e = Assert.Throws<VxipnpException>(() => { dmm.Configure(
				(dynamic) Enum.ToObject(Member("MeasurementFunction", "DCVolts").GetType(), 9),
				(dynamic) Member("Resolution", "_5_1_2Digits")); });
			Assert.StartsWith("Parameter 2 is out of range\n", e.Message);
			Assert.Contains("Configure", e.Message);
			// unchecked is needed because the status constant exceeds int.MaxValue as a literal.
			Assert.Equal(unchecked((int) 0xBFFC0002), e.StatusCode);

			// The instrument remembers the error for error_query, which clears it.
			int code = 0;
			string message = null;
			dmm.ErrorQuery(ref code, ref message);
			Assert.Equal(e.StatusCode, code);
			Assert.Equal("Parameter 2 is out of range", message);
			dmm.Dispose();
		}

		[Fact]
		public void DisposeClosesTheSessionAndLaterCallsThrow()
		{
			dynamic dmm = Open("GPIB0::24::INSTR");
			// Dispose zeroes ViSessionHandle, later calls throw ObjectDisposedException, and a
			// second Dispose does not throw.
			int session = dmm.ViSessionHandle;
			dmm.Dispose();
			Assert.Equal(0, (int) dmm.ViSessionHandle);
			Assert.Throws<ObjectDisposedException>(() => { dmm.Reset(); });
			dmm.Dispose();

			// A new session may take the freed handle: the stand-in really closed it.
			dynamic other = Open("GPIB0::24::INSTR");
			Assert.Equal(session, (int) other.ViSessionHandle);
			other.Dispose();
		}

		[Fact]
		public void BadResourceNameMakesTheConstructorThrowWithDriverText()
		{
			// ThrowsAny because reflection wraps the constructor's exception; the inner
			// VxipnpException has the driver text as its whole message.
			Exception e = Assert.ThrowsAny<Exception>(() => Open("not a resource"));
			VxipnpException driverError = Assert.IsType<VxipnpException>(e.InnerException);
			Assert.Equal("No instrument at this resource name", driverError.Message);
		}
	}
}
