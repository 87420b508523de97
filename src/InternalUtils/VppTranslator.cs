using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.CSharp;
using Agilent.TMFramework.InternalUtils.CodeGen;

namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// Checks a parsed driver and gives its class, functions, parameters and ring controls .NET
	/// names.
	/// </summary>
	internal sealed class VppTranslator
	{
		private static readonly CodeDomProvider s_csharp = new CSharpCodeProvider();

		/// <summary>
		/// Names the generated class takes from its base class or uses unqualified in its code.
		/// </summary>
		private static readonly string[] s_reservedNames = {
			"Dispose", "Finalize", "GetType", "ToString", "Equals", "GetHashCode", "MemberwiseClone",
			"VerifyObjectState", "GenerateErrorMessage", "SetViSessionHandle", "SetLastStatusCode",
			"ViSessionHandle", "LastStatusCode", "ResourceName", "IdQueryOnInit", "ResetOnInit",
			"OptionString", "Rm", "VisaUtil", "VisaConstants", "String", "Convert", "StringBuilder",
			"m_disposed" };

		private VppTranslator()
		{
		}

		/// <summary>
		/// The class name: the prefix with its first letter upper case and the rest lower case,
		/// e.g. Agilent34401A becomes Agilent34401a.
		/// </summary>
		internal static void TranslatePrefixToDotNet(VppLibrary library, TextWriter log)
		{
			string name = MakeIdentifier(library.BestPrefix);
			library.TranslatedPrefix = Char.ToUpper(name[0], CultureInfo.InvariantCulture)
				+ name.Substring(1).ToLower(CultureInfo.InvariantCulture);
			log.WriteLine(Message("Trans_ClassName", library.BestPrefix, library.TranslatedPrefix));
		}

		/// <summary>
		/// Every header function needs a panel with a control for each parameter; one without is
		/// excluded and logged, or, when throwOnMismatch, throws. Panels out of the header's order
		/// are logged, or throw when throwOnMismatch.
		/// </summary>
		internal static void VerifyVppRequirements(VppLibrary library, TextWriter log, bool throwOnMismatch)
		{
			int lastPosition = -1;
			foreach (VppFunction func in library.VppFunctions)
			{
				VppFpPanel panel = func.FpPanel;
				if (panel == null)
				{
					Report(log, throwOnMismatch, Message("Trans_NoPanel", func.OriginalFunctionName));
					func.IncludeInTarget = false;
					continue;
				}

				for (int position = 1; position <= func.NumParameters; position++)
				{
					if (VppFpParser.ControlForParameterNumber(position, panel) == null)
					{
						Report(log, throwOnMismatch, Message("Trans_NoControl", func.OriginalFunctionName, position));
						func.IncludeInTarget = false;
						break;
					}
				}

				if (panel.Position < lastPosition)
					Report(log, throwOnMismatch, Message("Trans_PanelOrder", func.OriginalFunctionName));
				lastPosition = panel.Position;
			}
		}

		/// <summary>
		/// VerifyVppRequirements, and the IVI-C rule: init, close and error_message exist, with
		/// their fixed parameter types in their fixed order.
		/// </summary>
		/// <exception cref="VxipnpTranslateException">One of them is missing or differs.</exception>
		internal static void VerifyIviCRequirements(VppLibrary library, TextWriter log, bool throwOnMismatch)
		{
			VerifyVppRequirements(library, log, throwOnMismatch);

			VerifyFixedFunction(library, library.InitFunction, "init", log, VppParameterType.ViString,
				VppParameterType.ViBoolean, VppParameterType.ViBoolean, VppParameterType.ViSessionHandlePointer);
			VerifyFixedFunction(library, library.CloseFunction, "close", log, VppParameterType.ViSessionHandle);
			VerifyFixedFunction(library, library.ErrorMessageFunction, "error_message", log,
				VppParameterType.ViSessionHandle, VppParameterType.VisaStatus, VppParameterType.ViStringOut);
		}

		private static void VerifyFixedFunction(VppLibrary library, VppFunction func, string name,
			TextWriter log, params VppParameterType[] types)
		{
			bool valid = func != null && func.IncludeInTarget && func.NumParameters == types.Length;
			for (int ndx = 0; valid && ndx < types.Length; ndx++)
			{
				VppParameterType type = ((VppParameter) func.VppParameters[ndx]).OriginalType;
				valid = VppParameter.TypeForVppParameterType(type) == VppParameter.TypeForVppParameterType(types[ndx])
					&& VppParameter.FieldDirectionForVppParameterType(type) == VppParameter.FieldDirectionForVppParameterType(types[ndx]);
			}
			if (!valid)
			{
				string[] typeNames = new string[types.Length];
				for (int ndx = 0; ndx < types.Length; ndx++)
					typeNames[ndx] = types[ndx].ToString();
				Report(log, true, Message("Trans_IviCFunctionInvalid", library.FileNamePrefix + "_" + name,
					String.Join(", ", typeNames)));
			}
		}

		/// <summary>
		/// Method names: the C name without its prefix, in Pascal case (prefix_self_test becomes
		/// SelfTest, prefix_configMeas ConfigMeas), unique.
		/// </summary>
		internal static void TranslateFunctionNameToDotNet(VppLibrary library, TextWriter log)
		{
			StringDictionary used = new StringDictionary();
			string prefix = library.FileNamePrefix + "_";
			foreach (VppFunction func in library.VppFunctions)
			{
				string name = func.OriginalFunctionName;
				if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
					name = name.Substring(prefix.Length);
				func.TranslatedFunctionName = Unique(PascalIdentifier(name), used);
				log.WriteLine(Message("Trans_FunctionName", func.OriginalFunctionName, func.TranslatedFunctionName));
			}
		}

		/// <summary>
		/// Parameter names: valid C# identifiers, unique within their function.
		/// </summary>
		internal static void TranslateParameterNamesToDotNet(VppLibrary library, TextWriter log)
		{
			foreach (VppFunction func in library.VppFunctions)
			{
				StringDictionary used = new StringDictionary();
				foreach (VppParameter parm in func.VppParameters)
					Rename(parm, Unique(MakeIdentifier(parm.TranslatedName), used), func, log);
			}
		}

		/// <summary>
		/// Renames what would not compile in the generated class: methods named like the class
		/// or like what it takes from its base class, and parameters named with a C# keyword or a
		/// name the generated code uses.
		/// </summary>
		internal static void ResolveIdentifierConflicts(VppLibrary library, TextWriter log)
		{
			StringDictionary functionNames = new StringDictionary();
			foreach (VppFunction func in library.VppFunctions)
				functionNames[func.TranslatedFunctionName] = "";

			foreach (VppFunction func in library.VppFunctions)
			{
				string name = func.TranslatedFunctionName;
				if (name == library.TranslatedPrefix || Array.IndexOf(s_reservedNames, name) >= 0)
				{
					func.TranslatedFunctionName = Unique(name + "Function", functionNames);
					log.WriteLine(Message("Trans_Renamed", func.OriginalFunctionName, name, func.TranslatedFunctionName));
				}

				StringDictionary parmNames = new StringDictionary();
				foreach (VppParameter parm in func.VppParameters)
					parmNames[parm.TranslatedName] = "";
				foreach (VppParameter parm in func.VppParameters)
				{
					name = parm.TranslatedName;
					if (!s_csharp.IsValidIdentifier(name) || Array.IndexOf(s_reservedNames, name) >= 0)
						Rename(parm, Unique(name + "Value", parmNames), func, log);
				}
			}
		}

		/// <summary>
		/// Makes an enumeration (VppEnum) of each ring or binary control whose parameter is a
		/// ViInt16, ViInt32, ViReal64 or ViString of an included function that does not override
		/// a base class method: labels become member names, #define names their values, and the
		/// values are mapped through a table when they are not all integers or the parameter is
		/// a string. Enumeration names do not clash with the class's identifiers.
		/// </summary>
		internal static void TranslateIncludeDefinesToEnums(VppLibrary library, TextWriter log)
		{
			library.VppEnums.Clear();

			StringDictionary names = new StringDictionary();
			names[library.TranslatedPrefix] = "";
			foreach (string reserved in s_reservedNames)
				names[reserved] = "";
			foreach (VppFunction func in library.VppFunctions)
			{
				names[func.TranslatedFunctionName] = "";
				names["Raw" + func.TranslatedFunctionName] = "";
			}

			foreach (VppFunction func in library.VppFunctions)
			{
				// An override keeps the base class method's parameter types.
				if (!func.IncludeInTarget || func.FpPanel == null
					|| typeof(IviCDriver).GetMember(func.TranslatedFunctionName).Length > 0)
					continue;

				for (int ndx = 0; ndx < func.NumParameters; ndx++)
				{
					VppParameter parm = (VppParameter) func.VppParameters[ndx];
					parm.PublicEnum = null;
					VppFpControl control = VppFpParser.ControlForParameterNumber(ndx + 1, func.FpPanel);
					VppParameterType type = parm.TranslatedType;
					bool isInteger = type == VppParameterType.ViInt16 || type == VppParameterType.ViInt32;
					if (control == null || control.ItemLabels.Count == 0
						|| !(isInteger || type == VppParameterType.ViReal64 || type == VppParameterType.ViString))
						continue;

					VppEnum theEnum = CreateEnum(library, func, control, type, names, log);
					if (theEnum != null)
					{
						library.VppEnums.Add(theEnum);
						parm.PublicEnum = theEnum;
						log.WriteLine(Message("Trans_EnumCreated", theEnum.Name, func.OriginalFunctionName,
							parm.TranslatedName, theEnum.Labels.Length));
					}
				}
			}
		}

		private static VppEnum CreateEnum(VppLibrary library, VppFunction func, VppFpControl control,
			VppParameterType type, StringDictionary names, TextWriter log)
		{
			int count = control.ItemLabels.Count;
			string[] values = new string[count];
			bool mapValues = type == VppParameterType.ViString;
			for (int ndx = 0; ndx < count; ndx++)
			{
				values[ndx] = ResolveValue((string) control.ItemValues[ndx], library.Defines);
				int integer;
				if (values[ndx] == null)
				{
					log.WriteLine(Message("Trans_EnumValueUnknown", func.OriginalFunctionName, control.Label,
						control.ItemValues[ndx]));
					return null;
				}
				if (!Int32.TryParse(values[ndx], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
					mapValues = true;
			}
			if (mapValues && type != VppParameterType.ViReal64 && type != VppParameterType.ViString)
			{
				log.WriteLine(Message("Trans_EnumValueNotInteger", func.OriginalFunctionName, control.Label));
				return null;
			}

			string[] originalLabels = (string[]) control.ItemLabels.ToArray(typeof(string));
			string[] labels = new string[count];
			StringDictionary used = new StringDictionary();
			for (int ndx = 0; ndx < count; ndx++)
				labels[ndx] = Unique(PascalIdentifier(originalLabels[ndx]), used);

			return new VppEnum(Unique(PascalIdentifier(control.Label), names), labels, originalLabels,
				values, control.HelpText, mapValues, type);
		}

		/// <summary>
		/// A ring item's value: a number, a quoted string (returned without its quotes) or a
		/// #define name, resolved through the header's defines; null when it is none of these.
		/// </summary>
		private static string ResolveValue(string written, Hashtable defines)
		{
			string value = IncludeFileParser.NormalizeValue(written);
			for (int depth = 0; depth < 16 && defines.ContainsKey(value); depth++)
				value = (string) defines[value];

			if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"')
				return value.Substring(1, value.Length - 2);
			double number;
			return Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? value : null;
		}

		private static void Rename(VppParameter parm, string name, VppFunction func, TextWriter log)
		{
			if (name != parm.TranslatedName)
				log.WriteLine(Message("Trans_Renamed", func.OriginalFunctionName, parm.TranslatedName, name));
			parm.TranslatedName = name;
		}

		private static void Report(TextWriter log, bool throwException, string message)
		{
			log.WriteLine(message);
			if (throwException)
				throw new VxipnpTranslateException(message);
		}

		private static string Message(string resxName, params object[] args)
		{
			return String.Format(VppParameter.Rm.GetString(resxName), args);
		}

		/// <summary>
		/// name, or a name made unique with a number when used already has it; the result is
		/// added to used.
		/// </summary>
		private static string Unique(string name, StringDictionary used)
		{
			if (used.ContainsKey(name))
				return CodeDomUtils.CreateUniqueIdentifier(name, used);
			used.Add(name, "");
			return name;
		}

		/// <summary>
		/// The words of text, each with its first letter upper case, joined into an identifier;
		/// two numbers stay apart ("4 1/2 Digits" becomes _4_1_2Digits).
		/// </summary>
		private static string PascalIdentifier(string text)
		{
			StringBuilder name = new StringBuilder();
			foreach (string word in Regex.Split(text, "[^A-Za-z0-9]+"))
			{
				if (word.Length == 0)
					continue;
				if (name.Length > 0 && Char.IsDigit(word[0]) && Char.IsDigit(name[name.Length - 1]))
					name.Append('_');
				name.Append(Char.ToUpper(word[0], CultureInfo.InvariantCulture)).Append(word.Substring(1));
			}
			return MakeIdentifier(name.ToString());
		}

		/// <summary>
		/// text with every character that cannot be in an identifier replaced by '_', and a '_'
		/// before a leading digit.
		/// </summary>
		private static string MakeIdentifier(string text)
		{
			string name = Regex.Replace(text, "[^A-Za-z0-9_]", "_");
			if (name.Length == 0 || Char.IsDigit(name[0]))
				name = "_" + name;
			return name;
		}
	}
}
