using System;
using System.IO;
using System.Collections;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Resources;
using System.Reflection;
using Agilent.TMFramework.InstrumentIO;
using Agilent.TMFramework.InternalUtils.CodeGen;
using Agilent.TMFramework.InternalUtils;
using Agilent.TMFramework.InstrumentDriverInterop;
using Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils;

namespace Agilent.TMFramework.InstrumentDriverInterop.Design
{
	/// <summary>
	/// Generates and compiles .NET wrappers for IVI-C drivers.
	/// </summary>
	internal class IviCWrapperImplementation : VxipnpWrapperImplementation
	{
		#region Private Fields

		/// <summary>
		/// Namespace that holds the generated IVI-C wrappers.
		/// </summary>
		private const string m_wrapperNamespace = "Agilent.TMFramework.InstrumentDriverInterop.IviCWrappers";

		/// <summary>
		/// Functions required by IVI-C; their generated methods get help inserted.
		/// </summary>
		private string[] m_requiredFnNames = new string[]
			{
				"ClearError", "Close", "Disable", "ErrorMessage", "ErrorQuery",
				"GetAttributeViInt32", "GetAttributeViReal64", "GetAttributeViBoolean",
				"GetAttributeViSession", "GetAttributeViString", "GetError", "Init",
				"InitWithOptions", "InvalidateAllAttributes", "LockSession", "Reset",
				"ResetWithDefaults", "RevisionQuery", "SelfTest", "SetAttributeViInt32",
				"SetAttributeViReal64", "SetAttributeViString", "SetAttributeViBoolean",
				"SetAttributeViSession", "UnlockSession"
			};
		#endregion

		#region Constructors and Initializations

		/// <summary>
		/// Constructor that takes the IVI-C prefix.  This prefix is used
		/// to locate the include, function panel, and DLL files.  Both 32- and
		/// 64-bit versions of the driver are assumed to be available.
		/// </summary>
		internal IviCWrapperImplementation(string fileNamePrefix) 
			: base (fileNamePrefix, VppDriverType.IviC, typeof(IviCWrapperImplementation))
		{
			// This replaces whatever namespace the base constructor set, so generated wrappers go
			// into m_wrapperNamespace.
			m_nameSpaceName = m_wrapperNamespace;
		}

		/// <summary>
		/// Constructor that allows the user to specify specific locations
		/// of the include, function panel, and DLL files.  Both 32- and 64-bit
		/// versions of the driver are assumed to be available.
		/// </summary>
		internal IviCWrapperImplementation(string prefix, string includeFileName, string fpFileName, 
			string dllFileName)
				: base (VppDriverType.IviC, typeof(IviCWrapperImplementation), prefix, includeFileName, 
				fpFileName, dllFileName)
		{
			m_nameSpaceName = m_wrapperNamespace;
		}

		/// <summary>
		/// Constructor that allows the user to specify all the information needed
		/// to create a wrapper to a specified driver.  The key file must not be
		/// empty.  Note that the user is assumed to have
		/// the full path names to the driver's include files and DLL.  Both 32- and 
		/// 64-bit versions of the driver are assumed to be available.
		/// </summary>
		internal IviCWrapperImplementation(string prefix, string includeFileName,
			string fpFileName, string dllFileName, string keyFile, bool delaySign)
			: this (prefix, includeFileName, fpFileName, dllFileName)
		{
			// Null and empty are both rejected with ArgumentNullException, so an empty key file is
			// reported the same way as a missing one.
			if (keyFile == null || keyFile == string.Empty)
			{
				throw new ArgumentNullException("keyFile");
			}

			m_keyFileName = keyFile;
			m_delaySign = delaySign;

			// The driver type is set after the chained constructors have run, so it overrides any
			// value they left.
			VppLibrary.DriverType = VppDriverType.IviC;
		}

		/// <summary>
		/// Constructor that uses an existing VppParser to compile a wrapper.
		/// </summary>
		internal IviCWrapperImplementation(object vppLib)
			: base(vppLib)
		{
			m_nameSpaceName = m_wrapperNamespace;
			// The supplied library's driver type is forced to IviC, whatever it held before.
			VppLibrary.DriverType = VppDriverType.IviC;
			// Resources are looked up against this type's manifest resources.
			m_rm = new ResourceManager(typeof(IviCWrapperImplementation));
		}
		#endregion

		#region Protected Instance Methods and Properties

		/// <summary>
		/// Returns the specific runtime exception to be thrown by the wrapper
		/// for the IVI-C wrapper.
		/// </summary>
		protected override System.Type RuntimeExceptionType { get { return typeof(IviCException); } }

		/// <summary>
		/// Uses a CodeDomProvider to compile the assembly for the
		/// generated .NET class.
		/// </summary>
		protected internal override CompilerResults CompileAssembly(CompilerParameters parameters)
		{
			// The majority of the class being created has already been
			// established.  All that remains to be done is precisely
			// how it is to be packaged.

			CodeNamespace code = CreateCodeNamespace();
			// The compile unit holds exactly one namespace, the one created above.
			CodeCompileUnit compileUnit = new CodeCompileUnit();
			compileUnit.Namespaces.Add(code);

			// Add assembly level attributes

			// <Assembly: AssemblyCompany("name")>
			string companyName = "Agilent Technologies, Inc.";
			CodeAttributeDeclaration codeAttr = new CodeAttributeDeclaration(
				"System.Reflection.AssemblyCompanyAttribute",
				new CodeAttributeArgument(new CodePrimitiveExpression(companyName)));
			compileUnit.AssemblyCustomAttributes.Add(codeAttr);

			// <Assembly: AssemblyCopyright("...")> taken from this assembly, if it has one.
			string copyright = string.Empty;

			// Attributes are searched with inherit set to true. The first
			// AssemblyCopyrightAttribute found wins, and the loop stops there.
			object[] attrs = this.GetType().Assembly.GetCustomAttributes(
				typeof(AssemblyCopyrightAttribute), true);
			foreach (object attr in attrs)
			{
				AssemblyCopyrightAttribute copyrightAttr = attr as AssemblyCopyrightAttribute;
				if (copyrightAttr != null)
				{
					copyright = copyrightAttr.Copyright;
					break;
				}
			}

			if (copyright != string.Empty)
			{
				codeAttr = new CodeAttributeDeclaration(
					"System.Reflection.AssemblyCopyrightAttribute",
					new CodeAttributeArgument(new CodePrimitiveExpression(copyright)));
				compileUnit.AssemblyCustomAttributes.Add(codeAttr);
			}

			// <Assembly: AssemblyDescription("IVI-C Driver Wrapper, generated by the Agilent T&M Framework ")>
			string frameworkName = this.GetType().Name;
			string description = "IVI-C Driver Wrapper, generated by the Agilent T&M Framework "
				+ frameworkName;
			codeAttr = new CodeAttributeDeclaration(
				"System.Reflection.AssemblyDescriptionAttribute",
				new CodeAttributeArgument(new CodePrimitiveExpression(description)));
			compileUnit.AssemblyCustomAttributes.Add(codeAttr);

			// <Assembly: AssemblyVersion("1.1.0.0")>
			string version = "0.0.0.0";
			Version v = this.GetType().Module.Assembly.GetName().Version;
			if (v != null)
			{
				version = string.Format("{0}.{1}.0.0", v.Major.ToString(),
					v.Minor.ToString());
			}

			codeAttr = new CodeAttributeDeclaration(
				"System.Reflection.AssemblyVersionAttribute",
				new CodeAttributeArgument(new CodePrimitiveExpression(version)));
			compileUnit.AssemblyCustomAttributes.Add(codeAttr);

			// <Assembly: AssemblyConfiguration("ClassName NameSpace")>
			string className = this.ClassName;
			string nameSpace = this.NameSpace;
			// The class name and namespace are joined with one space. For example, class "Abc" in
			// namespace "X.Y" gives "Abc X.Y".
			string configuration = className + " " + nameSpace;  
			codeAttr = new CodeAttributeDeclaration(
				"System.Reflection.AssemblyConfigurationAttribute",
				new CodeAttributeArgument(new CodePrimitiveExpression(configuration)));
			compileUnit.AssemblyCustomAttributes.Add(codeAttr);

			// The key file is specified.  Are we doing a delay sign?  If so,
			// we need the first assembly attribute.

			// <Assembly: AssemblyDelaySignAttribute(true)>
			if (this.m_keyFileName != null)
			{
				codeAttr = new CodeAttributeDeclaration(
					"System.Reflection.AssemblyDelaySignAttribute",
					new CodeAttributeArgument(new CodePrimitiveExpression(
					this.m_delaySign)));
				compileUnit.AssemblyCustomAttributes.Add(codeAttr);

				// <Assembly: AssemblyKeyFile("MyDriver.signing.key")>
				codeAttr = new CodeAttributeDeclaration(
					"System.Reflection.AssemblyKeyFileAttribute",
					new CodeAttributeArgument(new CodePrimitiveExpression(
					this.m_keyFileName)));
				compileUnit.AssemblyCustomAttributes.Add(codeAttr);
			}

			// So far so good.  Time to do the actual code generation

			return m_codeDomProvider.CompileAssemblyFromDom(parameters, compileUnit);
		}

