/*
 * Generates the IVI-C wrapper for the spsu driver under stubs and drives it from tests, either
 * through the shared assembly in Drivers.SpsuWrapper or through fresh generators writing into new
 * temp folders. The shared wrapper is created through reflection and called dynamically, because
 * its type exists only in the assembly loaded at run time. Some tests sign the output, some find
 * the driver files through IVIROOTDIR, and some feed an edited copy of the header that generation
 * must reject. IVIROOTDIR is cleared in finally blocks so later tests do not see a leftover root.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Agilent.TMFramework.InstrumentDriverInterop.Design;
using Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils;
using Xunit;

namespace Agilent.TMFramework.InstrumentDriverInterop.Tests
{
	/// <summary>
	/// IviCWrapperGenerator on the stand-in driver spsu, and the IVI-C wrapper running against it.
	/// </summary>
	public class IviCTests
	{
		/// <summary>
		/// Attribute ids passed unchanged as the attributeId argument of the wrapper's
		/// Get/SetAttribute methods; each value is read back, so each must be an id the driver
		/// accepts.
		/// </summary>
		private const int VoltageLevel = 1250001, CurrentLimit = 1250005, OutputEnabled = 1250006,
			TriggerSource = 1250101, LoadResistance = 1150001, DriverSetup = 1050007, DisplayText = 1150002;

		private static Type Spsu
		{
			// The generated class sits in the IviCWrappers namespace and takes its name from the
			// prefix spsu; a different name makes GetType return null and every test using Spsu
			// fails.
			get { return Drivers.SpsuWrapper.GetType("Agilent.TMFramework.InstrumentDriverInterop.IviCWrappers.Spsu"); }
		}

		[Fact]
		public void WrapperPassesTheOptionStringAndRoundTripsAttributes()
		{
			Assert.True(Spsu.IsSubclassOf(typeof(IviCDriver)));
			// Arguments are the resource name, idQuery, reset and option string. Reading
			// DriverSetup back returns everything after "DriverSetup=", semicolon and Trace=1
			// included.
			dynamic psu = Activator.CreateInstance(Spsu, "GPIB0::5::INSTR", true, true,
				"RangeCheck=0, DriverSetup=Model:SPS30; Trace=1");
			string text = null;
			// An empty channel name addresses a session-wide attribute; 256 is the size of the
			// buffer the string is read into.
			psu.GetAttributeViString("", DriverSetup, 256, ref text);
			Assert.Equal("Model:SPS30; Trace=1", text);

			// RangeCheck=0 lets a level beyond 30 V through.
			psu.SetAttributeViReal64("Output1", VoltageLevel, 40.0);
			// Reading back exactly 40.0 shows the level is stored unclamped while range checking
			// is off.
			double level = 0;
			psu.GetAttributeViReal64("Output1", VoltageLevel, ref level);
			Assert.Equal(40.0, level);
			psu.SetAttributeViInt32("", TriggerSource, 2);
			int source = 0;
			psu.GetAttributeViInt32("", TriggerSource, ref source);
			Assert.Equal(2, source);
			psu.SetAttributeViString("", DisplayText, "ready");
			psu.GetAttributeViString("", DisplayText, 256, ref text);
			Assert.Equal("ready", text);

			// 12 V into 10 ohms would draw 1.2 A: the 0.5 A limit holds the output at 5 V.
			psu.SetAttributeViReal64("", VoltageLevel, 12.0);
			psu.SetAttributeViReal64("", CurrentLimit, 0.5);
			psu.SetAttributeViReal64("", LoadResistance, 10.0);
			psu.SetAttributeViBoolean("", OutputEnabled, true);
			// ViBoolean maps to short, so true comes back as 1 and false as 0.
			short enabled = 0, locked = 0;
			psu.GetAttributeViBoolean("", OutputEnabled, ref enabled);
			Assert.Equal(1, enabled);
			double volts = 0;
			// The nested enum is parsed by name because its type exists only in the loaded
			// wrapper; the dynamic cast lets the call bind to the generated Measure overload.
			psu.Measure("", (dynamic) Enum.Parse(Spsu.GetNestedType("MeasurementType"), "Voltage"), ref volts);
			// Checks to 9 decimal places so floating-point rounding in the driver's 0.5 A × 10 ohm
			// calculation cannot fail the test.
			Assert.Equal(5.0, volts, 9);

			// The lock state comes back through the ref argument: 1 after LockSession, 0 after
			// UnlockSession.
			psu.LockSession(ref locked);
			Assert.Equal(1, locked);
			psu.UnlockSession(ref locked);
			Assert.Equal(0, locked);
			psu.Disable();
			psu.GetAttributeViBoolean("", OutputEnabled, ref enabled);
			Assert.Equal(0, enabled);
			psu.Dispose();
		}

		[Fact]
		public void DriverErrorBecomesIviCExceptionWithDriverText()
		{
			// Without the option string, range checking stays on, so the 40 V that passed in the
			// previous test is rejected here.
			dynamic psu = Activator.CreateInstance(Spsu, "GPIB0::6::INSTR", false, true);
			Assert.Null(psu.OptionString);
			IviCException e = Assert.Throws<IviCException>(() => { psu.SetAttributeViReal64("", VoltageLevel, 40.0); });
			// The message is the driver's own error text, a newline, then text naming the wrapper
			// method that failed.
			Assert.StartsWith("The value is out of the attribute's range\n", e.Message);
			Assert.Contains("IVI-C driver function SetAttributeViReal64", e.Message);

			int code = 0;
			string description = null;
			// GetError returns the same status the exception carried, so the error is still held
			// by the session after the throw; ClearError resets it to 0.
			psu.GetError(ref code, 256, ref description);
			Assert.Equal(e.StatusCode, code);
			Assert.Equal("The value is out of the attribute's range", description);
			psu.ClearError();
			psu.GetError(ref code, 256, ref description);
			Assert.Equal(0, code);
			psu.Dispose();

			// Activator.CreateInstance wraps a constructor's exception in a
			// TargetInvocationException, so the IviCException is checked as the inner exception.
			Exception init = Assert.ThrowsAny<Exception>(() => Activator.CreateInstance(Spsu, "GPIB0::7::INSTR", false, false, "Bogus=1"));
			Assert.Equal("The option string holds an unknown option or value", Assert.IsType<IviCException>(init.InnerException).Message);
		}

		[Fact]
		public void SigningConstructorSignsTheIviCWrapper()
		{
			string dir = Drivers.NewFolder();
			string keyFile = Path.Combine(dir, "key.snk");
			// ExportCspBlob(true) includes the private key, which the generator needs to sign the
			// wrapper.
			File.WriteAllBytes(keyFile, new RSACryptoServiceProvider(1024).ExportCspBlob(true));

			IviCWrapperGenerator generator = new IviCWrapperGenerator("spsu", Drivers.Header("spsu"),
				Drivers.Panels("spsu"), Drivers.Dll("spsu"), keyFile, false);
			Assert.Equal(0, generator.GenerateWrapper(null, null, Path.Combine(dir, "spsuSigned.dll"), null));

			// A strong-named assembly has an 8-byte public key token; an unsigned one has none, so
			// this assertion fails.
			Assert.Equal(8, AssemblyName.GetAssemblyName(Path.Combine(dir, "spsuSigned.dll")).GetPublicKeyToken().Length);
		}

		[Fact]
		public void PrefixConstructorFindsTheDriverUnderIviRootDir()
		{
			// Builds an install tree with Include/spsu.h, Drivers/spsu/spsu.fp and
			// Bin/spsu_32.dll, which the prefix-only constructor looks up under IVIROOTDIR.
			string root = Drivers.NewFolder();
			Directory.CreateDirectory(Path.Combine(root, "Include"));
			Directory.CreateDirectory(Path.Combine(root, "Drivers/spsu"));
			Directory.CreateDirectory(Path.Combine(root, "Bin"));
			File.Copy(Drivers.Header("spsu"), Path.Combine(root, "Include/spsu.h"));
			File.Copy(Drivers.Panels("spsu"), Path.Combine(root, "Drivers/spsu/spsu.fp"));
			File.Copy(Drivers.Dll("spsu"), Path.Combine(root, "Bin/spsu_32.dll"));
			string dll = Path.Combine(root, "spsuFound.dll");

			Environment.SetEnvironmentVariable("IVIROOTDIR", root);
			try
			{
				Assert.Equal(0, new IviCWrapperGenerator("spsu").GenerateWrapper(null, null, dll, null));
			}
			finally
			{
				Environment.SetEnvironmentVariable("IVIROOTDIR", null);
			}
			Assert.NotNull(Assembly.LoadFrom(dll).GetType("Agilent.TMFramework.InstrumentDriverInterop.IviCWrappers.Spsu"));
		}

		/// <summary>
		/// Copies the spsu header with every occurrence of from replaced by to, then returns the
		/// generation exception, or null if generation succeeded; only the log writer is kept.
		/// </summary>
		private static Exception GenerateFromHeader(string from, string to, TextWriter log)
		{
			string dir = Drivers.NewFolder();
			string header = Path.Combine(dir, "spsu.h");
			File.WriteAllText(header, File.ReadAllText(Drivers.Header("spsu")).Replace(from, to));
			IviCWrapperGenerator generator = new IviCWrapperGenerator("spsu", header, Drivers.Panels("spsu"), Drivers.Dll("spsu"));
			return Record.Exception(() => generator.GenerateWrapper(null, null, Path.Combine(dir, "x.dll"), null,
				TextWriter.Null, TextWriter.Null, log, TextWriter.Null));
		}

		[Fact]
		public void InherentFunctionWithWrongParameterTypesFailsNamingIt()
		{
			StringWriter log = new StringWriter();
			// GetAttributeViInt32 takes vi, channel, attributeId and value, so the altered value
			// parameter is parameter 4.
			Exception e = GenerateFromHeader("ViAttr attributeId, ViInt32 *value", "ViAttr attributeId, ViReal64 *value", log);

			Assert.IsType<VxipnpTranslateException>(e);
			Assert.Equal("Parameter 4 of the IVI-C function GetAttributeViInt32 must be of type Int32Ptr.", e.Message);
			Assert.Contains(e.Message, log.ToString());
		}

		[Fact]
		public void MissingErrorMessageFunctionFailsTheIviCRule()
		{
			Exception e = GenerateFromHeader("spsu_error_message", "spsu_error_text", TextWriter.Null);

			Assert.IsType<VxipnpTranslateException>(e);
			Assert.Contains("spsu_error_message", e.Message);
		}
	}
}
