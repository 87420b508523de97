/*
 * Writes small headers and panel files to temp folders and checks what VppTranslator and
 * VppLibrary make of them. Parse reads the header first and then the panels, so each panel can
 * attach to a function already in the library. Translate then runs the translation steps one after
 * another on that library. Each test asserts on the translated names, enums and IncludeInTarget
 * flags, and on the log text. The install tree test sets IVIROOTDIR and clears it again in a
 * finally block.
 */
using System;
using System.IO;
using Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils;
using Xunit;

namespace Agilent.TMFramework.InstrumentDriverInterop.Tests
{
	/// <summary>
	/// VppTranslator's naming, conflict, enumeration and verification rules, and VppLibrary's
	/// install tree lookup.
	/// </summary>
	public class TranslatorTests
	{
		private static VppLibrary Parse(string prefix, string header, string panels, TextWriter log)
		{
			string dir = Drivers.NewFolder();
			File.WriteAllText(Path.Combine(dir, "d.h"), header);
			File.WriteAllText(Path.Combine(dir, "d.fp"), panels);
			VppLibrary library = new VppLibrary(VppDriverType.VXIplugNplay, prefix, Path.Combine(dir, "d.h"),
				Path.Combine(dir, "d.fp"), null);
			IncludeFileParser.Parse(library.IncludeFileName, library, log, VppParameter.Rm);
			// Duplicate control names are not allowed here, so a panel repeating a label would
			// throw.
			new VppFpParser(library, library.FpFileName).Parse(log, false);
			return library;
		}

		/// <summary>Runs the translation steps in the generators' order.</summary>
		private static VppLibrary Translate(string prefix, string header, string panels, TextWriter log)
		{
			VppLibrary library = Parse(prefix, header, panels, log);
			VppTranslator.TranslatePrefixToDotNet(library, log);
			VppTranslator.VerifyVppRequirements(library, log, false);
			VppTranslator.TranslateFunctionNameToDotNet(library, log);
			VppTranslator.TranslateParameterNamesToDotNet(library, log);
			VppTranslator.ResolveIdentifierConflicts(library, log);
			VppTranslator.TranslateIncludeDefinesToEnums(library, log);
			return library;
		}

		/// <summary>
		/// Numbers controls from 1 in the order given, so control n matches parameter n; a control
		/// string can carry its own item lines after a newline. For example, Panel("agx_b", "input
		/// \"vi\"") yields "panel agx_b\ncontrol 1 input \"vi\"\n".
		/// </summary>
		private static string Panel(string function, params string[] controls)
		{
			string panel = "panel " + function + "\n";
			for (int ndx = 0; ndx < controls.Length; ndx++)
				panel += "control " + (ndx + 1) + " " + controls[ndx] + "\n";
			return panel;
		}

		private static VppFunction Function(VppLibrary library, int ndx)
		{
			// Functions are indexed from 0 in the order the header declares them.
			return (VppFunction) library.VppFunctions[ndx];
		}

		private static VppParameter Parameter(VppLibrary library, int function, int ndx)
		{
			return (VppParameter) Function(library, function).VppParameters[ndx];
		}

		[Fact]
		public void ClassAndMethodNamesComeFromThePrefixAndTheCNames()
		{
			// With the prefix Agilent34401A, the prefix is removed whatever its case, so
			// agilent34401a_configMeas becomes ConfigMeas. Underscores start new capitalized
			// words, so self_test becomes SelfTest. read and Read both become Read, so the second
			// gets the suffix 1. helper_2x has no prefix and keeps its whole name as Helper2x.
			string header = "ViStatus _VI_FUNC Agilent34401A_self_test (ViSession vi);\n"
				+ "ViStatus _VI_FUNC agilent34401a_configMeas (ViSession vi);\n"
				+ "ViStatus _VI_FUNC Agilent34401A_read (ViSession vi);\n"
				+ "ViStatus _VI_FUNC Agilent34401A_Read (ViSession vi);\n"
				+ "ViStatus _VI_FUNC helper_2x (ViSession vi);\n";
			string panels = Panel("Agilent34401A_self_test", "input \"vi\"") + Panel("agilent34401a_configMeas", "input \"vi\"")
				+ Panel("Agilent34401A_read", "input \"vi\"") + Panel("Agilent34401A_Read", "input \"vi\"") + Panel("helper_2x", "input \"vi\"");

			VppLibrary library = Translate("Agilent34401A", header, panels, new StringWriter());

			Assert.Equal("Agilent34401a", library.TranslatedPrefix);
			Assert.Equal(new[] { "SelfTest", "ConfigMeas", "Read", "Read1", "Helper2x" },
				Array.ConvertAll(library.VppFunctions.ToArray(), f => ((VppFunction) f).TranslatedFunctionName));
		}