		/// <summary>
		/// Creates the default constructor for the class being generated.
		/// </summary>
		protected internal override CodeConstructor CreateDefaultConstructor()
		{
			CodeConstructor construct = new CodeConstructor();

			// Common locals

			construct.Name = m_vppLibrary.TranslatedPrefix;
			construct.Attributes = MemberAttributes.Public;

			string paramName = "resourceName";
			CodeParameterDeclarationExpression param = 
				new CodeParameterDeclarationExpression(typeof(string),
				paramName);
			construct.Parameters.Add(param);

			// CodeDom emits a variable reference as plain text without checking it. A mismatch
			// with paramName would surface only when the generated wrapper is compiled.
			CodeVariableReferenceExpression paramNameRef = 
				new CodeVariableReferenceExpression(paramName);

			// Set up the body of the constructor
			//
			// : this(resourceName, true, true)
			//

			construct.ChainedConstructorArgs.Add(paramNameRef);
			// The default constructor only delegates, passing true for both idQuery and reset. It
			// relies on CreateConstructor2 producing a constructor with a (string, bool, bool)
			// signature.
			construct.ChainedConstructorArgs.Add(
				new CodePrimitiveExpression(true));
			construct.ChainedConstructorArgs.Add(
				new CodePrimitiveExpression(true));

			// Add comments

			// /// <summary>
			// /// Creates and initializes an instance of a .NET wrapper for the 
			// /// IVI-C driver "MyDriver".  idQuery and reset are <see langword="true" />.
			// /// </summary>
			// /// <param name="resourceName"> VISA-style address to the instrument.</param>

			string tempComment = null;

			// In XML doc mode, quotes are written as &quot; because the text goes inside an XML
			// comment. Plain mode uses literal quotes.
			if (m_generateXmlDocComments)
				tempComment = "Creates and initializes an instance of a .NET wrapper for the " +
					"\nIVI-C driver &quot;" + m_vppLibrary.BestPrefix + "&quot;.  " +
					"idQuery and reset are <see langword=\"true\" />.";
			else
				tempComment = "Creates and initializes an instance of a .NET wrapper for the " +
					"\nIVI-C driver \"" + m_vppLibrary.BestPrefix + "\".  " +
					"idQuery and reset are <see langword=\"true\" />.";

			CodeDomUtils.AddSummaryComments(tempComment, construct.Comments, m_generateXmlDocComments);
			
			tempComment = "VISA-style address to the instrument.";

			CodeDomUtils.AddParamComments(paramName, tempComment,
				construct.Comments, m_generateXmlDocComments);

			// //  Other constructor does all the work
			construct.Statements.Add(new CodeCommentStatement("Other constructor does all the work", false));

			return construct;
		}

