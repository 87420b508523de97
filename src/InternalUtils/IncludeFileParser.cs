using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text.RegularExpressions;

namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// Reads a driver's C header: its function prototypes
	/// (<c>ViStatus _VI_FUNC prefix_name (type name, ...);</c>) and its <c>#define</c> constants.
	/// </summary>
	internal sealed class IncludeFileParser
	{
		private static readonly Regex s_comment = new Regex(@"/\*.*?\*/|//[^\n]*", RegexOptions.Singleline);
		private static readonly Regex s_define = new Regex(@"^#\s*define\s+(\w+)\s+(.+)$");
		private static readonly Regex s_prototype = new Regex(
			@"\bViStatus\s+(?:(?:_VI_FUNC|_VI_FAR)\s+)*(\w+)\s*\(([^()]*)\)\s*;");
		private static readonly Regex s_qualifier = new Regex(@"\b(?:const|_VI_FAR)\b");
		private static readonly Regex s_parameter = new Regex(
			@"^(\w+)\s*(\*?)\s*(\w*)\s*(\[\s*\w*\s*\])?$");
		private static readonly Regex s_integer = new Regex(@"^([+-]?)(0[xX][0-9A-Fa-f]+|\d+)[uUlL]*$");
		private static readonly Regex s_real = new Regex(@"^[+-]?(\d+\.\d*|\.\d+|\d+)([eE][+-]?\d+)?[fFlL]?$");

		/// <summary>
		/// The C type (with "*" for a pointer and "[]" for an array) to its parameter type.
		/// </summary>
		private static readonly Hashtable s_types = new Hashtable();

		static IncludeFileParser()
		{
			AddTypes(VppParameterType.ViSessionHandle, "ViSession");
			AddTypes(VppParameterType.ViSessionHandlePointer, "ViSession*", "ViPSession");
			AddTypes(VppParameterType.VisaStatus, "ViStatus");
			AddTypes(VppParameterType.ViString, "ViString", "ViConstString", "ViRsrc", "ViConstRsrc");
			AddTypes(VppParameterType.ViStringOut, "ViChar[]", "ViChar*");
			AddTypes(VppParameterType.ViBoolean, "ViBoolean");
			AddTypes(VppParameterType.ViInt16, "ViInt16");
			AddTypes(VppParameterType.ViInt32, "ViInt32", "ViAttr");
			AddTypes(VppParameterType.ViUInt16, "ViUInt16");
			AddTypes(VppParameterType.ViUInt32, "ViUInt32");
			AddTypes(VppParameterType.ViReal32, "ViReal32");
			AddTypes(VppParameterType.ViReal64, "ViReal64");
			AddTypes(VppParameterType.ViPInt16, "ViInt16*", "ViPInt16", "ViBoolean*", "ViPBoolean");
			AddTypes(VppParameterType.ViPInt32, "ViInt32*", "ViPInt32", "ViAttr*", "ViPAttr", "ViStatus*", "ViPStatus");
			AddTypes(VppParameterType.ViPUInt16, "ViUInt16*", "ViPUInt16");
			AddTypes(VppParameterType.ViPUInt32, "ViUInt32*", "ViPUInt32");
			AddTypes(VppParameterType.ViPReal32, "ViReal32*", "ViPReal32");
			AddTypes(VppParameterType.ViPReal64, "ViReal64*", "ViPReal64");
			AddTypes(VppParameterType.ViInt16Array, "ViInt16[]");
			AddTypes(VppParameterType.ViInt32Array, "ViInt32[]");
			AddTypes(VppParameterType.ViReal64Array, "ViReal64[]");
		}

		private static void AddTypes(VppParameterType type, params string[] cTypes)
		{
			foreach (string cType in cTypes)
				s_types.Add(cType, type);
		}

		private IncludeFileParser()
		{
		}

		/// <summary>
		/// Fills library's functions and defines from the header fileName, logging to log.
		/// A function with a parameter type that cannot be mapped stays in the library, excluded.
		/// </summary>
		/// <exception cref="VxipnpParseIncludeFileException">The file cannot be read.</exception>
		internal static void Parse(string fileName, VppLibrary library, TextWriter log, ResourceManager rm)
		{
			string text;
			try
			{
				text = File.ReadAllText(fileName);
			}
			catch (Exception e)
			{
				string message = String.Format(rm.GetString("Inc_CannotReadFile"), fileName, e.Message);
				log.WriteLine(message);
				throw new VxipnpParseIncludeFileException(message, -1, fileName);
			}

			library.VppFunctions.Clear();
			library.Defines.Clear();

			// Comments go first; preprocessor lines are then taken out, keeping the #defines.
			text = s_comment.Replace(text, " ");
			StringWriter declarations = new StringWriter();
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.Trim();
				if (!line.StartsWith("#"))
				{
					declarations.WriteLine(line);
					continue;
				}
				Match define = s_define.Match(line);
				if (define.Success)
					library.Defines[define.Groups[1].Value] = NormalizeValue(define.Groups[2].Value);
			}

			foreach (Match prototype in s_prototype.Matches(declarations.ToString()))
			{
				VppFunction func = new VppFunction(prototype.Groups[1].Value);
				string parameters = prototype.Groups[2].Value.Trim();
				if (parameters.Length > 0 && parameters != "void")
				{
					string[] declaration = parameters.Split(',');
					for (int ndx = 0; ndx < declaration.Length; ndx++)
						func.VppParameters.Add(ParseParameter(func, declaration[ndx], ndx, log, rm));
				}
				library.VppFunctions.Add(func);
				log.WriteLine(rm.GetString("Inc_FunctionFound"), func.OriginalFunctionName, func.NumParameters);
			}

			log.WriteLine(rm.GetString("Inc_Summary"), fileName, library.VppFunctions.Count, library.Defines.Count);
		}

		/// <summary>
		/// One "type name" of a prototype; an unknown type excludes the function.
		/// </summary>
		private static VppParameter ParseParameter(VppFunction func, string declaration, int ndx,
			TextWriter log, ResourceManager rm)
		{
			string text = Regex.Replace(s_qualifier.Replace(declaration, " "), @"\s+", " ").Trim();
			Match match = s_parameter.Match(text);
			VppParameterType type = VppParameterType.Unknown;
			string name = "parameter" + (ndx + 1);
			if (match.Success)
			{
				string cType = match.Groups[1].Value + match.Groups[2].Value
					+ (match.Groups[4].Success ? "[]" : "");
				if (s_types.ContainsKey(cType))
					type = (VppParameterType) s_types[cType];
				if (match.Groups[3].Value.Length > 0)
					name = match.Groups[3].Value;
			}

			if (type == VppParameterType.Unknown)
			{
				func.IncludeInTarget = false;
				log.WriteLine(rm.GetString("Inc_UnknownParameterType"), func.OriginalFunctionName, ndx + 1, text);
			}
			return new VppParameter(name, type);
		}

		/// <summary>
		/// A constant as written in C or in a function panel, made comparable: outer parentheses
		/// go; an integer (decimal or hex, with U/L suffixes) becomes decimal, a hex number of 32
		/// bits read as ViInt32; a real number becomes its invariant text. Anything else (a quoted
		/// string, a name, an expression) is returned trimmed.
		/// </summary>
		internal static string NormalizeValue(string value)
		{
			value = value.Trim();
			while (value.Length > 1 && value[0] == '(' && value[value.Length - 1] == ')')
				value = value.Substring(1, value.Length - 2).Trim();

			Match integer = s_integer.Match(value);
			if (integer.Success)
			{
				string digits = integer.Groups[2].Value;
				long number;
				if (digits.Length > 2 && (digits[1] == 'x' || digits[1] == 'X'))
				{
					number = Convert.ToInt64(digits.Substring(2), 16);
					if (number <= UInt32.MaxValue)
						number = unchecked((int) (uint) number);
				}
				else
				{
					number = Int64.Parse(digits, CultureInfo.InvariantCulture);
				}
				if (integer.Groups[1].Value == "-")
					number = -number;
				return number.ToString(CultureInfo.InvariantCulture);
			}

			if (s_real.IsMatch(value))
				return Double.Parse(value.TrimEnd('f', 'F', 'l', 'L'), CultureInfo.InvariantCulture)
					.ToString("R", CultureInfo.InvariantCulture);

			return value;
		}
	}
}