		[Fact]
		public void NamesThatWouldNotCompileAreRenamed()
		{
			// agx_agx would produce a method named like the class Agx, and agx_dispose would
			// produce Dispose, so both get the suffix Function. For parameters, the keyword string
			// becomes stringValue, but that name is already taken, so it gets the suffix 1.
			// VisaUtil gets Value appended, and 9lives gets a leading underscore because it starts
			// with a digit.
			string header = "ViStatus _VI_FUNC agx_agx (ViSession vi, ViInt32 string, ViInt32 VisaUtil, ViInt32 9lives, ViInt32 stringValue);\n"
				+ "ViStatus _VI_FUNC agx_dispose (ViSession vi);\n";
			string panels = Panel("agx_agx", "input \"vi\"", "numeric \"a\"", "numeric \"b\"", "numeric \"c\"", "numeric \"d\"")
				+ Panel("agx_dispose", "input \"vi\"");
			StringWriter log = new StringWriter();

			VppLibrary library = Translate("agx", header, panels, log);

			Assert.Equal("AgxFunction", Function(library, 0).TranslatedFunctionName);
			Assert.Equal("DisposeFunction", Function(library, 1).TranslatedFunctionName);
			Assert.Equal(new[] { "vi", "stringValue1", "VisaUtilValue", "_9lives", "stringValue" },
				Array.ConvertAll(Function(library, 0).VppParameters.ToArray(), p => ((VppParameter) p).TranslatedName));
			Assert.Contains("agx_dispose: Dispose is renamed DisposeFunction.", log.ToString());
		}

		[Fact]
		public void RingControlsBecomeEnumerationsByTheirParameterTypeAndValues()
		{
			// MODE_B refers to MODE_A2, which is defined after it, yet it resolves to -3; MODE_A's
			// hexadecimal 0x10 becomes 16.
			string header = "#define MODE_A 0x10\n#define MODE_B MODE_A2\n#define MODE_A2 (-3L)\n#define SPEED_FAST \"FAST\"\n"
				+ "ViStatus _VI_FUNC agx_configure (ViSession vi, ViInt32 mode, ViReal64 range, ViString speed,\n"
				+ "    ViInt32 unknown, ViInt16 fraction, ViBoolean on);\n"
				+ "ViStatus _VI_FUNC agx_reset (ViSession vi);\n"
				+ "ViStatus _VI_FUNC agx_mode (ViSession vi);\n";
			string panels = Panel("agx_configure", "input \"vi\"",
				"ring \"Mode\"\nitem \"Mode A\" MODE_A\nitem \"mode b\" MODE_B\nitem \"Mode A\" 7",
				"ring \"Range\"\nitem \"1 V\" 1\nitem \"0.5 V\" 0.5",
				"ring \"Speed\"\nitem \"Fast\" SPEED_FAST\nitem \"Slow\" \"SLOW\"",
				"ring \"Unknown\"\nitem \"X\" NOT_DEFINED",
				"ring \"Fraction\"\nitem \"Half\" 0.5",
				"binary \"On\"\nitem \"Off\" 0\nitem \"On\" 1")
				+ Panel("agx_reset", "ring \"Session\"\nitem \"One\" 1")
				+ Panel("agx_mode", "input \"vi\"");
			StringWriter log = new StringWriter();

			VppLibrary library = Translate("agx", header, panels, log);

			VppParameter mode = Parameter(library, 0, 1);
			// The enum for the Mode ring is named Mode1 because agx_mode already translates to
			// Mode.
			Assert.Equal("Mode1", mode.PublicEnum.Name);
			// The repeated label "Mode A" becomes ModeA1 the second time; integer values are used
			// directly, so MapEnumValues is false.
			Assert.Equal(new[] { "ModeA", "ModeB", "ModeA1" }, mode.PublicEnum.Labels);
			Assert.Equal(new[] { "Mode A", "mode b", "Mode A" }, mode.PublicEnum.OriginalLabels);
			Assert.Equal(new[] { "16", "-3", "7" }, mode.PublicEnum.Values);
			Assert.False(mode.MapEnumValues);

			VppEnum range = Parameter(library, 0, 2).PublicEnum;
			// Real and string values are not valid enum constants, so these enums map each label
			// to its value. Labels starting with a digit get an underscore, and the dot becomes an
			// underscore: "0.5 V" becomes _0_5V.
			Assert.True(range.MapValues);
			Assert.Equal(new[] { "_1V", "_0_5V" }, range.Labels);
			Assert.Equal(VppParameterType.ViReal64, range.EnumType);

			VppEnum speed = Parameter(library, 0, 3).PublicEnum;
			Assert.True(speed.MapValues);
			Assert.Equal(new[] { "FAST", "SLOW" }, speed.Values);

			// A ring stays a plain parameter when an item's value is an undefined name, a fraction
			// on an integer parameter, a binary control, or a ring on the session parameter. That
			// leaves three enums: Mode, Range and Speed.
			Assert.False(Parameter(library, 0, 4).IsEnum);
			Assert.Contains("\"Unknown\" stays a plain parameter, its value NOT_DEFINED", log.ToString());
			Assert.False(Parameter(library, 0, 5).IsEnum);
			Assert.Contains("\"Fraction\" stays a plain parameter, its values are not all integers", log.ToString());
			Assert.False(Parameter(library, 0, 6).IsEnum);
			Assert.False(Parameter(library, 1, 0).IsEnum);
			Assert.Equal(3, library.VppEnums.Count);
		}