		/// <summary>
		/// Creates the second basic wrapper constructor. This constructor
		/// takes three parameters: a driver resource name and booleans
		/// for IdQuery and Reset.
		/// </summary>
		protected internal override CodeConstructor CreateConstructor2(VppFunction initFunc)
		{
			CodeConstructor construct = new CodeConstructor();

			// Common locals

			construct.Name = m_vppLibrary.TranslatedPrefix;
			construct.Attributes = MemberAttributes.Public;

			string paramName = "resourceName";
			CodeParameterDeclarationExpression param = 
				new CodeParameterDeclarationExpression(typeof(string),
				paramName);
			construct.Parameters.Add(param);

			// bool idQuery
			paramName = "idQuery";
			param = new CodeParameterDeclarationExpression(typeof(bool),
				paramName);
			construct.Parameters.Add(param);

			// bool reset
			paramName = "reset";
			param = new CodeParameterDeclarationExpression(typeof(bool),
				paramName);
			construct.Parameters.Add(param);

			// Set up the body of the constructor
			//
			// : base(resourceName, idQuery, reset)
			//
			CodeVariableReferenceExpression paramNameRef = new CodeVariableReferenceExpression("resourceName");
			// The base constructor receives resourceName, idQuery and reset in this order. The
			// generated class therefore needs a base constructor with a (string, bool, bool)
			// signature.
			construct.BaseConstructorArgs.Add(paramNameRef);

			paramNameRef = new CodeVariableReferenceExpression("idQuery");
			construct.BaseConstructorArgs.Add(paramNameRef);

			paramNameRef = new CodeVariableReferenceExpression("reset");
			construct.BaseConstructorArgs.Add(paramNameRef);
			
			// /// <summary>
			// /// Creates and initializes an instance of a .NET wrapper for the 
			// /// IVI-C driver &quot;MyDriver&quot;.
			// /// </summary>
			// /// <param name="resourceName"> VISA-style address to the instrument.</param>
			// /// <param name="idQuery"> Perform In-System Verification - verify the identity of the 
			// /// instrument.  If <see langword="true" /> perform verification.</param>
			// /// <param name="reset">Perform Reset Operation - place the instrument in a pre-defined
			// /// reset state, identical to the state resulting from the 
			// /// Reset() method.  If <see langword="true" /> perform reset.</param>

			string tempComment = null;

			if (m_generateXmlDocComments)
				tempComment = "Creates and initializes an instance of a .NET wrapper for the " +
					"\nIVI-C driver &quot;" + m_vppLibrary.BestPrefix + "&quot;.";
			else
				tempComment = "Creates and initializes an instance of a .NET wrapper for the " +
					"\nIVI-C \"" + m_vppLibrary.BestPrefix + "\".";

			CodeDomUtils.AddSummaryComments(tempComment, construct.Comments, m_generateXmlDocComments);

			tempComment = "VISA-style address to the instrument.";

			CodeDomUtils.AddParamComments("resourceName", tempComment,
				construct.Comments, m_generateXmlDocComments);

			tempComment = "Perform In-System Verification - verify the identity of the " +
				"\ninstrument.  If <see langword=\"true\" /> perform verification.";

			CodeDomUtils.AddParamComments("idQuery", tempComment,
				construct.Comments, m_generateXmlDocComments);

			tempComment = "Perform Reset Operation - place the instrument in a pre-defined" +
				"\nreset state, identical to the state resulting from the " +
				"\nReset() method.  If <see langword=\"true\" /> perform reset.";

			CodeDomUtils.AddParamComments("reset", tempComment,
				construct.Comments, m_generateXmlDocComments);

			// Begin the actual guts of the driver constructor.  For our purposes
			// we will let the user handle the special cases of instruments that
			// don't support identity and reset.

			// this.m_disposed = false;
			CodeAssignStatement stmt = new CodeAssignStatement(
				new CodeFieldReferenceExpression(
				new CodeThisReferenceExpression(), "m_disposed"),
				new CodePrimitiveExpression(false));
			// m_disposed is reset as the first statement, before the driver call that may throw.
			construct.Statements.Add(stmt);

			// int viSessionHandle = VisaConstants.Null;
			CodePropertyReferenceExpression visaConstNull =
				new CodePropertyReferenceExpression(
				new CodeVariableReferenceExpression("VisaConstants"),
				"Null");

			// The handle starts at VisaConstants.Null and is passed by ref, so the driver's output
			// replaces it.
			string sessionParmName = "viSessionHandle";
			CodeVariableDeclarationStatement visaSessionVar =
				new CodeVariableDeclarationStatement(typeof(Int32),
				sessionParmName,
				visaConstNull);
			construct.Statements.Add(visaSessionVar);

			// //  Call the driver's init function
			construct.Statements.Add(new CodeCommentStatement("Call the driver's init() function.", false));

			// //  If the function is not in the DLL, it throws
			construct.Statements.Add(new CodeCommentStatement("If the function is not in the DLL, it throws", false));

			// //  System.EntryPointNotFoundException
			construct.Statements.Add(new CodeCommentStatement("System.EntryPointNotFoundException.", false));

			// int status = ivicmd_init(ResourceName, (bool)IdQueryOnInit, (bool)ResetOnInit, ref viSessionHandle);
			CodeMethodInvokeExpression methodInvoke = new CodeMethodInvokeExpression();
			// A null target object emits a bare call, which resolves to the static extern added in
			// CodeGenCreateBoilerplateFunctions. The name used here must match the C name used for
			// that extern.
			methodInvoke.Method = new CodeMethodReferenceExpression(null, initFunc.OriginalFunctionName);
			// The generated call reads ResourceName, IdQueryOnInit and ResetOnInit, not the
			// constructor parameters. These names must resolve to members visible from the
			// generated class, or the wrapper fails to compile.
			methodInvoke.Parameters.Add(new CodeVariableReferenceExpression("ResourceName"));
			// Here the value is cast to bool. The InitWithOptions call in CreateConstructor3
			// passes the same values without a cast.
			methodInvoke.Parameters.Add(new CodeCastExpression(typeof(bool), new CodeVariableReferenceExpression("IdQueryOnInit")));
			methodInvoke.Parameters.Add(new CodeCastExpression(typeof(bool), new CodeVariableReferenceExpression("ResetOnInit")));
			methodInvoke.Parameters.Add(new CodeDirectionExpression(FieldDirection.Ref, new CodeVariableReferenceExpression(sessionParmName)));
			
			string statusName = "status";
			CodeVariableDeclarationStatement status = new CodeVariableDeclarationStatement(typeof(Int32),
				statusName, methodInvoke);
			construct.Statements.Add(status);

			// base.SetViSessionHandle(viSessionHandle);
			CodeMethodInvokeExpression setSessInvoke = new CodeMethodInvokeExpression();
			// The handle is stored before the status is checked. If init fails, the base therefore
			// still holds whatever handle the driver returned.
			setSessInvoke.Method = new CodeMethodReferenceExpression(new CodeBaseReferenceExpression(),
				"SetViSessionHandle");
			setSessInvoke.Parameters.Add(new CodeVariableReferenceExpression(sessionParmName));
			construct.Statements.Add(setSessInvoke);

			// base.SetLastStatusCode(status);
			setSessInvoke = new CodeMethodInvokeExpression();
			// The status must be stored before the check below. Both VisaUtil.Failed and
			// GenerateErrorMessage read it back through LastStatusCode.
			setSessInvoke.Method = new CodeMethodReferenceExpression(
				new CodeBaseReferenceExpression(), "SetLastStatusCode");
			setSessInvoke.Parameters.Add(new CodeVariableReferenceExpression(statusName));
			construct.Statements.Add(setSessInvoke);

			// if (VisaUtil.Failed(base.LastStatusCode))
			// {  
			//    string formatted = base.GenerateErrorMessage();
			//	throw new IviCException(formatted, base.LastStatusCode);
			//}

			CodeConditionStatement ifStmt = new CodeConditionStatement();
			// The condition statement is added now and filled in afterwards. This works because
			// the collection holds the same object that is later populated.
			construct.Statements.Add(ifStmt);

			setSessInvoke = new CodeMethodInvokeExpression();
			setSessInvoke.Method = new CodeMethodReferenceExpression(
				new CodeVariableReferenceExpression("VisaUtil"), "Failed");
			setSessInvoke.Parameters.Add(new CodePropertyReferenceExpression(
				new CodeBaseReferenceExpression(), "LastStatusCode"));
			// Only a status for which VisaUtil.Failed is true throws. Any other status, including
			// a warning, leaves the object constructed with that status in LastStatusCode.
			ifStmt.Condition = setSessInvoke;

			string formattedParmName = "formatted";
			CodeVariableDeclarationStatement formatted = new CodeVariableDeclarationStatement(
				typeof(string), formattedParmName);
			ifStmt.TrueStatements.Add(formatted);

			setSessInvoke = new CodeMethodInvokeExpression();
			setSessInvoke.Method = new CodeMethodReferenceExpression(
				new CodeBaseReferenceExpression(), "GenerateErrorMessage");
			CodeAssignStatement sess = new CodeAssignStatement(
				new CodeVariableReferenceExpression(formattedParmName),
				setSessInvoke);
			ifStmt.TrueStatements.Add(sess);

			// And now throw the exception.

			CodeThrowExceptionStatement throwStmt = new CodeThrowExceptionStatement();

			// The thrown type comes from RuntimeExceptionType, so a subclass that overrides that
			// property changes it. The type must have a constructor taking a string and the status
			// value.
			CodeObjectCreateExpression exceptionCreate = new CodeObjectCreateExpression();
			exceptionCreate.CreateType = new CodeTypeReference(RuntimeExceptionType);
			exceptionCreate.Parameters.Add(new CodeVariableReferenceExpression(formattedParmName));
			exceptionCreate.Parameters.Add(new CodePropertyReferenceExpression(new CodeBaseReferenceExpression(), "LastStatusCode"));
			throwStmt.ToThrow = exceptionCreate;

			ifStmt.TrueStatements.Add(throwStmt);

			// Else it was a Warning.  Onus is on User to check LastStatusCode
			// for warnings.

			construct.Statements.Add(new CodeCommentStatement("Else it was a Warning.  Onus is on User to check", false));

			construct.Statements.Add(new CodeCommentStatement("LastStatusCode for warnings.", false)); 

			return construct;
		}

