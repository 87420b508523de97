using System;
using System.CodeDom;
using System.IO;
using Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils;
using Xunit;

namespace Agilent.TMFramework.InstrumentDriverInterop.Tests
{
	/// <summary>
	/// IncludeFileParser and VppFpParser.
	/// </summary>
	public class ParserTests
	{
		private const string HardHeader = @"
#ifndef HARD_H
#define HARD_H
#include ""visatype.h""
#if defined(__cplusplus)
extern ""C"" {
#endif
#define HARD_DEC      42
#define HARD_HEX      0x1F
#define HARD_NEG      (-7L)
#define HARD_ERROR    (0xBFFC0801UL)
#define HARD_REAL     2.5e-3
#define HARD_TEXT     ""FAST""
#define HARD_ALIAS    HARD_DEC
#define HARD_MACRO(x) ((x) + 1)
/* ViStatus _VI_FUNC hard_commented (ViSession vi); */
// ViStatus _VI_FUNC hard_line_commented (ViSession vi);
ViStatus _VI_FUNC hard_init (ViRsrc resourceName, ViBoolean idQuery,
        ViBoolean reset,   /* on two lines */
        ViSession _VI_FAR *vi);
ViStatus _VI_FUNC hard_close (ViSession vi);
ViStatus _VI_FUNC hard_fetch (ViSession vi, const ViConstString channel, ViInt32 count,
                              ViReal64 _VI_FAR data[], ViInt16 codes[], ViInt32 *actual,
                              ViChar _VI_FAR name[256], ViChar *unit, ViBoolean *over,
                              ViAttr attribute, ViUInt16 word, ViPReal64 level, ViReal32 gain);
ViStatus _VI_FUNC hard_static (void);
ViStatus _VI_FUNC hard_odd (ViSession vi, ViInt64 big);
#if defined(__cplusplus)
}
#endif
#endif
";

		private static VppLibrary ParseHeader(string text, StringWriter log)
		{
			string header = Path.Combine(Drivers.NewFolder(), "hard.h");
			File.WriteAllText(header, text);
			VppLibrary library = new VppLibrary(VppDriverType.VXIplugNplay, "hard", header, null, null);
			IncludeFileParser.Parse(header, library, log, VppParameter.Rm);
			return library;
		}

		[Fact]
		public void HeaderParsesPrototypesParameterTypesAndDefines()
		{
			VppLibrary library = ParseHeader(HardHeader, new StringWriter());

			Assert.Equal(new[] { "hard_init", "hard_close", "hard_fetch", "hard_static", "hard_odd" },
				Array.ConvertAll(library.VppFunctions.ToArray(), f => ((VppFunction) f).OriginalFunctionName));
			Assert.Same(library.FunctionNamed("hard_init"), library.InitFunction);
			Assert.Same(library.FunctionNamed("hard_close"), library.CloseFunction);
			Assert.Null(library.ResetFunction);

			VppFunction init = library.InitFunction;
			Assert.Equal(new[] { VppParameterType.ViString, VppParameterType.ViBoolean, VppParameterType.ViBoolean,
				VppParameterType.ViSessionHandlePointer }, Types(init));
			Assert.Equal("vi", ((VppParameter) init.VppParameters[3]).TranslatedName);
			Assert.False(init.HasViSessionAsFirstParameter);

			VppFunction fetch = library.FunctionNamed("hard_fetch");
			Assert.True(fetch.HasViSessionAsFirstParameter);
			Assert.Equal(new[] { VppParameterType.ViSessionHandle, VppParameterType.ViString, VppParameterType.ViInt32,
				VppParameterType.ViReal64Array, VppParameterType.ViInt16Array, VppParameterType.ViPInt32,
				VppParameterType.ViStringOut, VppParameterType.ViStringOut, VppParameterType.ViPInt16,
				VppParameterType.ViInt32, VppParameterType.ViUInt16, VppParameterType.ViPReal64,
				VppParameterType.ViReal32 }, Types(fetch));
			Assert.Equal(new[] { "System.Int32", "System.String", "System.Int32", "System.Double[]", "System.Int16[]",
				"System.Int32&", "System.String&", "System.String&", "System.Int16&", "System.Int32", "System.UInt16",
				"System.Double&", "System.Single" }, Array.ConvertAll(fetch.VppParameters.ToArray(), p => DotNetType((VppParameter) p)));
			Assert.Equal(0, library.FunctionNamed("hard_static").NumParameters);

			Assert.Equal("42", library.Defines["HARD_DEC"]);
			Assert.Equal("31", library.Defines["HARD_HEX"]);
			Assert.Equal("-7", library.Defines["HARD_NEG"]);
			Assert.Equal("-1074001919", library.Defines["HARD_ERROR"]);
			Assert.Equal("0.0025", library.Defines["HARD_REAL"]);
			Assert.Equal("\"FAST\"", library.Defines["HARD_TEXT"]);
			Assert.Equal("HARD_DEC", library.Defines["HARD_ALIAS"]);
			Assert.False(library.Defines.ContainsKey("HARD_MACRO"));
		}

		private static VppParameterType[] Types(VppFunction func)
		{
			return Array.ConvertAll(func.VppParameters.ToArray(), p => ((VppParameter) p).OriginalType);
		}

		private static string DotNetType(VppParameter parm)
		{
			CodeTypeReference type = VppParameter.CodeTypeReferenceForVppParameterType(parm.OriginalType);
			return type.BaseType + (type.ArrayRank > 0 ? "[]" : "") + (parm.FieldDirection == FieldDirection.Ref ? "&" : "");
		}