		[Fact]
		public void FunctionsWithoutPanelOrControlAreExcludedOrFailWhenAsked()
		{
			string header = "ViStatus _VI_FUNC agx_a (ViSession vi, ViInt32 x);\nViStatus _VI_FUNC agx_b (ViSession vi);\n"
				+ "ViStatus _VI_FUNC agx_c (ViSession vi);\nViStatus _VI_FUNC agx_d (ViSession vi);\n";
			// agx_a's panel lacks a control for x, agx_b has no panel, and agx_d's panel comes
			// before agx_c's; only the ordering problem leaves the function included, with a log
			// line.
			string panels = Panel("agx_a", "input \"vi\"") + Panel("agx_d", "input \"vi\"") + Panel("agx_c", "input \"vi\"");
			StringWriter log = new StringWriter();
			VppLibrary library = Parse("agx", header, panels, log);

			VppTranslator.VerifyVppRequirements(library, log, false);

			Assert.Equal(new[] { false, false, true, true },
				Array.ConvertAll(library.VppFunctions.ToArray(), f => ((VppFunction) f).IncludeInTarget));
			Assert.Contains("Function agx_a is excluded: its panel has no control for parameter 2.", log.ToString());
			Assert.Contains("Function agx_b is excluded: the function panel file has no panel for it.", log.ToString());
			Assert.Contains("The panel of function agx_d is not in the header file's order.", log.ToString());

			// A fresh library is parsed because the first verification already cleared
			// IncludeInTarget flags; with the strict flag, the first failing function, agx_a,
			// throws instead of being excluded.
			library = Parse("agx", header, panels, log);
			VxipnpTranslateException e = Assert.Throws<VxipnpTranslateException>(() =>
				VppTranslator.VerifyVppRequirements(library, log, true));
			Assert.Contains("agx_a", e.Message);
		}

		[Fact]
		public void InstallTreeLookupReportsWhatIsMissing()
		{
			string root = Drivers.NewFolder();
			// Checks in order: a null prefix, an unset IVIROOTDIR, a root holding the header but
			// no library, and one lacking only the panel file. The last failure names the .fp path
			// the lookup expects.
			Assert.Throws<ArgumentNullException>(() => new VppLibrary(VppDriverType.IviC, null));
			Environment.SetEnvironmentVariable("IVIROOTDIR", null);
			Assert.Throws<InvalidOperationException>(() => new VppLibrary(VppDriverType.IviC, "spsu"));

			Environment.SetEnvironmentVariable("IVIROOTDIR", root);
			try
			{
				Directory.CreateDirectory(Path.Combine(root, "Include"));
				Directory.CreateDirectory(Path.Combine(root, "Bin"));
				File.Copy(Drivers.Header("spsu"), Path.Combine(root, "Include/spsu.h"));
				Assert.Throws<ArgumentException>(() => new VppLibrary(VppDriverType.IviC, "spsu"));
				File.Copy(Drivers.Dll("spsu"), Path.Combine(root, "Bin/spsu_32.dll"));
				FileNotFoundException e = Assert.Throws<FileNotFoundException>(() => new VppLibrary(VppDriverType.IviC, "spsu"));
				Assert.Equal(Path.Combine(root, "Drivers/spsu/spsu.fp"), e.FileName);
			}
			finally
			{
				Environment.SetEnvironmentVariable("IVIROOTDIR", null);
			}
		}
	}
}
