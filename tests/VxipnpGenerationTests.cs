/*
 * Exercises wrapper generation for the sdmm driver from start to finish. Each test builds a
 * generator from the driver's header, panel file and library and runs GenerateWrapper. It then
 * checks the return code and the files written, and loads the produced assembly by reflection to
 * inspect the generated types and members. A return of 0 means success, the cancellation test
 * expects -1, and the compile-failure test expects any nonzero value. Two tests change
 * process-wide state (current culture, VXIPNPPATH) and restore it in finally blocks.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Agilent.TMFramework.InstrumentDriverInterop.Design;
using Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils;
using Microsoft.CSharp;
using Xunit;

namespace Agilent.TMFramework.InstrumentDriverInterop.Tests
{
	/// <summary>
	/// VxipnpWrapperGenerator on the stand-in driver sdmm.
	/// </summary>
	public class VxipnpGenerationTests
	{
		/// <summary>
		/// Full name of the generated class when the namespace argument is null;
		/// SavedSourceIsWhatWasCompiled passes its own namespace and looks up Saved.Wrappers.Sdmm
		/// instead.
		/// </summary>
		private const string ClassName = "Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers.Sdmm";

		/// <summary>
		/// Passes explicit header, panel and library paths, so no install-tree lookup happens; each
		/// call returns a new generator, so handlers and settings don't carry over between tests.
		/// </summary>
		private static VxipnpWrapperGenerator Sdmm()
		{
			return new VxipnpWrapperGenerator("sdmm", Drivers.Header("sdmm"), Drivers.Panels("sdmm"), Drivers.Dll("sdmm"));
		}

		/// <summary>
		/// Sorted ToString forms of every member declared on the type itself, public or not, static
		/// or instance; sorting makes two assemblies comparable whatever order reflection returns
		/// members in.
		/// </summary>
		private static string[] Signatures(Type type)
		{
			return type.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance
				| BindingFlags.Static | BindingFlags.DeclaredOnly).Select(m => m.ToString()).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void GenerateWrapperWritesSourceAssemblyDocAndStageLogs()
		{
			string dir = Drivers.NewFolder();
			StringWriter inc = new StringWriter(), fp = new StringWriter(), trans = new StringWriter(), compile = new StringWriter();
			// Eight-argument overload: source path, namespace (null for the default), assembly
			// path, XML doc path, then four log writers that the asserts below check for
			// include-file, panel, translation and compile output.
			int result = Sdmm().GenerateWrapper(Path.Combine(dir, "sdmm.cs"), null, Path.Combine(dir, "sdmmLogged.dll"),
				Path.Combine(dir, "sdmm.xml"), inc, fp, trans, compile);

			Assert.Equal(0, result);
			Type sdmm = Assembly.LoadFrom(Path.Combine(dir, "sdmmLogged.dll")).GetType(ClassName);
			Assert.True(sdmm.IsSubclassOf(typeof(VxipnpDriver)));
			// Each listed driver function must yield a public method plus a non-public
			// Raw-prefixed counterpart, found with either instance or static binding.
			foreach (string name in new string[] { "Reset", "SelfTest", "ErrorQuery", "ErrorMessage", "RevisionQuery",
				"Configure", "ConfigureRange", "Read", "FetchWaveform", "ReadDisplay", "SimulateInput" })
			{
				Assert.NotNull(sdmm.GetMethod(name));
				Assert.NotNull(sdmm.GetMethod("Raw" + name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static));
			}
			// SimulateInput is static, so it can be invoked without an open session, as the
			// runtime tests do.
			Assert.True(sdmm.GetMethod("SimulateInput").IsStatic);
			// An output text buffer parameter maps to StringBuilder, while ErrorQuery's second
			// parameter maps to a by-ref string.
			Assert.Equal(typeof(StringBuilder), sdmm.GetMethod("ReadDisplay").GetParameters()[0].ParameterType);
			Assert.Equal(typeof(string).MakeByRefType(), sdmm.GetMethod("ErrorQuery").GetParameters()[1].ParameterType);
			// A ring control becomes a nested enum whose values come from the driver rather than
			// from member position: ACVolts is second in order but parses to 2.
			Type function = sdmm.GetNestedType("MeasurementFunction");
			Assert.Equal(new[] { "DCVolts", "ACVolts", "DCCurrent" }, Enum.GetNames(function));
			Assert.Equal(2, (int) Enum.Parse(function, "ACVolts"));
			Assert.Equal(function, sdmm.GetMethod("Configure").GetParameters()[0].ParameterType);
			Assert.Contains("Selects what the instrument measures", File.ReadAllText(Path.Combine(dir, "sdmm.xml")));

			// The include log counts each function's parameters, the panel log counts panels, the
			// translation log lists enums with member counts, and a clean build leaves the compile
			// log empty.
			Assert.Contains("sdmm_fetch_waveform: 4 parameters", inc.ToString());
			Assert.Contains("13 panels", fp.ToString());
			Assert.Contains("The enumeration Range (4 members)", trans.ToString());
			Assert.Equal("", compile.ToString());
		}

		[Fact]
		public void SavedSourceIsWhatWasCompiled()
		{
			string dir = Drivers.NewFolder();
			// Four-argument overload with a custom namespace and a null doc path; the saved
			// sdmm.cs is then compiled separately.
			Assert.Equal(0, Sdmm().GenerateWrapper(Path.Combine(dir, "sdmm.cs"), "Saved.Wrappers",
				Path.Combine(dir, "sdmmSaved.dll"), null));

			CompilerParameters parameters = new CompilerParameters();
			parameters.OutputAssembly = Path.Combine(dir, "sdmmRecompiled.dll");
			// The generated source needs the driver base class assembly and the VisaUtil assembly
			// as references, or recompiling it fails.
			parameters.ReferencedAssemblies.Add(typeof(VxipnpDriver).Assembly.Location);
			parameters.ReferencedAssemblies.Add(typeof(Agilent.TMFramework.InstrumentIO.VisaUtil).Assembly.Location);
			CompilerResults recompiled = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, Path.Combine(dir, "sdmm.cs"));

			// Matching signature lists show that the saved source declares the same members as the
			// assembly the generator built.
			Assert.Equal(0, recompiled.NativeCompilerReturnValue);
			Assert.Equal(Signatures(Assembly.LoadFrom(Path.Combine(dir, "sdmmSaved.dll")).GetType("Saved.Wrappers.Sdmm")),
				Signatures(Assembly.LoadFrom(parameters.OutputAssembly).GetType("Saved.Wrappers.Sdmm")));
		}

		[Fact]
		public void ProgressRisesAndCancellingFromAHandlerStopsGeneration()
		{
			string dir = Drivers.NewFolder();
			VxipnpWrapperGenerator generator = Sdmm();
			ArrayList percents = new ArrayList();
			// Records every progress report; each one must carry a non-empty message and the
			// generator itself as sender.
			generator.WrapperProgress += delegate(object sender, ProgressUpdateEventArgs e)
			{
				Assert.Same(generator, sender);
				Assert.NotEqual("", e.Message);
				percents.Add(e.PercentComplete);
			};
			Assert.Equal(0, generator.GenerateWrapper(Path.Combine(dir, "a.cs"), null, Path.Combine(dir, "sdmmProgress.dll"), null));
			// A full run reports exactly these eight rising percentages.
			Assert.Equal(new object[] { 5, 20, 40, 60, 70, 75, 85, 95 }, percents.ToArray());

			VxipnpWrapperGenerator cancelled = Sdmm();
			cancelled.WrapperProgress += delegate(object sender, ProgressUpdateEventArgs e)
			{
				// Cancelling from inside the handler at the 40 percent report stops generation
				// before the assembly is written, so the call returns -1 and no DLL exists.
				if (e.PercentComplete == 40)
					cancelled.CancelWrapperGeneration();
			};
			Assert.Equal(-1, cancelled.GenerateWrapper(null, null, Path.Combine(dir, "sdmmCancelled.dll"), null));
			Assert.False(File.Exists(Path.Combine(dir, "sdmmCancelled.dll")));
		}

		[Fact]
		public void GenerateXmlDocCommentsFalseWritesNoDocFile()
		{
			string dir = Drivers.NewFolder();
			VxipnpWrapperGenerator generator = Sdmm();
			// With doc generation off, the doc path given to GenerateWrapper is ignored, and the
			// property still reads false after the run.
			generator.GenerateXmlDocComments = false;

			Assert.Equal(0, generator.GenerateWrapper(null, null, Path.Combine(dir, "sdmmNoDoc.dll"), Path.Combine(dir, "sdmm.xml")));

			Assert.True(File.Exists(Path.Combine(dir, "sdmmNoDoc.dll")));
			Assert.False(File.Exists(Path.Combine(dir, "sdmm.xml")));
			Assert.False(generator.GenerateXmlDocComments);
		}

		[Fact]
		public void RealRingValuesKeepTheirFractionUnderACommaDecimalCulture()
		{
			string dir = Drivers.NewFolder();
			CultureInfo culture = CultureInfo.CurrentCulture;
			// Under German culture 0.1 formats as 0,1; the generated source must still contain
			// 0.1D to compile. The finally block restores the culture even if generation throws.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal(0, Sdmm().GenerateWrapper(Path.Combine(dir, "sdmm.cs"), null, Path.Combine(dir, "sdmmDe.dll"), null));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Contains("0.1D,", File.ReadAllText(Path.Combine(dir, "sdmm.cs")));
		}

		[Fact]
		public void LibDirsWithASpaceCompiles()
		{
			string dir = Drivers.NewFolder();
			VxipnpWrapperGenerator generator = Sdmm();
			// A library directory whose path contains a space must still be passed to the compiler
			// without breaking the build.
			generator.LibDirs = Directory.CreateDirectory(Path.Combine(dir, "lib dir")).FullName;

			Assert.Equal(0, generator.GenerateWrapper(null, null, Path.Combine(dir, "sdmmLib.dll"), null));
		}

		[Fact]
		public void SigningConstructorStrongNamesTheWrapper()
		{
			string dir = Drivers.NewFolder();
			string keyFile = Path.Combine(dir, "key.snk");
			// Writes a new 1024-bit RSA key pair in CSP blob form; the six-argument constructor
			// takes that key file path.
			File.WriteAllBytes(keyFile, new RSACryptoServiceProvider(1024).ExportCspBlob(true));

			VxipnpWrapperGenerator generator = new VxipnpWrapperGenerator("sdmm", Drivers.Header("sdmm"),
				Drivers.Panels("sdmm"), Drivers.Dll("sdmm"), keyFile, false);
			Assert.Equal(0, generator.GenerateWrapper(null, null, Path.Combine(dir, "sdmmSigned.dll"), null));

			// An 8-byte public key token shows the output assembly was strong-named; an empty key
			// file path is rejected with ArgumentNullException.
			Assert.Equal(8, AssemblyName.GetAssemblyName(Path.Combine(dir, "sdmmSigned.dll")).GetPublicKeyToken().Length);
			Assert.Throws<ArgumentNullException>(() => new VxipnpWrapperGenerator("sdmm", Drivers.Header("sdmm"),
				Drivers.Panels("sdmm"), Drivers.Dll("sdmm"), "", false));
		}

		[Fact]
		public void PrefixConstructorFindsTheDriverInTheInstallTreeAndWritesTheDefaultWrapper()
		{
			// Builds an install tree under a new root: header and panel file in WinNT/sdmm,
			// visatype.h in WinNT, and the library as sdmm_32.dll in WinNT/Bin; the one-argument
			// constructor finds them through VXIPNPPATH.
			string root = Drivers.NewFolder();
			Directory.CreateDirectory(Path.Combine(root, "WinNT/sdmm"));
			Directory.CreateDirectory(Path.Combine(root, "WinNT/Bin"));
			File.Copy(Drivers.Header("sdmm"), Path.Combine(root, "WinNT/sdmm/sdmm.h"));
			File.Copy(Path.Combine(Drivers.Stubs, "visatype.h"), Path.Combine(root, "WinNT/visatype.h"));
			File.Copy(Drivers.Panels("sdmm"), Path.Combine(root, "WinNT/sdmm/sdmm.fp"));
			File.Copy(Drivers.Dll("sdmm"), Path.Combine(root, "WinNT/Bin/sdmm_32.dll"));
			// The default output is sdmmWrapper.dll in the user wrapper install dir with an .xml
			// beside it; deleting it first means the later existence checks pass only if this run
			// wrote it.
			string wrapper = Path.Combine(VxipnpWrapperUtils.UserCreatedWrapperInstallDir, "sdmmWrapper.dll");
			File.Delete(wrapper);

			Environment.SetEnvironmentVariable("VXIPNPPATH", root);
			try
			{
				Assert.Equal(0, new VxipnpWrapperGenerator("sdmm").GenerateWrapper());
			}
			finally
			{
				// Setting the variable to null removes it from the process environment.
				Environment.SetEnvironmentVariable("VXIPNPPATH", null);
			}
			Assert.True(File.Exists(wrapper));
			Assert.True(File.Exists(Path.ChangeExtension(wrapper, ".xml")));
		}

		[Fact]
		public void HeaderWithoutInitFunctionThrowsAndLogsWhy()
		{
			string dir = Drivers.NewFolder();
			string header = Path.Combine(dir, "sdmm.h");
			// Renaming sdmm_init to sdmm_open leaves the header without an init function, while
			// the panel file still names sdmm_init, so the panel log still reports it.
			File.WriteAllText(header, File.ReadAllText(Drivers.Header("sdmm")).Replace("sdmm_init", "sdmm_open"));
			StringWriter inc = new StringWriter(), fp = new StringWriter();

			VxipnpParseIncludeFileException e = Assert.Throws<VxipnpParseIncludeFileException>(() =>
				new VxipnpWrapperGenerator("sdmm", header, Drivers.Panels("sdmm"), Drivers.Dll("sdmm")).GenerateWrapper(
					null, null, Path.Combine(dir, "x.dll"), null, inc, fp, TextWriter.Null, TextWriter.Null));

			// The exception names the header file, and its message also appears in the include
			// log.
			Assert.Equal(header, e.FileName);
			Assert.Contains("no init function", e.Message);
			Assert.Contains(e.Message, inc.ToString());
			Assert.Contains("The panel sdmm_init", fp.ToString());
		}

		[Fact]
		public void CompilerErrorsGoToTheCompileLog()
		{
			StringWriter compile = new StringWriter();
			// An output path inside folders that don't exist makes the compile step fail;
			// GenerateWrapper then returns nonzero rather than throwing and writes the compiler's
			// errors to the compile log.
			string dll = Path.Combine(Drivers.NewFolder(), "missing", "folder", "sdmmNowhere.dll");

			int result = Sdmm().GenerateWrapper(null, null, dll, null, TextWriter.Null, TextWriter.Null, TextWriter.Null, compile);

			Assert.NotEqual(0, result);
			Assert.Contains("error", compile.ToString());
		}
	}
}