		[Fact]
		public void UnknownParameterTypeExcludesOnlyItsFunction()
		{
			StringWriter log = new StringWriter();
			VppLibrary library = ParseHeader(HardHeader, log);

			Assert.False(library.FunctionNamed("hard_odd").IncludeInTarget);
			Assert.True(library.FunctionNamed("hard_fetch").IncludeInTarget);
			Assert.Contains("hard_odd is excluded: the type of parameter 2, \"ViInt64 big\"", log.ToString());
		}

		[Fact]
		public void UnreadableHeaderThrowsWithItsFileName()
		{
			string missing = Path.Combine(Drivers.NewFolder(), "none.h");
			StringWriter log = new StringWriter();
			VxipnpParseIncludeFileException e = Assert.Throws<VxipnpParseIncludeFileException>(() =>
				IncludeFileParser.Parse(missing, new VppLibrary(VppDriverType.IviC, "none", missing, null, null), log, VppParameter.Rm));
			Assert.Equal(missing, e.FileName);
			Assert.Contains(missing, log.ToString());
		}

		private const string Panels = @"; comment
root ""Hard Driver""
help
First line of the driver help.

Third line, after an empty one.
.
class ""Configure""
function ""Fetch"" hard_fetch
panel hard_init
help
Opens a session.
.
control 1 input ""Resource Name""
control 2 binary ""ID Query""
item ""No"" VI_FALSE
item ""Yes"" VI_TRUE
control 3 binary ""Reset""
control 4 output ""Session""
help
The ""session"" handle.
.
panel hard_missing
control 1 input ""Session""
panel hard_fetch
control 2 ring ""Count""
item ""Ten"" 10
item ""Alias"" HARD_ALIAS
control 1 input ""Session""
";

		private static VppLibrary ParsePanels(string panels, bool duplicatesAllowed, StringWriter log)
		{
			VppLibrary library = ParseHeader(HardHeader, new StringWriter());
			string fp = Path.Combine(Drivers.NewFolder(), "hard.fp");
			File.WriteAllText(fp, panels);
			new VppFpParser(library, fp).Parse(log, duplicatesAllowed);
			return library;
		}

		[Fact]
		public void PanelFileParsesTreeHelpControlsAndItems()
		{
			StringWriter log = new StringWriter();
			VppLibrary library = ParsePanels(Panels, false, log);

			VppFpTreeHeader tree = library.FpFunctionTreeHeader;
			Assert.Equal(3, tree.NumNodes);
			Assert.Equal("First line of the driver help.\n\nThird line, after an empty one.",
				((VppFpTreeNodeRoot) tree.TreeNodes[0]).HelpText);
			Assert.Equal("hard_fetch", tree.TreeNodes[2].PanelName);

			VppFpPanel init = library.InitFunction.FpPanel;
			Assert.Equal("Opens a session.", init.HelpText);
			VppFpControl idQuery = VppFpParser.ControlForParameterNumber(2, init);
			Assert.Equal("binary", idQuery.Kind);
			Assert.Equal(new object[] { "No", "Yes" }, idQuery.ItemLabels.ToArray());
			Assert.Equal(new object[] { "VI_FALSE", "VI_TRUE" }, idQuery.ItemValues.ToArray());
			Assert.Equal("The \"session\" handle.", VppFpParser.ControlForParameterNumber(4, init).HelpText);
			Assert.Null(VppFpParser.ControlForParameterNumber(5, init));

			VppFpPanel fetch = library.FunctionNamed("hard_fetch").FpPanel;
			Assert.Equal("Session", VppFpParser.ControlForParameterNumber(1, fetch).Label);
			Assert.Equal(2, fetch.Position);
			Assert.Null(library.CloseFunction.FpPanel);
			Assert.Contains("The panel hard_missing", log.ToString());
		}

		[Fact]
		public void DuplicateControlNamesFailUnlessAllowed()
		{
			string panels = "panel hard_init\ncontrol 1 input \"Name\"\ncontrol 2 binary \"Name\"\n";
			StringWriter log = new StringWriter();

			VxipnpParseFpFileException e = Assert.Throws<VxipnpParseFpFileException>(() => ParsePanels(panels, false, log));
			Assert.Contains("line 3: the panel hard_init has two controls named \"Name\"", e.Message);
			Assert.Contains(e.Message, log.ToString());
			Assert.Equal(2, ParsePanels(panels, true, log).InitFunction.FpPanel.Controls.Count);
		}

		[Theory]
		[InlineData("panel hard_init\ncontrol 1 dial \"Name\"\n", 2)]
		[InlineData("control 1 input \"Name\"\n", 1)]
		[InlineData("panel hard_init\ncontrol 1 input \"A\"\nitem \"x\" 1\n", 3)]
		[InlineData("panel hard_init\ncontrol 1 input \"A\"\ncontrol 1 output \"B\"\n", 3)]
		[InlineData("root \"R\"\nhelp\nnever ended\n", 2)]
		public void MalformedPanelFileFailsNamingTheLine(string panels, int line)
		{
			VxipnpParseFpFileException e = Assert.Throws<VxipnpParseFpFileException>(() =>
				ParsePanels(panels, false, new StringWriter()));
			Assert.Contains(", line " + line + ":", e.Message);
			Assert.EndsWith("hard.fp", e.FileName);
		}
	}
}