		/// <summary>
		/// Creates the third basic wrapper constructor. This constructor
		/// takes the three parameters of the second constructor (a driver resource name and 
		/// booleans for IdQuery and Reset); it also takes an option string.
		/// The option string allows you to 
		/// override the values of certain of the driver's properties
		/// before the driver's Init function queries the instrument identity.
		/// </summary>
		protected internal virtual CodeConstructor CreateConstructor3(VppFunction initFunc)
		{
			CodeConstructor construct = new CodeConstructor();

			// Common locals

			construct.Name = m_vppLibrary.TranslatedPrefix;
			construct.Attributes = MemberAttributes.Public;

			string paramName = "resourceName";
			CodeParameterDeclarationExpression param = 
				new CodeParameterDeclarationExpression(typeof(string),
				paramName);
			construct.Parameters.Add(param);

			// bool idQuery
			paramName = "idQuery";
			param = new CodeParameterDeclarationExpression(typeof(bool),
				paramName);
			construct.Parameters.Add(param);

			// bool reset
			paramName = "reset";
			param = new CodeParameterDeclarationExpression(typeof(bool),
				paramName);
			construct.Parameters.Add(param);

			// string optionString
			paramName = "optionString";
			param = new CodeParameterDeclarationExpression(typeof(string),
				paramName);
			construct.Parameters.Add(param);

			// Set up the body of the constructor
			//
			// : base(resourceName, idQuery, reset, optionString)
			//
			CodeVariableReferenceExpression paramNameRef = new CodeVariableReferenceExpression("resourceName");
			construct.BaseConstructorArgs.Add(paramNameRef);

			paramNameRef = new CodeVariableReferenceExpression("idQuery");
			construct.BaseConstructorArgs.Add(paramNameRef);

			paramNameRef = new CodeVariableReferenceExpression("reset");
			construct.BaseConstructorArgs.Add(paramNameRef);

			paramNameRef = new CodeVariableReferenceExpression("optionString");
			// Four arguments go to the base. The base class must have a constructor taking
			// resourceName, idQuery, reset and optionString in this order.
			construct.BaseConstructorArgs.Add(paramNameRef);
			
			// /// <summary>
			// /// Creates and initializes an instance of a .NET wrapper for the 
			// /// IVI-C driver &quot;MyDriver&quot;.
			// /// </summary>
			// /// <param name="resourceName"> VISA-style address to the instrument.</param>
			// /// <param name="idQuery"> Perform In-System Verification - verify the identity of the 
			// /// instrument.  If <see langword="true" /> perform verification.</param>
			// /// <param name="reset">Perform Reset Operation - place the instrument in a pre-defined
			// /// reset state, identical to the state resulting from the 
			// /// Reset() method.  If <see langword="true" /> perform reset.</param>
			// /// <param name="optionString">A string that allows the user to specify the initial
			// ///  value of certain attributes. The option string is composed of one or more 
			// ///	settings of the form name=value. The options that are settable in this 
			// /// string are: RangeCheck, QueryInstrStatus, Cache, Simulate, RecordCoercions,
			// /// InterchangeCheck, and DriverSetup.</param>

			string tempComment = null;

			if (m_generateXmlDocComments)
				tempComment = "Creates and initializes an instance of a .NET wrapper for the " +
					"\nIVI-C driver &quot;" + m_vppLibrary.BestPrefix + "&quot;.";
			else
				tempComment = "Creates and initializes an instance of a .NET wrapper for the " +
					"\nIVI-C \"" + m_vppLibrary.BestPrefix + "\".";

			CodeDomUtils.AddSummaryComments(tempComment, construct.Comments, m_generateXmlDocComments);

			tempComment = "VISA-style address to the instrument.";

			CodeDomUtils.AddParamComments("resourceName", tempComment,
				construct.Comments, m_generateXmlDocComments);

			tempComment = "Perform In-System Verification - verify the identity of the " +
				"\ninstrument.  If <see langword=\"true\" /> perform verification.";

			CodeDomUtils.AddParamComments("idQuery", tempComment,
				construct.Comments, m_generateXmlDocComments);

			tempComment = "Perform Reset Operation - place the instrument in a pre-defined" +
				"\nreset state, identical to the state resulting from the " +
				"\nReset() method.  If <see langword=\"true\" /> perform reset.";

			CodeDomUtils.AddParamComments("reset", tempComment,
				construct.Comments, m_generateXmlDocComments);

			tempComment = "A string that allows the user to specify the initial" +
				"\nvalue of certain attributes. The option string is composed of one or more " +
				"\nsettings of the form name=value. The options that are settable in this string are: " +
				"\nRangeCheck, QueryInstrStatus, Cache, Simulate, RecordCoercions, InterchangeCheck, and DriverSetup. " +
				"\nThe DriverSetup options, if used, must be the last setting in the option string.";

			CodeDomUtils.AddParamComments("optionString", tempComment,
				construct.Comments, m_generateXmlDocComments);

			// Begin the actual guts of the driver constructor.  For our purposes
			// we will let the user handle the special cases of instruments that
			// don't support identity and reset.

			// this.m_disposed = false;
			CodeAssignStatement stmt = new CodeAssignStatement(
				new CodeFieldReferenceExpression(
				new CodeThisReferenceExpression(), "m_disposed"),
				new CodePrimitiveExpression(false));
			construct.Statements.Add(stmt);

			// int viSessionHandle = VisaConstants.Null;
			CodePropertyReferenceExpression visaConstNull =
				new CodePropertyReferenceExpression(
				new CodeVariableReferenceExpression("VisaConstants"),
				"Null");

			string sessionParmName = "viSessionHandle";
			CodeVariableDeclarationStatement visaSessionVar =
				new CodeVariableDeclarationStatement(typeof(Int32),
				sessionParmName, visaConstNull);
			construct.Statements.Add(visaSessionVar);

			// //  Call the driver's InitWithOptions function.
			construct.Statements.Add(new CodeCommentStatement("Call driver's InitWithOptions() function.", false));

			// //  If the function is not in the DLL, it throws
			construct.Statements.Add(new CodeCommentStatement("If the function is not in the DLL, it throws", false));

			// //  System.EntryPointNotFoundException
			construct.Statements.Add(new CodeCommentStatement("System.EntryPointNotFoundException", false));

			// int status = ivicmd_InitWithOptions(ResourceName, IdQueryOnInit, ResetOnInit, OptionString, ref viSessionHandle);
			CodeMethodInvokeExpression methodInvoke = new CodeMethodInvokeExpression();
			methodInvoke.Method = new CodeMethodReferenceExpression(null, initFunc.OriginalFunctionName);
			methodInvoke.Parameters.Add(new CodeVariableReferenceExpression("ResourceName"));

			// Unlike the Init call in CreateConstructor2, IdQueryOnInit and ResetOnInit are passed
			// here without a cast.
			paramNameRef = new CodeVariableReferenceExpression("IdQueryOnInit");
			methodInvoke.Parameters.Add(paramNameRef);

			paramNameRef = new CodeVariableReferenceExpression("ResetOnInit");
			methodInvoke.Parameters.Add(paramNameRef);

			// The option string is passed as given. The driver parses it, and the generated
			// documentation requires any DriverSetup part to come last.
			paramNameRef = new CodeVariableReferenceExpression("OptionString");
			methodInvoke.Parameters.Add(paramNameRef);
			
			// The session is the last argument and is passed by ref. The order is resource,
			// idQuery, reset, option string, session.
			methodInvoke.Parameters.Add(new CodeDirectionExpression(FieldDirection.Ref,
				new CodeVariableReferenceExpression(sessionParmName)));

			string statusName = "status";
			CodeVariableDeclarationStatement status = new CodeVariableDeclarationStatement(typeof(Int32),
				statusName, methodInvoke);
			construct.Statements.Add(status);

			// base.SetViSessionHandle(viSessionHandle);
			CodeMethodInvokeExpression setSessInvoke = new CodeMethodInvokeExpression();
			setSessInvoke.Method = new CodeMethodReferenceExpression(new CodeBaseReferenceExpression(),
				"SetViSessionHandle");
			setSessInvoke.Parameters.Add(new CodeVariableReferenceExpression(sessionParmName));
			construct.Statements.Add(setSessInvoke);
			
			// base.SetLastStatusCode(status);
			setSessInvoke = new CodeMethodInvokeExpression();
			setSessInvoke.Method = new CodeMethodReferenceExpression(
				new CodeBaseReferenceExpression(), "SetLastStatusCode");
			setSessInvoke.Parameters.Add(new CodeVariableReferenceExpression(statusName));
			construct.Statements.Add(setSessInvoke);

			// if (VisaUtil.Failed(base.LastStatusCode))
			// {  
			//    string formatted = base.GenerateErrorMessage();
			//	throw new IviCException(formatted, base.LastStatusCode);
			//}

			CodeConditionStatement ifStmt = new CodeConditionStatement();
			construct.Statements.Add(ifStmt);

			setSessInvoke = new CodeMethodInvokeExpression();
			setSessInvoke.Method = new CodeMethodReferenceExpression(
				new CodeVariableReferenceExpression("VisaUtil"), "Failed");
			setSessInvoke.Parameters.Add(new CodePropertyReferenceExpression(
				new CodeBaseReferenceExpression(), "LastStatusCode"));
			ifStmt.Condition = setSessInvoke;

			string formattedParmName = "formatted";
			CodeVariableDeclarationStatement formatted = new CodeVariableDeclarationStatement(
				typeof(string), formattedParmName);
			ifStmt.TrueStatements.Add(formatted);

			setSessInvoke = new CodeMethodInvokeExpression();
			setSessInvoke.Method = new CodeMethodReferenceExpression(
				new CodeBaseReferenceExpression(), "GenerateErrorMessage");
			CodeAssignStatement sess = new CodeAssignStatement(
				new CodeVariableReferenceExpression(formattedParmName), setSessInvoke);
			ifStmt.TrueStatements.Add(sess);

			// And now throw the exception.

			CodeThrowExceptionStatement throwStmt = new CodeThrowExceptionStatement();

			CodeObjectCreateExpression exceptionCreate = new CodeObjectCreateExpression();
			exceptionCreate.CreateType = new CodeTypeReference(RuntimeExceptionType);
			exceptionCreate.Parameters.Add(new CodeVariableReferenceExpression(formattedParmName));
			exceptionCreate.Parameters.Add(new CodePropertyReferenceExpression(new CodeBaseReferenceExpression(), "LastStatusCode"));
			throwStmt.ToThrow = exceptionCreate;

			ifStmt.TrueStatements.Add(throwStmt);

			// Else it was a Warning.  Onus is on User to check LastStatusCode
			// for warnings.

			construct.Statements.Add(new CodeCommentStatement("Else it was a Warning.  Onus is on User to check", false));

			construct.Statements.Add(new CodeCommentStatement("LastStatusCode for warnings.", false)); 

			return construct;
		}
        
