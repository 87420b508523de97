using System;
using System.IO;
using System.Reflection;
using Agilent.TMFramework.InstrumentDriverInterop.Design;
using Xunit;

// Tests change process-wide state (environment variables, the stand-in drivers' instruments).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.TMFramework.InstrumentDriverInterop.Tests
{
	/// <summary>
	/// The stand-in drivers of stubs/ (built by the Makefile), and wrappers generated from them.
	/// </summary>
	internal static class Drivers
	{
		internal static readonly string Stubs = FindStubs();

		private static string FindStubs()
		{
			string dir = Path.GetDirectoryName(new Uri(typeof(Drivers).Assembly.CodeBase).LocalPath);
			while (!Directory.Exists(Path.Combine(dir, "stubs")))
				dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, "stubs");
		}

		internal static string Header(string prefix) { return Path.Combine(Stubs, prefix, prefix + ".h"); }
		internal static string Panels(string prefix) { return Path.Combine(Stubs, prefix, prefix + ".fp"); }
		internal static string Dll(string prefix) { return Path.Combine(Stubs, "bin", prefix + "_32.dll"); }

		/// <summary>A new empty folder.</summary>
		internal static string NewFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "wrapgen-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		private static Assembly s_sdmm;
		private static Assembly s_spsu;

		/// <summary>The wrapper of the stand-in VXIplug&amp;play driver, generated once.</summary>
		internal static Assembly SdmmWrapper
		{
			get { return s_sdmm ?? (s_sdmm = Generate("sdmm", false)); }
		}

		/// <summary>The wrapper of the stand-in IVI-C driver, generated once.</summary>
		internal static Assembly SpsuWrapper
		{
			get { return s_spsu ?? (s_spsu = Generate("spsu", true)); }
		}

		/// <summary>
		/// Generates a wrapper with the facade, beside a copy of the driver library, and loads it.
		/// </summary>
		private static Assembly Generate(string prefix, bool iviC)
		{
			string dir = NewFolder();
			string dll = Path.Combine(dir, prefix + "Wrapper.dll");
			int result = iviC
				? new IviCWrapperGenerator(prefix, Header(prefix), Panels(prefix), Dll(prefix)).GenerateWrapper(null, null, dll, null)
				: new VxipnpWrapperGenerator(prefix, Header(prefix), Panels(prefix), Dll(prefix)).GenerateWrapper(null, null, dll, null);
			Assert.Equal(0, result);
			File.Copy(Dll(prefix), Path.Combine(dir, prefix + "_32.dll"));
			return Assembly.LoadFrom(dll);
		}
	}
}
