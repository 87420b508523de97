using System;
using System.IO;
using Agilent.TMFramework;
using Agilent.TMFramework.InstrumentDriverInterop.Design;

/// <summary>
/// Generates a .NET wrapper for an instrument driver:
///   GenerateWrapper.exe vxipnp|ivic prefix header.h panels.fp driver_32.dll outputFolder
/// The output folder receives the C# source, the wrapper DLL, its XML doc file and one log per
/// stage (include, fp, translate, compile).
/// </summary>
class Program
{
	static int Main(string[] args)
	{
		if (args.Length != 6 || (args[0] != "vxipnp" && args[0] != "ivic"))
		{
			Console.Error.WriteLine("usage: GenerateWrapper.exe vxipnp|ivic prefix header.h panels.fp driver_32.dll outputFolder");
			return 2;
		}
		string prefix = args[1];
		string output = Directory.CreateDirectory(args[5]).FullName;
		string baseName = Path.Combine(output, prefix + "Wrapper");

		using (StreamWriter incLog = new StreamWriter(baseName + ".include.log"))
		using (StreamWriter fpLog = new StreamWriter(baseName + ".fp.log"))
		using (StreamWriter transLog = new StreamWriter(baseName + ".translate.log"))
		using (StreamWriter compileLog = new StreamWriter(baseName + ".compile.log"))
		{
			int result;
			if (args[0] == "vxipnp")
			{
				VxipnpWrapperGenerator generator = new VxipnpWrapperGenerator(prefix, args[2], args[3], args[4]);
				generator.WrapperProgress += new ProgressUpdateEventHandler(PrintProgress);
				result = generator.GenerateWrapper(baseName + ".cs", null, baseName + ".dll", baseName + ".xml",
					incLog, fpLog, transLog, compileLog);
			}
			else
			{
				IviCWrapperGenerator generator = new IviCWrapperGenerator(prefix, args[2], args[3], args[4]);
				generator.WrapperProgress += new ProgressUpdateEventHandler(PrintProgress);
				result = generator.GenerateWrapper(baseName + ".cs", null, baseName + ".dll", baseName + ".xml",
					incLog, fpLog, transLog, compileLog);
			}
			Console.WriteLine("Compiler result: {0}{1}", result, result == 0 ? ", wrote " + baseName + ".dll" : ", see " + baseName + ".compile.log");
			return result == 0 ? 0 : 1;
		}
	}

	static void PrintProgress(object sender, ProgressUpdateEventArgs e)
	{
		Console.WriteLine("{0,3}% {1}", e.PercentComplete, e.Message);
	}
}