		/// <summary>
		/// This parser places function parameters into VppParameter objects.
		/// It attaches this to either VppFunction objects or FpParameter objects.
		/// 
		/// This function uses both those objects to set up .NET names
		/// and types for those parameters.
		/// </summary>
		/// <param name="resultsLog"></param>
		protected internal override void TranslateVppFunctionParameterInfo(TextWriter resultsLog)
		{
			// Translate the prefix for this driver to .NET, e.g. Agilent34401A becomes Agilent34401a.
			VppTranslator.TranslatePrefixToDotNet(VppLibrary, resultsLog);

			// Verify that the driver function panel supports the required function signatures -- 
			// the parameter types and order for Init, Close and ErrorMessage are fixed.
			VppTranslator.VerifyIviCRequirements(m_vppLibrary, resultsLog, false);

			// These same functions translate .NET names for VPP functions and parameters.
			VppTranslator.TranslateFunctionNameToDotNet(m_vppLibrary, resultsLog);
			// Parameter names are translated after function names and before
			// ResolveIdentifierConflicts, so that the conflict check sees the .NET names.
			VppTranslator.TranslateParameterNamesToDotNet(m_vppLibrary, resultsLog);

			// Resolves any conflicts that may exist between user-named variables and .NET identifiers. 
			VppTranslator.ResolveIdentifierConflicts(m_vppLibrary, resultsLog);

			// Makes adjustments to the exclusion list to keep the IVI-C required 
			// function exclusions in sync with IVI-C switch requirements: 
			// if GetChannelName is excluded, then GetChannelIndex should also be excluded.
			SynchronizeExclusions();
		} // TranslateVppFunctionParameterInfo()

		/// <summary>
		/// This method verifies inherent IVI-C functions and tests and makes sure their
		/// signatures and Excluded properties are correct.
		/// </summary>
		/// <param name="transResultsLog"></param>
		protected internal override void VerifyRequiredFunctionSignatures(TextWriter transResultsLog)
		{
			// Get the inherited behavior first.
			try
			{
				// The base checks run first. An exception from them propagates, and none of the
				// IVI-C checks below run.
				base.VerifyRequiredFunctionSignatures (transResultsLog);
			}
			catch (Exception e)
			{
				throw e;
			}

			// Go function by function and check all the IVI-C inherent functions.

			VppFunction func;

			// Each lookup may return null for a function the driver does not provide. Every helper
			// below returns silently on null, so an absent function is not reported here.
			func = m_vppLibrary.ClearErrorFunction;
			VerifyInherentIviFnClearError(func, transResultsLog);

			func = m_vppLibrary.ClearInterchangeWarningsFunction;
			VerifyInherentIviFnClearInterchangeWarnings(func, transResultsLog);

			func = m_vppLibrary.DisableFunction;
			VerifyInherentIviFnDisable(func, transResultsLog);

			func = m_vppLibrary.GetAttributeViBooleanFunction;
			VerifyInherentIviFnGetAttrViBoolean(func, transResultsLog);

			func = m_vppLibrary.GetAttributeViInt32Function;
			VerifyInherentIviFnGetAttrViInt32(func, transResultsLog);

			func = m_vppLibrary.GetAttributeViReal64Function;
			VerifyInherentIviFnGetAttrViReal64(func, transResultsLog);

			func = m_vppLibrary.GetAttributeViSessionFunction;
			VerifyInherentIviFnGetAttrViSession(func, transResultsLog);

			func = m_vppLibrary.GetAttributeViStringFunction;
			VerifyInherentIviFnGetAttrViString(func, transResultsLog);
			
			func = m_vppLibrary.GetErrorFunction;
			VerifyInherentIviFnGetError(func, transResultsLog);
			
			func = m_vppLibrary.GetNextCoercionRecordFunction;
			VerifyInherentIviFnGetNextCoercionRecord(func, transResultsLog);

			func = m_vppLibrary.GetNextInterchangeWarningFunction;
			VerifyInherentIviFnGetNextInterchangeWarning(func, transResultsLog);

			func = m_vppLibrary.GetSpecificDriverCHandleFunction;
			VerifyInherentIviFnGetSpecificDriverCHandle(func, transResultsLog);

			func = m_vppLibrary.GetSpecificDriverIUnknownPtrFunction;
			VerifyInherentIviFnGetSpecificDriverIUnknownPtr(func, transResultsLog);

			func = m_vppLibrary.InvalidateAllAttributesFunction;
			VerifyInherentIviFnInvalidateAllAttributes(func, transResultsLog);

			func = m_vppLibrary.LockSessionFunction;
			VerifyInherentIviFnLockSession(func, transResultsLog);

			func = m_vppLibrary.ResetInterchangeCheckFunction;
			VerifyInherentIviFnResetInterchangeCheck(func, transResultsLog);

			func = m_vppLibrary.ResetWithDefaultsFunction;
			VerifyInherentIviFnResetWithDefaults(func, transResultsLog);

			func = m_vppLibrary.SetAttributeViBooleanFunction;
			VerifyInherentIviFnSetAttrViBoolean(func, transResultsLog);

			func = m_vppLibrary.SetAttributeViInt32Function;
			VerifyInherentIviFnSetAttrViInt32(func, transResultsLog);

			func = m_vppLibrary.SetAttributeViReal64Function;
			VerifyInherentIviFnSetAttrViReal64(func, transResultsLog);

			func = m_vppLibrary.SetAttributeViSessionFunction;
			VerifyInherentIviFnSetAttrViSession(func, transResultsLog);

			func = m_vppLibrary.SetAttributeViStringFunction;
			VerifyInherentIviFnSetAttrViString(func, transResultsLog);

			func = m_vppLibrary.UnlockSessionFunction;
			VerifyInherentIviUnlockSession(func, transResultsLog);
		} // VerifyRequiredFunctionSignatures()

