using System;
using System.Collections;
using System.IO;

namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// Everything known of one instrument driver: its files, the functions and constants of its
	/// header, its function panels and the enumerations made from them.
	/// </summary>
	internal class VppLibrary
	{
		private VppDriverType m_driverType;
		private string m_fileNamePrefix;
		private string m_translatedPrefix;
		private string m_includeFileName;
		private string m_fpFileName;
		private string m_dllFileName;
		private ArrayList m_vppFunctions = new ArrayList();
		private ArrayList m_vppEnums = new ArrayList();
		private Hashtable m_defines = new Hashtable();
		private VppFpTreeHeader m_fpFunctionTreeHeader = new VppFpTreeHeader(new VppFpTreeNode[0]);
		private bool m_selfTestFunctionHasViPInt32;

		/// <summary>
		/// Finds the driver's files in the driver install tree. This machine has no registry, so
		/// the tree's root is the environment variable VXIPNPPATH (VXIplug&amp;play:
		/// WinNT/&lt;prefix&gt;/&lt;prefix&gt;.h and .fp, WinNT/Bin/&lt;prefix&gt;_32.dll) or
		/// IVIROOTDIR (IVI-C: Include/&lt;prefix&gt;.h, Drivers/&lt;prefix&gt;/&lt;prefix&gt;.fp,
		/// Bin/&lt;prefix&gt;_32.dll).
		/// </summary>
		/// <exception cref="System.ArgumentNullException">fileNamePrefix is null.</exception>
		/// <exception cref="System.ArgumentException">The header or the DLL is missing.</exception>
		/// <exception cref="System.IO.FileNotFoundException">The .fp file is missing.</exception>
		/// <exception cref="System.InvalidOperationException">The root variable is not set.</exception>
		internal VppLibrary(VppDriverType driverType, string fileNamePrefix)
		{
			if (fileNamePrefix == null)
				throw new ArgumentNullException("fileNamePrefix");

			bool iviC = driverType == VppDriverType.IviC;
			string variable = iviC ? "IVIROOTDIR" : "VXIPNPPATH";
			string root = Environment.GetEnvironmentVariable(variable);
			if (root == null || root.Length == 0)
				throw new InvalidOperationException(String.Format(
					VppParameter.Rm.GetString("Lib_InstallPathNotSet"), variable));

			if (!iviC)
				root = Path.Combine(root, "WinNT");
			string includeFile = iviC ? Path.Combine(Path.Combine(root, "Include"), fileNamePrefix + ".h")
				: Path.Combine(Path.Combine(root, fileNamePrefix), fileNamePrefix + ".h");
			string fpFile = iviC ? Path.Combine(Path.Combine(Path.Combine(root, "Drivers"), fileNamePrefix), fileNamePrefix + ".fp")
				: Path.ChangeExtension(includeFile, ".fp");
			string dllFile = Path.Combine(Path.Combine(root, "Bin"), fileNamePrefix + "_32.dll");

			if (!File.Exists(includeFile) || !File.Exists(dllFile))
				throw new ArgumentException(String.Format(VppParameter.Rm.GetString("Lib_DriverFilesMissing"),
					fileNamePrefix, includeFile, dllFile), "fileNamePrefix");
			if (!File.Exists(fpFile))
				throw new FileNotFoundException(String.Format(VppParameter.Rm.GetString("Lib_FpFileMissing"),
					fileNamePrefix, fpFile), fpFile);

			m_driverType = driverType;
			m_fileNamePrefix = fileNamePrefix;
			m_includeFileName = includeFile;
			m_fpFileName = fpFile;
			m_dllFileName = dllFile;
		}

		/// <summary>
		/// Keeps the given driver files.
		/// </summary>
		internal VppLibrary(VppDriverType driverType, string prefix, string includeFileName,
			string fpFileName, string dllFileName)
		{
			m_driverType = driverType;
			m_fileNamePrefix = prefix;
			m_includeFileName = includeFileName;
			m_fpFileName = fpFileName;
			m_dllFileName = dllFileName;
		}

		internal VppDriverType DriverType
		{
			get { return m_driverType; }
			set { m_driverType = value; }
		}

		/// <summary>
		/// The prefix of the driver's file and function names.
		/// </summary>
		internal string FileNamePrefix
		{
			get { return m_fileNamePrefix; }
		}

		/// <summary>
		/// The prefix as the header spells it in the init function's name, else FileNamePrefix.
		/// </summary>
		internal string BestPrefix
		{
			get
			{
				VppFunction init = InitFunction;
				if (init == null)
					return m_fileNamePrefix;
				return init.OriginalFunctionName.Substring(0, m_fileNamePrefix.Length);
			}
		}

		/// <summary>
		/// The wrapper's class name; set by the translator.
		/// </summary>
		internal string TranslatedPrefix
		{
			get { return m_translatedPrefix; }
			set { m_translatedPrefix = value; }
		}

		internal string IncludeFileName { get { return m_includeFileName; } }
		internal string FpFileName { get { return m_fpFileName; } }
		internal string DllFileName { get { return m_dllFileName; } }

		/// <summary>
		/// The header's functions (VppFunction), in the header's order.
		/// </summary>
		internal ArrayList VppFunctions { get { return m_vppFunctions; } }

		/// <summary>
		/// The enumerations (VppEnum) made from ring and binary controls.
		/// </summary>
		internal ArrayList VppEnums { get { return m_vppEnums; } }

		/// <summary>
		/// The header's #define constants: name to value (a number in decimal, else the text as
		/// written, a string with its quotes).
		/// </summary>
		internal Hashtable Defines { get { return m_defines; } }

		/// <summary>
		/// The function tree of the .fp file.
		/// </summary>
		internal VppFpTreeHeader FpFunctionTreeHeader
		{
			get { return m_fpFunctionTreeHeader; }
			set { m_fpFunctionTreeHeader = value; }
		}

		/// <summary>
		/// Set when self_test takes a ViInt32* where the specification has a ViInt16*.
		/// </summary>
		internal bool SelfTestFunctionHasViPInt32
		{
			get { return m_selfTestFunctionHasViPInt32; }
			set { m_selfTestFunctionHasViPInt32 = value; }
		}

		/// <summary>
		/// The header's function "&lt;prefix&gt;_&lt;name&gt;" (any case), or null.
		/// </summary>
		private VppFunction FindFunction(string name)
		{
			return FunctionNamed(m_fileNamePrefix + "_" + name);
		}

		/// <summary>
		/// The header's function of the C name cName (any case), or null.
		/// </summary>
		internal VppFunction FunctionNamed(string cName)
		{
			foreach (VppFunction func in m_vppFunctions)
			{
				if (String.Compare(func.OriginalFunctionName, cName, StringComparison.OrdinalIgnoreCase) == 0)
					return func;
			}
			return null;
		}

		internal VppFunction InitFunction { get { return FindFunction("init"); } }
		internal VppFunction InitWithOptionsFunction { get { return FindFunction("InitWithOptions"); } }
		internal VppFunction CloseFunction { get { return FindFunction("close"); } }
		internal VppFunction ResetFunction { get { return FindFunction("reset"); } }
		internal VppFunction SelfTestFunction { get { return FindFunction("self_test"); } }
		internal VppFunction ErrorQueryFunction { get { return FindFunction("error_query"); } }
		internal VppFunction ErrorMessageFunction { get { return FindFunction("error_message"); } }
		internal VppFunction RevisionQueryFunction { get { return FindFunction("revision_query"); } }
		internal VppFunction ClearErrorFunction { get { return FindFunction("ClearError"); } }
		internal VppFunction ClearInterchangeWarningsFunction { get { return FindFunction("ClearInterchangeWarnings"); } }
		internal VppFunction DisableFunction { get { return FindFunction("Disable"); } }
		internal VppFunction GetAttributeViBooleanFunction { get { return FindFunction("GetAttributeViBoolean"); } }
		internal VppFunction GetAttributeViInt32Function { get { return FindFunction("GetAttributeViInt32"); } }
		internal VppFunction GetAttributeViReal64Function { get { return FindFunction("GetAttributeViReal64"); } }
		internal VppFunction GetAttributeViSessionFunction { get { return FindFunction("GetAttributeViSession"); } }
		internal VppFunction GetAttributeViStringFunction { get { return FindFunction("GetAttributeViString"); } }
		internal VppFunction GetErrorFunction { get { return FindFunction("GetError"); } }
		internal VppFunction GetNextCoercionRecordFunction { get { return FindFunction("GetNextCoercionRecord"); } }
		internal VppFunction GetNextInterchangeWarningFunction { get { return FindFunction("GetNextInterchangeWarning"); } }
		internal VppFunction GetSpecificDriverCHandleFunction { get { return FindFunction("GetSpecificDriverCHandle"); } }
		internal VppFunction GetSpecificDriverIUnknownPtrFunction { get { return FindFunction("GetSpecificDriverIUnknownPtr"); } }
		internal VppFunction InvalidateAllAttributesFunction { get { return FindFunction("InvalidateAllAttributes"); } }
		internal VppFunction LockSessionFunction { get { return FindFunction("LockSession"); } }
		internal VppFunction ResetInterchangeCheckFunction { get { return FindFunction("ResetInterchangeCheck"); } }
		internal VppFunction ResetWithDefaultsFunction { get { return FindFunction("ResetWithDefaults"); } }
		internal VppFunction SetAttributeViBooleanFunction { get { return FindFunction("SetAttributeViBoolean"); } }
		internal VppFunction SetAttributeViInt32Function { get { return FindFunction("SetAttributeViInt32"); } }
		internal VppFunction SetAttributeViReal64Function { get { return FindFunction("SetAttributeViReal64"); } }
		internal VppFunction SetAttributeViSessionFunction { get { return FindFunction("SetAttributeViSession"); } }
		internal VppFunction SetAttributeViStringFunction { get { return FindFunction("SetAttributeViString"); } }
		internal VppFunction UnlockSessionFunction { get { return FindFunction("UnlockSession"); } }
	}
}