		/// <summary>
		/// This method sets an Ivi-C Driver wrapper's target file names if these
		/// names were not provided by the user. Specifically, the dll and xml
		/// documentation file names are set. The method assumes
		/// that the user manually installed the driver.
		/// </summary>
		protected internal override void SetTargetFileNames()
		{
			string iviCWrapperInstallDir = IviCWrapperUtils.UserCreatedWrapperInstallDir;
			string wrapperSuffix = IviCWrapperUtils.WrapperNameSuffix;

			// Only names left null are filled in, so a name the user supplied is kept. The result
			// is install directory + FileNamePrefix + suffix + ".dll".
			if (m_dllFileName == null)
			{
				string dllname = m_vppLibrary.FileNamePrefix + wrapperSuffix + ".dll";
				m_dllFileName = Path.Combine(iviCWrapperInstallDir, dllname);
			}
			// The XML file name is set only when doc comments are generated. Otherwise it stays
			// null.
			if (m_docFileName == null && GenerateXmlDocComments)
			{
				string docFileName = m_vppLibrary.FileNamePrefix + wrapperSuffix + ".xml";
				m_docFileName = Path.Combine(iviCWrapperInstallDir, docFileName);
			}
		} // SetTargetFileNames()

		/// <summary>
		/// This method adds .NET namespaces to the .NET assembly containing the new wrapper.
		/// </summary>
		protected internal override void CodeGenAddNamespaceImports(ref CodeNamespace code)
		{
			// The generated members use unqualified names such as VisaConstants, VisaUtil and
			// Convert, which resolve only through these imports.
			code.Imports.Add(new CodeNamespaceImport("System"));
			code.Imports.Add(new CodeNamespaceImport("System.Collections"));
			code.Imports.Add(new CodeNamespaceImport("System.Runtime.InteropServices"));
			code.Imports.Add(new CodeNamespaceImport("System.Text"));
			code.Imports.Add(new CodeNamespaceImport("Agilent.TMFramework.InstrumentDriverInterop"));
			code.Imports.Add(new CodeNamespaceImport("Agilent.TMFramework.InstrumentIO"));
		} // CodeGenAddNamespaceImports()

		/// <summary>
		/// This method adds IVI-C driver summary comments to the new wrapper
		/// that most closely resembles the driver's function panel comments.
		/// </summary>
		protected internal override void CodeGenAddHeaderComments(ref CodeTypeDeclaration type)
		{
			// /// <summary>
			// /// Microsoft.NET Wrapper generated for 
			// /// the IVI-C driver &quot;DriverSymbolicName&quot;.
			// /// </summary>
			// /// OR
			// /// <summary>
			// /// Microsoft.NET Wrapper generated for 
			// /// the IVI-C driver "DriverSymbolicName".
			// /// </summary>

			string tempComment = null;

			if (m_generateXmlDocComments)
				tempComment = "Microsoft.NET Wrapper generated for " +
					"\nthe IVI-C driver &quot;" + m_vppLibrary.BestPrefix + "&quot;.";
			else
				tempComment = "Microsoft.NET Wrapper generated for " +
					"\nthe IVI-C driver \"" + m_vppLibrary.BestPrefix + "\".";

			// The root of the function tree is expected at index 0. If the tree is empty or the
			// first node is not a VppFpTreeNodeRoot, only the fixed sentence is emitted.
			VppFpTreeNode[] functionTreeNodes = m_vppLibrary.FpFunctionTreeHeader.TreeNodes;
			int numNodes = m_vppLibrary.FpFunctionTreeHeader.NumNodes;
			if (numNodes > 0)
			{
				VppFpTreeNodeRoot rootNode = functionTreeNodes[0] as VppFpTreeNodeRoot;
				if (rootNode != null)
				{
					string helpText = rootNode.HelpText;
					if (helpText != null)
					{
						// Special characters are fixed before splitting, so every split piece
						// already carries the escaped text.
						string firstScrubbing = FixXmlSpecialChars(helpText, m_generateXmlDocComments);
						ArrayList helpComments = SplitHelpString(firstScrubbing, "VxipnpOutdent", m_generateXmlDocComments);
						foreach(string comment in helpComments)
						{
							// Each help piece goes on its own line after the fixed opening
							// sentence.
							tempComment = tempComment + "\n" + comment;
						}
					}
				}
			}
			
			CodeDomUtils.AddSummaryComments(tempComment, type.Comments, m_generateXmlDocComments);
		} // CodeGenAddHeaderComments()
		
		/// <summary>
		/// This method adds boiler plate functions to the new wrapper. These functions
		/// consists of constructors and methods that are standard to every driver
		/// wrapper.
		/// </summary>
		protected internal override void CodeGenCreateBoilerplateFunctions(ref CodeTypeDeclaration type)
		{
			// Add the m_disposed member to the type.
			CodeMemberField disposedField = new CodeMemberField(typeof(bool), "m_disposed");
			// The constructors generated below assign this.m_disposed, so the field must be in the
			// type before they compile.
			type.Members.Add(disposedField);

			// Add the init function.
			type.Members.Add(CreateDllImportAttribute());
			VppFunction initFunc = m_vppLibrary.InitFunction;
			type.Members.Add(CreateStaticExtern(initFunc));

			// Add the Initwithoptions function.
			VppFunction initFuncwithOptions = m_vppLibrary.InitWithOptionsFunction;
			// InitWithOptions is optional. When the driver lacks it, neither its extern nor the
			// option-string constructor is generated, and the wrapper has two constructors.
			if (initFuncwithOptions != null)
			{
				type.Members.Add(CreateDllImportAttribute());
				type.Members.Add(CreateStaticExtern(initFuncwithOptions));
			}

			// Add the default constructor.
			type.Members.Add(CreateDefaultConstructor());

			// Add the second constructor. This constructor is always present;
			// a third constructor with an option string is added when the
			// driver has an InitWithOptions function.
			type.Members.Add(CreateConstructor2(initFunc));

			// Add the optionstring constructor.
			if (initFuncwithOptions != null)
			{
				type.Members.Add(CreateConstructor3(initFuncwithOptions));
			}

			// Add the close function and dispose method.
			type.Members.Add(CreateDllImportAttribute());
			VppFunction closeFunc = m_vppLibrary.CloseFunction;
			type.Members.Add(CreateStaticExtern(closeFunc));
			// The dispose body is built around the same close function whose extern was just
			// added. Both must refer to the same VppFunction.
			type.Members.Add(CreateDisposeMethodBody(closeFunc));
		} // CodeGenCreateBoilerplateFunctions()

		/// <summary>
		/// This method adds member functions to the new wrapper. Functions whose
		/// code cannot be generated are excluded from the target.
		/// </summary>
		protected internal override void CodeGenAddMemberFunctions(ref CodeTypeDeclaration type)
		{
			// IVI-C Add required functionality.
			// Skip the init, InitWithOptions and Close functions -- we've already added
			// their code.
			ArrayList vppFunctions = m_vppLibrary.VppFunctions;
			ArrayList requiredFn = 
				new ArrayList((ICollection) m_requiredFnNames);
			foreach(VppFunction vppFunc in vppFunctions)
			{
				// Functions that are excluded by the user or by an earlier failed generation are
				// skipped before any code is built for them.
				if (!vppFunc.IncludeInTarget) continue;
				string vppFnName = vppFunc.TranslatedFunctionName;

				// These three are emitted by CodeGenCreateBoilerplateFunctions. Emitting them
				// again would produce duplicate extern declarations. The comparison is
				// case-sensitive and uses the translated name.
				if ((vppFnName == "Init") ||
					(vppFnName == "InitWithOptions") ||
					(vppFnName == "Close")) 
					continue;

				// Only the names in m_requiredFnNames get help inserted. The match is an exact
				// string comparison against the translated function name.
				bool insertHelp = false;

				// Required IVI-C functions get their help inserted.
				if (requiredFn.Contains(vppFnName))
				{
					insertHelp = true;
				}
				CodeSnippetTypeMember dllImport = null;
				CodeSnippetTypeMember staticExtern = null;
				CodeMemberMethod method = null;
				CodeMemberMethod rawMethod = null;
				bool success = true;

				// All four members are built before any is added to the type. A failure in any
				// step leaves none of them in the wrapper, so an extern is never left without its
				// matching method.
				try
				{
					dllImport = CreateDllImportAttribute();
					staticExtern = CreateStaticExtern(vppFunc);
					// The parameter-name dictionary is refilled for each function before the
					// method bodies are built from it. Its order relative to the two Create calls
					// that follow therefore matters.
					FillParmNameDictionary(vppFunc);
					method = CreateMethodBodyForVppFunction(vppFunc, insertHelp);
					int errBufferIndex;
					rawMethod = CreateRawMethodBodyForVppFunction(vppFunc, insertHelp, out errBufferIndex);
				}
				catch
				{
					// Any exception is swallowed here, and the function is dropped quietly.
					// Clearing IncludeInTarget on both the function and its panel keeps them out
					// of later passes and out of the generated output.
					success = false;
					// This flag is also checked at the top of the loop, so a function excluded
					// here stays excluded on any later run over the same library.
					vppFunc.IncludeInTarget = false;
					vppFunc.FpPanel.IncludeInTarget = false;
				}

				if (success)
				{
					type.Members.Add(dllImport);
					type.Members.Add(staticExtern);
					type.Members.Add(method);
					type.Members.Add(rawMethod);
				}
			}
		} // CodeGenAddMemberFunctions()


		/// <summary>
		/// This method injects code into the method for the driver's Self Test function.
		/// It is implemented to remain general for multiple drivers but perform special
		/// operations when necessary for specific drivers.
		/// </summary>
		protected internal override void CodeGenKludgeSelfTest1(ref CodeMemberMethod method,
			bool doSelfTestInt32Kludge, string selfTestKludgeParmName)
		{
			// When the flag is false, nothing is emitted. The self-test method then keeps its
			// ordinary marshalling.
			if (doSelfTestInt32Kludge)
			{
                // //  IVI-C driver takes an int, not a short as specified.
				method.Statements.Add(new CodeCommentStatement("IVI-C driver takes an int, not a short as specified.", false));

                // //  The driver is illegal, but so many drivers do this
				method.Statements.Add(new CodeCommentStatement("The driver is illegal, but so many drivers do this", false));

                // //  that we will attempt to handle it.
				method.Statements.Add(new CodeCommentStatement("that we will attempt to handle it.", false));

				// CodeGenKludgeSelfTest2 reads a local by this same name. Both hooks must
				// therefore receive the same selfTestKludgeParmName, or the generated code will
				// not compile.
				CodeVariableDeclarationStatement var = new CodeVariableDeclarationStatement(typeof(Int32),
					selfTestKludgeParmName, new CodePrimitiveExpression(0));
				method.Statements.Add(var);
			}
		}

		/// <summary>
		/// This method injects code into the method for the driver's Self Test function.
		/// It is implemented to remain general for multiple drivers but perform special
		/// operations when necessary for specific drivers.
		/// </summary>
		protected internal override void CodeGenKludgeSelfTest2(ref CodeMemberMethod method,
			bool doSelfTestInt32Kludge, string selfTestKludgeParmName, VppFunction vppFunc)
		{
			if (doSelfTestInt32Kludge)
			{
				// //  convert will throw System.OverflowException if the short
				method.Statements.Add(new CodeCommentStatement("Convert will throw System.OverflowException if the short", false));

                // //  value does not fit in a int.
				method.Statements.Add(new CodeCommentStatement("value does not fit in a int.", false));

				ArrayList vppParameters = vppFunc.VppParameters;
				// The self-test result is taken to be the second driver parameter. A function with
				// fewer than two parameters makes this index throw ArgumentOutOfRangeException
				// while the code is being generated.
				VppParameter outParm = (VppParameter) vppParameters[1];
				CodeMethodInvokeExpression convert = new CodeMethodInvokeExpression();
				// The emitted call is Convert.ToInt16 on the Int32 local. A driver value outside
				// -32768..32767, for example 40000, makes the generated method throw
				// OverflowException at run time instead of truncating.
				convert.Method = new CodeMethodReferenceExpression(
					new CodeVariableReferenceExpression("Convert"), "ToInt16");
				convert.Parameters.Add(new CodeVariableReferenceExpression(selfTestKludgeParmName));
				// This writes the converted value into the method's translated output parameter.
				// Copying the local before the driver has filled it would only copy the 0 from
				// CodeGenKludgeSelfTest1, so this statement belongs after the call.
				CodeAssignStatement assign = new CodeAssignStatement(new CodeVariableReferenceExpression(
					outParm.TranslatedName), convert);
				method.Statements.Add(assign);
			}
		}
		#endregion

		#region IviC verification routines

		/// <summary>
		/// Verifies the ClearError function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnClearError(VppFunction func, TextWriter transResultLog)
		{
			if (func == null)
				return;

			// The array lists the expected parameter types in declaration order, starting with the
			// session.
			VerifyVppFunc(func, "ClearError", "ClearError",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session }); //ViSession
		} // VerifyInherentIviFnClearError()


		/// <summary>
		/// Verifies the ClearInterchangeWarnings function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnClearInterchangeWarnings(VppFunction func,
			TextWriter transResultLog)
		{
			// A null function means the driver lacks it. Nothing is checked or logged for it.
			if (func == null)
				return;

			VerifyVppFunc(func, "ClearInterchangeWarnings", 
				"ClearInterchangeWarnings",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session }); //ViSession
		} // VerifyInherentIviFnClearInterchangeWarnings()

		/// <summary>
		/// Verifies the Disable function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnDisable(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "Disable", 
				"Disable",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session }); //ViSession
		} // VerifyInherentIviFnDisable()

		/// <summary>
		/// Verifies the GetAttributeViInt32 function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnGetAttrViInt32(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "GetAttributeViInt32", 
				"GetAttributeViInt32",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.ConstantString, //ViConstString
				VppParameterType.Int32, //ViAttr
				VppParameterType.Int32Ptr }); //ViInt32*
		} // VerifyInherentIviFnGetAttrViInt32()

		/// <summary>
		/// Verifies the GetAttributeViReal64 function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnGetAttrViReal64(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "GetAttributeViReal64",
				"GetAttributeViReal64", transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.ConstantString, //ViConstString
				VppParameterType.Int32, //ViAttr
				VppParameterType.Real64Ptr });  //ViReal64*
		}  // VerifyInherentIviFnGetAttrViReal64()

		/// <summary>
		/// Verifies the GetAttributeViBoolean function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnGetAttrViBoolean(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			// ViBoolean out parameters are checked as Int16Ptr because ViBoolean is a 16-bit type
			// in VISA. The setters use VppParameterType.Boolean.
			VerifyVppFunc(func, "GetAttributeViBoolean",
				"GetAttributeViBoolean",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.ConstantString, //ViConstString
				VppParameterType.Int32, //ViAttr
				VppParameterType.Int16Ptr });  //ViBoolean*
		} // VerifyInherentIviFnGetAttrViBoolean()

		/// <summary>
		/// Verifies the GetAttributeViSession function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnGetAttrViSession(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "GetAttributeViSession",
				"GetAttributeViSession",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.ConstantString, //ViConstString
				VppParameterType.Int32, //ViAttr
				VppParameterType.SessionPtr });  //ViSession*
		} // VerifyInherentIviFnGetAttrViSession()

		/// <summary>
		/// Verifies the GetAttributeViString function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnGetAttrViString(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			// A buffer size of type ViInt32 comes before the ViString buffer it sizes.
			VerifyVppFunc(func, "GetAttributeViString",
				"GetAttributeViString",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.ConstantString, //ViConstString
				VppParameterType.Int32, //ViAttr
				VppParameterType.Int32, //ViInt32
				VppParameterType.String }); //ViString
		} // VerifyInherentIviFnGetAttrViString()

		/// <summary>
		/// Verifies the GetError function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnGetError(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;
			
			// The error code comes out through a pointer, followed by the buffer size and then the
			// description buffer.
			VerifyVppFunc(func, "GetError", "GetError",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.Int32Ptr, //ViInt32*
				VppParameterType.Int32, //ViInt32
				VppParameterType.String }); //ViString
		} // VerifyInherentIviFnGetError()
		
		/// <summary>
		/// Verifies the GetNextCoercionRecord function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnGetNextCoercionRecord(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			// The ViInt32 buffer size comes before the ViString buffer that receives the record.
			VerifyVppFunc(func, "GetNextCoercionRecord",
				"GetNextCoercionRecord",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.Int32, //ViInt32
				VppParameterType.String }); //ViString
		} // VerifyInherentIviFnGetNextCoercionRecord()

		/// <summary>
		/// Verifies the GetNextInterchangeWarning function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnGetNextInterchangeWarning(VppFunction func, 
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "GetNextInterchangeWarning",
				"GetNextInterchangeWarning",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.Int32, //ViInt32
				VppParameterType.String }); //ViString
		}  // VerifyInherentIviFnGetNextInterchangeWarning()

		/// <summary>
		/// Verifies the GetSpecificDriverCHandle function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnGetSpecificDriverCHandle(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;
			// The driver handle comes back through a ViSession pointer after the session.
			VerifyVppFunc(func, "GetSpecificDriverCHandle",
				"GetSpecificDriverCHandle", transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.SessionPtr }); //ViSession*
		} // VerifyInherentIviFnGetSpecificDriverCHandle()			

		/// <summary>
		/// Verifies the GetSpecificDriverIUnknownPtr function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnGetSpecificDriverIUnknownPtr(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;
			
			VerifyVppFunc(func, "GetSpecificDriverIUnknownPtr",
				"GetSpecificDriverIUnknownPtr",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.Int32Ptr }); //ViInt32*
		} // VerifyInherentIviFnGetSpecificDriverIUnknownPtr()

		/// <summary>
		/// Verifies the InvalidateAllAttributes function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnInvalidateAllAttributes(VppFunction func, 
			TextWriter transResultLog)
		{
			if (func == null)
				return;
			
			VerifyVppFunc(func, "InvalidateAllAttributes",
				"InvalidateAllAttributes",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session }); //ViSession
		} // VerifyInherentIviFnInvalidateAllAttributes()

		/// <summary>
		/// Verifies the LockSession function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnLockSession(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			// The second parameter is a ViBoolean pointer, so it is checked as Int16Ptr like the
			// other ViBoolean outputs.
			VerifyVppFunc(func, "LockSession", "LockSession",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.Int16Ptr }); //ViBoolean*
		} // VerifyInherentIviFnLockSession()

		/// <summary>
		/// Verifies the ResetInterchangeCheck function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnResetInterchangeCheck(VppFunction func, 
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "ResetInterchangeCheck",
				"ResetInterchangeCheck", transResultLog, new VppParameterType[] {
				VppParameterType.Session }); //ViSession
		} // VerifyInherentIviFnResetInterchangeCheck()
		
		/// <summary>
		/// Verifies the ResetWithDefaults function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnResetWithDefaults(VppFunction func, TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "ResetWithDefaults",
				"ResetWithDefaults", transResultLog, new VppParameterType[] {
				VppParameterType.Session }); //ViSession
		} // VerifyInherentIviFnResetWithDefaults()

		/// <summary>
		/// Verifies the SetAttributeViInt32 function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnSetAttrViInt32(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "SetAttributeViInt32",
				"SetAttributeViInt32",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.ConstantString, //ViConstString
				VppParameterType.Int32, //ViAttr
				VppParameterType.Int32 }); // ViInt32
		} // VerifyInherentIviFnSetAttrViInt32()

		/// <summary>
		/// Verifies the SetAttributeViReal64 function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnSetAttrViReal64(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "SetAttributeViReal64",
				"SetAttributeViReal64",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.ConstantString, //ViConstString
				VppParameterType.Int32, //ViAttr
				VppParameterType.Real64 }); // ViReal64
		} // VerifyInherentIviFnSetAttrViReal64()

		/// <summary>
		/// Verifies the SetAttributeViBoolean function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnSetAttrViBoolean(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "SetAttributeViBoolean",
				"SetAttributeViBoolean",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.ConstantString, //ViConstString
				VppParameterType.Int32, //ViAttr
				VppParameterType.Boolean }); // ViBoolean
		} // VerifyInherentIviFnSetAttrViBoolean()

		/// <summary>
		/// Verifies the SetAttributeViSession function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnSetAttrViSession(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			VerifyVppFunc(func, "SetAttributeViSession",
				"SetAttributeViSession",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.ConstantString, //ViConstString
				VppParameterType.Int32, //ViAttr
				VppParameterType.Session }); // ViSession
		} // VerifyInherentIviFnSetAttrViSession()

		/// <summary>
		/// Verifies the SetAttributeViString function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviFnSetAttrViString(VppFunction func,
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			// The value is an input here, so it is a ViConstString with no size. The getter, by
			// contrast, takes a size and a ViString buffer.
			VerifyVppFunc(func, "SetAttributeViString",
				"SetAttributeViString",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.ConstantString, //ViConstString
				VppParameterType.Int32, //ViAttr
				VppParameterType.ConstantString }); // ViConstString
		} // VerifyInherentIviFnSetAttrViString()
		
		/// <summary>
		/// Verifies the UnlockSession function.
		/// </summary>
		/// <param name="func"></param>
		private void VerifyInherentIviUnlockSession(VppFunction func, 
			TextWriter transResultLog)
		{
			if (func == null)
				return;

			// UnlockSession takes the same ViBoolean pointer as LockSession, so the two signatures
			// must stay alike.
			VerifyVppFunc(func, "UnlockSession",
				"UnlockSession",
				transResultLog, new VppParameterType[] {
				VppParameterType.Session, //ViSession
				VppParameterType.Int16Ptr }); // ViBoolean*
		} // VerifyInherentIviUnlockSession()
		#endregion
	} // class IviCWrapperImplementation
} // namespace Agilent.TMFramework.InstrumentDriverInterop.Design
