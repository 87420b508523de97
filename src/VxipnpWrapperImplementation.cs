using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Resources;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections.Specialized;
using Agilent.TMFramework;
using Agilent.TMFramework.InternalUtils;
using Agilent.TMFramework.InternalUtils.CodeGen;
using Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils;

// This class is an "internal global" type, it is only
// accessible internally by the TM Framework assemblies.
// Implementation classes may have public or protected classes
// as dictated by the implementation.
namespace Agilent.TMFramework.InstrumentDriverInterop.Design
{
	#region VxipnpWrapperImplementation class
	/// <summary>
	/// VPP-3.4 Generator and Class Templater.
	/// </summary>
	internal class VxipnpWrapperImplementation
	{
        #region Constants

        private const string m_YesNoEnumName = "YesNo";
        private const string m_OnOffEnumName = "OnOff";

        #endregion

        #region Fields
        /// <summary>
        /// string Resources used by the object.
        /// </summary>
        protected ResourceManager m_rm;
        private ResourceManager m_baseRm;

        /// <summary>
        /// VPP Library Info obtained from the param files.
        /// </summary>
        protected VppLibrary m_vppLibrary;

        /// <summary>
        /// The CodeDom generators.
        /// </summary>
        protected CodeDomProvider m_codeDomProvider;

        /// <summary>
        /// Code Generation Options from the CodeDom.
        /// </summary>
        protected CodeGeneratorOptions m_codeGenOptions;

        /// <summary>
        /// Params passed to the CodeDom during Compile.
        /// </summary>
        protected CompilerParameters m_compilerParameters;

        /// <summary>
        /// Library directories passed to the compile.
        /// </summary>
        protected string m_libDirs;

        /// <summary>
        /// Source code filename to write to.
        /// </summary>
        protected string m_csFileName;

        /// <summary>
        /// DLL filename to overwrite with wrapper.
        /// </summary>
        protected string m_dllFileName;

        /// <summary>
        /// XML doc filename to overwrite with doc comments.
        /// </summary>
        protected string m_docFileName;

        /// <summary>
        /// Should the XML doc comments be written out?
        /// </summary>
        protected bool m_generateXmlDocComments = true;

        /// <summary>
        /// Use to cancel long lasting wrapper generations.
        /// </summary>
        protected bool m_cancelWrapperGeneration;

        /// <summary>
        /// Should the assembly be delay-signed?
        /// </summary>
        protected bool m_delaySign = false;

        /// <summary>
        /// What Key file should be used to sign the assembly?
        /// </summary>
        protected string m_keyFileName = null;

        /// <summary>
        /// Results of the Wrapper compile step.
        /// </summary>
        protected CompilerResults m_results;

        /// <summary>
        /// StringDictionary used to guarantee that each dotNet Type
        /// identifier is unique.  They cannot have the same name for
        /// reserved words, parameter types, and other stuff.
        /// Used once per function, so it is always "current".
        /// </summary>
        protected StringDictionary m_parmNameDict;

        /// <summary>
        /// All namespaces generated will be placed here.
        /// </summary>
        protected string m_nameSpaceName = "Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers";

		#endregion

		#region Event Def'n and Code
		/// <summary>
		/// WrapperProgress event.
		/// </summary>
		public event ProgressUpdateEventHandler WrapperProgress;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor for the base class.
		/// </summary>
		/// <param name="fileNamePrefix">The file name prefix used to identify driver files.
		/// </param>
		/// <exception cref="System.ArgumentNullException">fileNamePrefix is
		/// null.
		/// </exception>
		/// <exception cref="System.ArgumentException">fileNamePrefix is
		/// not a VXIplug&amp;play driver.  Driver files are missing
		/// for the specified driver.
		/// </exception>
		/// <exception cref="System.IO.FileNotFoundException">Could not find the
		/// .fp file for fileNamePrefix.  It is required for translation to .NET.
		/// </exception>
		/// <exception cref="System.InvalidOperationException">VXIplug&amp;play
		/// driver install paths not found in registry.
		/// </exception>
		internal VxipnpWrapperImplementation(string fileNamePrefix)
            : this(fileNamePrefix, VppDriverType.VXIplugNplay, typeof(VxipnpWrapperImplementation))
		{
		}

        /// <summary>
        /// Constructor for the base class accepting a ResourceManager type.
        /// </summary>
        /// <param name="fileNamePrefix">The file name prefix used to identify driver files.
        /// </param>
        /// <param name="driverType">The type of the driver, VXIplug&amp;play or IVI-C.
        /// </param>
        /// <param name="rmType">Type to grab the ResourceManager from.  Might
        /// be a derived type not in this module.</param>
        /// <exception cref="System.ArgumentNullException">fileNamePrefix is
        /// null.
        /// </exception>
        /// <exception cref="System.ArgumentException">fileNamePrefix is
        /// not a driver.  Driver files are missing
        /// for the specified driver.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">Could not find the
        /// .fp file for fileNamePrefix.  It is required for translation to .NET.
        /// </exception>
        /// <exception cref="System.InvalidOperationException">Driver
        /// install paths not found in registry.
        /// </exception>
        internal VxipnpWrapperImplementation(string fileNamePrefix, VppDriverType driverType, Type rmType)
        {
            m_rm = new ResourceManager(rmType);

            // This is a bit of a hack, but if these are different, we're being
            // subclassed, so we're also part of an assembly that is separate from
            // ours.

            // If that's the case, then we should hang a resource manager off of 
            // the base which will be used in black hole cases.
            if (rmType != this.GetType())
            {
                m_baseRm = new ResourceManager(this.GetType());
            }

            m_vppLibrary = new VppLibrary(driverType, fileNamePrefix);
        }
        
        /// <summary>
        /// Constructor for the base class.
        /// </summary>
        /// <param name="driverType">The type of driver the information applies to.
        /// </param>
        /// <param name="rmType">Type of class to grab ResourceManager from.
        /// </param>
        /// <param name="prefix">The Prefix of the driver.
        /// </param>
        /// <param name="includeFileName">The instr driver's .h file.
        /// </param>
        /// <param name="fpFileName">The instr driver's .fp file.
        /// </param>
        /// <param name="dllFileName">The instr driver's .dll file.
        /// </param>
        internal VxipnpWrapperImplementation(VppDriverType driverType, Type rmType, string prefix, 
        string includeFileName, string fpFileName, string dllFileName)
		{
            m_rm = new ResourceManager(rmType);

            // This is a bit of a hack, but if these are different, we're being
            // subclassed, so we're also part of an assembly that is separate from
            // ours.

            // If that's the case, then we should hang a resource manager off of 
            // the base which will be used in black hole cases.
            if (rmType != this.GetType())
            {
                m_baseRm = new ResourceManager(this.GetType());
            }

            m_vppLibrary = new VppLibrary(driverType, prefix, includeFileName,
                fpFileName, dllFileName);
		}

		/// <summary>
        /// Constructor and registry check for all instrument drivers.
        /// </summary>
        /// <param name="prefix">The Prefix of the driver.
        /// </param>
        /// <param name="includeFileName">The instr driver's .h file.
        /// </param>
        /// <param name="fpFileName">The instr driver's .fp file.
        /// </param>
        /// <param name="dllFileName">The instr driver's .dll file.
        /// </param>
        /// <param name="keyFile">File containing key to sign assembly.
        /// </param>
        /// <param name="delaySign">Delay assembly signing?
        /// </param>
        internal VxipnpWrapperImplementation(string prefix, 
			string includeFileName, string fpFileName, string dllFileName, 
			string keyFile, bool delaySign) : 
            this(VppDriverType.VXIplugNplay, typeof(VxipnpWrapperImplementation),
            prefix, includeFileName, fpFileName, dllFileName)
		{
			// An empty key file name is rejected like null, so m_keyFileName is never an empty
			// string.
			if (keyFile == null || keyFile == String.Empty)
				throw new ArgumentNullException("keyFile");
            
			m_keyFileName = keyFile;
			m_delaySign = delaySign;
        }

        //Designed for the vxi123VxipnpWrapper
        internal VxipnpWrapperImplementation(object vppLib)
        {
            // This constructor reuses an already parsed library and sets no fallback resource
            // manager.
            m_rm = new ResourceManager(typeof(VxipnpWrapperImplementation));
            
            //Maintain existing parsed files
            m_vppLibrary = (VppLibrary)vppLib;
        }
		#endregion

        #region Read-only Public Properties
        /// <summary>
        /// Should XML Documentation comments be written into the generated code?
        /// </summary>
        internal bool GenerateXmlDocComments
        {
            get 
            {
                return m_generateXmlDocComments;
            }
            set 
            {
                m_generateXmlDocComments = value;
            }
        }

        /// <summary>
        /// Wrapper Namespace.
        /// </summary>
        internal string NameSpace
        {
            get { return m_nameSpaceName; }
        }

        /// <summary>
        /// Gets the Class Name of the driver.
        /// </summary>
        /// <remarks>The driver Prefix from the .fp file.
        /// </remarks>
        internal string ClassName
        {
            get { return m_vppLibrary.TranslatedPrefix; }
        }

        /// <summary>
        /// Compile parameters.  Charge away!
        /// </summary>
        internal CompilerParameters CompilerParameters
        {
            get { return m_compilerParameters; }
        }
        #endregion

        #region Read-write Public Properties
        /// <summary>
        /// Passed on to CodeDom compile, so lib's can be found
        /// for the generated wrapper compilation.
        /// </summary>
        internal string LibDirs
        {
            get { return m_libDirs; }
            set { m_libDirs = value; }
        }

        /// <summary>
        /// Gets the parsed driver library information.
        /// </summary>
        public VppLibrary VppLibrary
        {
            get 
            {
                return m_vppLibrary;
            }
        }
        #endregion

        #region Internal Properties.  So derived classes can differ
        /// <summary>
        /// Gets the exception type that will be generated when the
        /// driver registers an error.
        /// </summary>
        protected virtual Type RuntimeExceptionType
        {
            get 
            {
                return typeof(VxipnpException);
            }
        }

        private Type BaseClassType
        {
            get 
            {
                VppDriverType vppLibType = this.VppLibrary.DriverType;
                // The generated class derives from IviCDriver or VxipnpDriver according to the
                // driver type. Any other type cannot be wrapped.
                switch ( vppLibType )
                {
                    case VppDriverType.IviC:
                        return typeof(IviCDriver);
                    case VppDriverType.VXIplugNplay:
                        return typeof(VxipnpDriver);
                    default:
                        throw new InvalidOperationException(
                            "Unknown VppDriverType " + vppLibType.ToString());
                }
            }
        }

        #endregion 

        #region Methods

        #region Public Method of this Class
		/// <summary>
		/// Generates the VPP-3.4 Wrapper .NET assembly, and optionally
		/// source code to build assemblies.
		/// </summary>
		/// <returns>
		/// The exit code of this operation.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// codeDomProvider is an unknown CodeDom provider type.
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// codeDomProvider and codeGenOptions were null.
		/// </exception>
		/// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpParseIncludeFileException">
		/// An error while parsing the include file (.h).
		/// </exception> 
		/// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpParseFpFileException">
		/// An error while parsing the VXI Front pannel (.fp) Definition.
		/// </exception>
		/// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpTranslateException">
		/// An error with the original VXIplug&amp;play driver files.
		/// </exception>
		public virtual int GenerateWrapper()
		{
			return this.GenerateWrapper(null, null, null, null);
        }

		/// <summary>
		/// Generates the VPP-3.4 Wrapper .NET assembly, and optionally
		/// source code to build assemblies.
		/// </summary>
		/// <param name="csFileName">The full name of the file to write to.
		/// null means don't write the file.
		/// </param>
		/// <param name="nameSpaceName">The NameSpace to put the generated
		/// driver in.  null means leave as-is.
		/// </param>
		/// <param name="dllFileName">The full path of the target driver assembly.
		/// null means use InstallDir and &lt;ClassName&gt;Wrapper.dll.
		/// </param>
		/// <param name="docFileName">The full path of the target driver doc comments.
		/// null means use InstallDir and &lt;ClassName&gt;Wrapper.xml.
		/// </param>
		/// <returns>
		/// The exit code of this operation.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// codeDomProvider is an unknown CodeDom provider type.
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// codeDomProvider and codeGenOptions were null.
		/// </exception>
		/// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpParseIncludeFileException">
		/// An error while parsing the include file (.h).
		/// </exception> 
		/// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpParseFpFileException">
		/// An error while parsing the VXI Front pannel (.fp) Definition.
		/// </exception>
		/// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpTranslateException">
		/// An error with the original VXIplug&amp;play driver files.
		/// </exception>
		public virtual int GenerateWrapper(string csFileName, string nameSpaceName, string dllFileName, string docFileName)
		{
            TextWriter nullParseLogWriter = TextWriter.Null;

			return GenerateWrapper(csFileName, nameSpaceName, dllFileName, docFileName,
				nullParseLogWriter,  // Include Parse Log writer 
				nullParseLogWriter,  // FP Parser log writer
				nullParseLogWriter,  // Driver Verification and Translation log writer
				nullParseLogWriter); // Wrapper compile log writer
		}

		/// <summary>
		/// Generates the VPP-3.4 Wrapper .NET assembly, and optionally
		/// source code to build assemblies.
		/// </summary>
		/// <param name="csFileName">The full name of the file to write to.
		/// null means don't write the file.
		/// </param>
		/// <param name="nameSpaceName">The NameSpace to put the generated
		/// driver in.  null means leave as-is.
		/// </param>
		/// <param name="dllFileName">The full path of the target driver assembly.
		/// null means use InstallDir and &lt;ClassName&gt;Wrapper.dll.
		/// </param>
		/// <param name="docFileName">The full path of the target driver doc comments.
		/// null means use InstallDir and &lt;ClassName&gt;Wrapper.xml.
		/// </param>
		/// <param name="incResultsLog">Parse result log from the include file (.h).
		/// </param>
		/// <param name="fpResultsLog">Parse result log from the front panel file (.fp).
		/// </param>
		/// <param name="transResultsLog">Parse and Driver Verify and Translation log writer.
		/// </param>
		/// <param name="compileResultsLog">Wrapper compile log writer.
		/// </param>
		/// <returns>
		/// The exit code of this operation.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// codeDomProvider or codeGenOptions are null.
		/// </exception>
		/// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpParseIncludeFileException">
		/// An error while parsing the include file (.h).
		/// </exception> 
		/// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpParseFpFileException">
		/// An error while parsing the VXI Front pannel (.fp) Definition.
		/// </exception>
		/// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpTranslateException">
		/// An error with the original VXIplug&amp;play driver files.
		/// </exception>
		public virtual int GenerateWrapper(string csFileName, string nameSpaceName, string dllFileName, string docFileName,
		TextWriter incResultsLog, TextWriter fpResultsLog, TextWriter transResultsLog, TextWriter compileResultsLog)
		{
			// Do NOT dispose of codeProvider, I can't give it back to the caller.
			CodeDomProvider codeDomProvider = new Microsoft.CSharp.CSharpCodeProvider();

			// Do NOT dispose of codeOptions, I can't give it back to the caller.
			CodeGeneratorOptions codeOptions = new CodeGeneratorOptions();
			// "C" bracing puts opening braces on their own line in the generated source.
			codeOptions.BracingStyle = "C";

            // Call the other Overload with these pre-made parameters
			return GenerateWrapper(csFileName, nameSpaceName,
				dllFileName, docFileName, incResultsLog, 
				fpResultsLog, transResultsLog, compileResultsLog,
				codeDomProvider, codeOptions);
        }
        #endregion

        #region Internal or Protected Methods
        /// <summary>
        /// Generates the VPP-3.4 Wrapper .NET assembly, and optionally
        /// source code to build assemblies.
        /// </summary>
        /// <param name="csFileName">The full name of the file to write to.
        /// null means don't write a .cs file.
        /// </param>
        /// <param name="nameSpaceName">The NameSpace to put the generated
        /// driver in.  null means leave as-is.
        /// </param>
        /// <param name="dllFileName">The full name of the target driver assembly.
        /// null means combine the InstallDir with driver Prefix to
        /// generate a default.
        /// </param>
        /// <param name="docFileName">The full name of the target driver doc comments.
        /// null means combine the InstallDir with driver Prefix to
        /// generate a default.
        /// </param>
        /// <param name="incResultsLog">TextWriter of the .h file parser's messages.
        /// </param>
        /// <param name="fpResultsLog">TextWriter of the .fp file parser's messages.
        /// </param>
        /// <param name="transResultsLog">TextWriter of the Translation routines messages.
        /// </param>
        /// <param name="compileResultsLog">TextWriter of the .cs file creation and compile messages.
        /// </param>
        /// <param name="codeDomProvider"></param>
        /// <param name="codeGenOptions"></param>
        /// <returns>The compiler exit code.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// codeDomProvider or codeGenOptions are null.
        /// </exception>
        /// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpParseIncludeFileException">
        /// An error while parsing the include file (.h).
        /// </exception> 
        /// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpParseFpFileException">
        /// An error while parsing the VXI Front pannel (.fp) Definition.
        /// </exception>
        /// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpTranslateException">
        /// An error with the original VXIplug&amp;play driver files.
        /// </exception>
        protected internal virtual int GenerateWrapper(string csFileName, string nameSpaceName, 
        string dllFileName, string docFileName, TextWriter incResultsLog,
        TextWriter fpResultsLog, TextWriter transResultsLog,
        TextWriter compileResultsLog, CodeDomProvider codeDomProvider,
        CodeGeneratorOptions codeGenOptions)
        {
            // Init this incase of Cancel later.
            m_cancelWrapperGeneration = false;

            if (codeDomProvider == null)
                throw new ArgumentNullException("codeDomProvider");

            m_codeGenOptions = codeGenOptions;

            m_csFileName = csFileName;
            m_codeDomProvider = codeDomProvider;

            m_dllFileName = dllFileName;
            m_docFileName = docFileName;

            if (nameSpaceName != null)
                m_nameSpaceName = nameSpaceName;

            // Send user messages when wrappers are being created, so they
            // think we're alive.
            ProgressUpdateEventArgs e = new ProgressUpdateEventArgs(GetResourceString("Vpp_Progress_ParseInclude"), 5);
            OnWrapperProgress(e);

            // Order this code does things in is important.
            ParseIncludeFile(incResultsLog);

            // If user cancelled above, exit.
            if (m_cancelWrapperGeneration)
                return -1;

            e = new ProgressUpdateEventArgs(
                GetResourceString("Vpp_Progress_ParseFp"), 20);
            OnWrapperProgress(e);

            ParseFpFile(fpResultsLog, incResultsLog);

            // If user cancelled above, exit.
            if (m_cancelWrapperGeneration)
                return -1;

            e = new ProgressUpdateEventArgs(
                GetResourceString("Vpp_Progress_Translate"), 40);
            OnWrapperProgress(e);

            TranslateVppFunctionParameterInfo(transResultsLog);

            // Verify enums dotNet names don't conflict with identifiers used in wrapper class
            VppTranslator.TranslateIncludeDefinesToEnums(m_vppLibrary, transResultsLog);

            // If user cancelled above, exit.
            if (m_cancelWrapperGeneration)
                return -1;

            e = new ProgressUpdateEventArgs(
                GetResourceString("Vpp_Progress_VerifyFunctionsInDll"), 60);
            OnWrapperProgress(e);

            // Warn user of any problems, but don't kill the translation, they
            // may just have a bad FP file, and we need to see if all other
            // functions still work.

            string driverDllFileName = m_vppLibrary.DllFileName;

            // Verify that the driver dll at least has the IVI-C/VXIplug&play
            // suffix.  If it's not there the user likely renamed the driver.
            if (driverDllFileName.IndexOf("_32.dll") < 0)
            {
                string driverFileName = System.IO.Path.GetFileName(driverDllFileName);
                string suggestedFileName = m_vppLibrary.FileNamePrefix + "_32.dll";

                WriteWarningLog("Warning_DllName_Incorrect",
                    driverFileName, suggestedFileName, transResultsLog);
            }

            // If user cancelled above, exit.
            if (m_cancelWrapperGeneration)
                return -1;

            e = new ProgressUpdateEventArgs(
                GetResourceString("Vpp_Progress_VerifyRequiredVxipnpFunctionsExist"), 70);
            OnWrapperProgress(e);

            // This check must run before any code generation. VerifyVppFunc sets
            // SelfTestFunctionHasViPInt32, and CreateMethodBodyForVppFunction reads that flag to
            // decide whether to emit the self_test int kludge.
            VerifyRequiredFunctionSignatures(transResultsLog);

            SetTargetFileNames();

            // The source file is written from a fresh namespace tree, and CompileAssembly builds
            // the tree again. What is saved matches what is compiled only because generation is
            // deterministic.
            GenerateWrapperSourceFile();

            // If user cancelled above, exit.
            if (m_cancelWrapperGeneration)
                return -1;

            e = new ProgressUpdateEventArgs(
                GetResourceString("Vpp_Progress_GenerateWrapper"), 85);
            OnWrapperProgress(e);

            CompileWrapper(compileResultsLog);

            // If user cancelled above, exit.
            if (m_cancelWrapperGeneration)
                return -1;

            int nativeCompilerReturnValue;
            // A cancelled run returns -1 above. A null result also reports -1, and otherwise the
            // compiler's own exit code is returned, where 0 normally means success.
            if (m_results == null)
            {
                nativeCompilerReturnValue = -1;
            }
            else
            {
                nativeCompilerReturnValue =
                    m_results.NativeCompilerReturnValue;
            }
            return nativeCompilerReturnValue;
        }

        /// <summary>
        /// Emits all instrument driver source code based on the VPP-3.4 
        /// specification and Front Panel Control
        /// Library data.  Allows the caller to inspect or save the
        /// generated source code.
        /// </summary>
        /// <param name="output">The TextWriter to write the C# source code to.
        /// </param>
        protected internal void EmitSourceCode(TextWriter output)
        {
            CodeNamespace codeNamespace = CreateCodeNamespace();

            StringWriter writer = null;
            try 
            {
                writer = new StringWriter();
                ICodeGenerator generator = m_codeDomProvider.CreateGenerator(writer);
                generator.GenerateCodeFromNamespace(codeNamespace, output, m_codeGenOptions);
            }
            finally
            {
                if( writer != null )
                {
                    writer.Close();
                }
                writer = null;
            }
        }

        /// <summary>
        /// Signals wrapper generation to exit as quickly as possible.
        /// </summary>
        internal void CancelWrapperGeneration()
        {
            // Cancellation is only polled between steps, so a step already running finishes before
            // generation stops.
            m_cancelWrapperGeneration = true;
        }

        /// <summary>
        /// Generates an OnWrapperProgress event to send to the caller.
        /// </summary>
        /// <param name="e"></param>
        protected internal void OnWrapperProgress(ProgressUpdateEventArgs e)
        {
            if (this.WrapperProgress != null)
                this.WrapperProgress(this, e);
        }

        /// <summary>
        /// Invokes the underlying CodeDom to compile the driver.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        protected internal virtual CompilerResults CompileAssembly(CompilerParameters parameters)
        {
            // Add company attribute.
            CodeNamespace codeNamespace = CreateCodeNamespace();
            CodeCompileUnit codeCompileUnit = new CodeCompileUnit();
            codeCompileUnit.Namespaces.Add(codeNamespace);

            string companyName = "Agilent Technologies, Inc.";

            CodeAttributeDeclaration attributeDeclaration = 
                new CodeAttributeDeclaration(
                "System.Reflection.AssemblyCompanyAttribute",  
                new CodeAttributeArgument(new CodePrimitiveExpression(companyName)));
            codeCompileUnit.AssemblyCustomAttributes.Add(attributeDeclaration);

            // Copy the copyright of the assembly creating the wrapper, if any.
            object[] customAttributes = this.GetType().Assembly.
                GetCustomAttributes(
                typeof(System.Reflection.AssemblyCopyrightAttribute), true);

            string copyrightInfo = String.Empty;
            for (int ndx=0; ndx<customAttributes.Length; ndx++)
            {                
                AssemblyCopyrightAttribute copyright = 
                    customAttributes[ndx] as AssemblyCopyrightAttribute;

                if (copyright != null)
                {
                    copyrightInfo = copyright.Copyright;
                    break;
                }
            }


            if (copyrightInfo != String.Empty)
            {
                attributeDeclaration = 
                    new CodeAttributeDeclaration(
                    "System.Reflection.AssemblyCopyrightAttribute",  
                    new CodeAttributeArgument(new CodePrimitiveExpression(copyrightInfo)));
                codeCompileUnit.AssemblyCustomAttributes.Add(attributeDeclaration);
            }
			
            // Now put out a bit of the Translation information into the target assembly

            string externalOrInternal = this.GetType().Name;

            string internalDescription 
                = "VXIplug&play Driver Wrapper, generated by the Agilent T&M Framework " 
                + externalOrInternal;

            attributeDeclaration = 
                new CodeAttributeDeclaration(
                "System.Reflection.AssemblyDescriptionAttribute",  
                new CodeAttributeArgument(new CodePrimitiveExpression(internalDescription)));
            codeCompileUnit.AssemblyCustomAttributes.Add(attributeDeclaration);


            // Build this driver's Version Number from
            // the version number of this assembly.
            string versionString = "0.0.0.0";
            Version v = this.GetType().Module.Assembly.GetName().Version;
            if( v != null)
            {
                versionString = String.Format("{0}.{1}.0.0", 
                    v.Major.ToString(), v.Minor.ToString());
            }

            // put this driver's version number in the component
            attributeDeclaration = 
                new CodeAttributeDeclaration(
                "System.Reflection.AssemblyVersionAttribute",  
                new CodeAttributeArgument(new CodePrimitiveExpression(versionString)));
            codeCompileUnit.AssemblyCustomAttributes.Add(attributeDeclaration);


            // Now put out a bit of the Translation information into the target assembly
            // This information is also duplicated in the resource file for use by
            // the driver wizard.
            string driverPrefix = ClassName;
            string driverNameSpace = NameSpace;

            // The configuration attribute records "<class name> <namespace>". Readers parse it
            // back from that single space-separated string.
            string assemblyDescription = driverPrefix + " " + driverNameSpace;

            attributeDeclaration = 
                new CodeAttributeDeclaration(
                "System.Reflection.AssemblyConfigurationAttribute",  
                new CodeAttributeArgument(new CodePrimitiveExpression(assemblyDescription)));
            codeCompileUnit.AssemblyCustomAttributes.Add(attributeDeclaration);

            // If we're using a keyfile for signing, this is placed in
            // the assembly metadata.
            if (m_keyFileName != null)
            {
                attributeDeclaration = 
                    new CodeAttributeDeclaration(
                    "System.Reflection.AssemblyDelaySignAttribute",
                    new CodeAttributeArgument(new CodePrimitiveExpression(m_delaySign)));
                codeCompileUnit.AssemblyCustomAttributes.Add(attributeDeclaration);

                attributeDeclaration = 
                    new CodeAttributeDeclaration(
                    "System.Reflection.AssemblyKeyFileAttribute", 
                    new CodeAttributeArgument(new CodePrimitiveExpression(m_keyFileName)));
                codeCompileUnit.AssemblyCustomAttributes.Add(attributeDeclaration);
            }
			
            return m_codeDomProvider.CompileAssemblyFromDom(parameters, codeCompileUnit);
        }

        /// <summary>
        /// Creates the C# Namespace (translation) for an instrument driver
        /// given a VppLibrary with all driver information required for the task.
        /// </summary>
        /// <returns></returns>
        protected internal virtual CodeNamespace CreateCodeNamespace()
        {
            CodeNamespace code = new CodeNamespace(m_nameSpaceName);

            // Put comments at the top listing driver name, version, etc.
            string version = CodeDomUtils.GetAutoGeneratedHeaderComment();
            CodeDomUtils.AddSummaryComments(version,
                code.Comments, false);

            CodeGenAddNamespaceImports(ref code);

            CodeTypeDeclaration type = CodeGenCreateWrapperClass();
            code.Types.Add(type);

            // Add comments from the FP file listing the driver name
            // General info, version, class usage, etc.
            CodeGenAddHeaderComments(ref type);

            // Add the exern and inherited driver functions:
            // DllImport attributes and references to these functions
            // close(), init() etc.
            CodeGenCreateBoilerplateFunctions(ref type);

            // enums come before functions because functions
            // will use the enums in their signature and method body.
            // We could forward declare, but it's easier to just not muss.
            CodeGenAddEnums(ref type);

            // All VXIplug&play instrument driver functions (except init/close),
            // Such as driver specific functions.
            CodeGenAddMemberFunctions(ref type);

            return code;
        }

        /// <summary>
        /// Generates the DLL Import attribute.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.IO.FileNotFoundException">
        /// Driver dll file could not be located.
        /// </exception>
        protected internal virtual CodeSnippetTypeMember CreateDllImportAttribute()
        {
            CodeSnippetTypeMember snippet = new CodeSnippetTypeMember();

            // FileName is fqPath to \VXIPNP\WinNT\BIN\dll
            string driverDllName = m_vppLibrary.DllFileName;
            // The extern needs a DLL name. Without one, the expected "<prefix>_32.dll" is reported
            // as missing.
            if (driverDllName == null || driverDllName == String.Empty)
            {
                string prefix32dllname = m_vppLibrary.FileNamePrefix + "_32.dll";
                string fileDoesNotExist = String.Format(
                    GetResourceString("NoGen_FileDoesNotExist"), prefix32dllname);
                throw new FileNotFoundException(fileDoesNotExist, prefix32dllname);
            }
            string fileName = System.IO.Path.GetFileName(driverDllName);
            // Only the file name goes into DllImport, so the driver DLL is found through the
            // normal DLL search path at run time, not at its build-time location.
            snippet.Text = "[DllImport(\"" + fileName + "\")]";

            return snippet;
        }


        /// <summary>
        /// Generates the Driver extern static functions.
        /// </summary>
        /// <returns></returns>
        protected internal virtual CodeSnippetTypeMember CreateStaticExtern(VppFunction vppFunc)
        {
            // Code a normal extern so I can print it out as my reference,
            // but use CodeSnippetTypeMember to shirk work.
            //
            // NOT CodeMemberMethod.
            CodeSnippetTypeMember snippet = new CodeSnippetTypeMember();

            snippet.Text = "private static extern int ";
            string origFuncName = vppFunc.OriginalFunctionName;
            snippet.Text += origFuncName + "(";

            // Okay, we've got the method signature, handle each parameter.
            ArrayList parms = vppFunc.VppParameters;
            int numParms = parms.Count;
            bool needComma = false;

            for (int ndx=0; ndx<numParms; ndx++)
            {
                VppParameter vppParm = (VppParameter) parms[ndx];

                //"bool shouldBeIn, int viSession, ViInt32 selfTestResult" would yield "in int viSession, ref Int32 selfTestResult"
                string origParmName = vppParm.TranslatedName;
                VppParameterType origType = vppParm.TranslatedType;

                CodeTypeReference refRef = 
                    VppParameter.CodeTypeReferenceForVppParameterType(origType);

                string refRefName = refRef.BaseType;

                // Add [] to end of array types - we make the external a [] for pinning
                if (refRef.ArrayRank != 0)
                    refRefName += "[]";

                FieldDirection direction = VppParameter.FieldDirectionForVppParameterType(origType);

                // We cannot call a ViString in ref-mode using the VXIplug&play drivers
                // since the drivers can potentially return up to 1017 bytes
                // in a ViString return.  Therefore we MUST use String and StringBuilder
                // types 'hidden' under C# layer.
                if ( (direction == FieldDirection.Ref)
                    &&
                   (refRef.BaseType == typeof(string).ToString()) )
                {
                    // Force conversion to StringBuilder later.
                    direction = FieldDirection.In;
                    refRefName = "StringBuilder";
                }
				
                if (needComma)
                    snippet.Text += ", ";

                // The In direction is left implicit. "Ref" and "Out" become the C# keywords "ref"
                // and "out".
                if (direction != FieldDirection.In)
                {
                    string out_in_ref = direction.ToString();
                    out_in_ref = out_in_ref.ToLower();

                    snippet.Text += out_in_ref + " ";
                }
				
                snippet.Text += refRefName + " " + origParmName;
				
                needComma = true;
            }

            snippet.Text += ");\n";

            return snippet;
        }

        /// <summary>
        /// Generates the default constructor.
        /// </summary>
        /// <returns></returns>
        protected internal virtual CodeConstructor CreateDefaultConstructor()
        {
            CodeConstructor constructor = new CodeConstructor();

            constructor.Name = m_vppLibrary.TranslatedPrefix;

            // Can't use CodeMemberMethod.Attributes because some
            // member abstractions listed below don't make sense.
            constructor.Attributes = MemberAttributes.Public;

            // Add Constructor Arguments commonly needed
            string resourceName = "resourceName";
            CodeParameterDeclarationExpression parm = 
                new CodeParameterDeclarationExpression(typeof(string), resourceName);
            constructor.Parameters.Add(parm);

            CodeVariableReferenceExpression resourceNameVarRef =
                new CodeVariableReferenceExpression(resourceName);

            // ChainedConstructorArgs produces this(resourceName, true, true). The default
            // constructor therefore does nothing itself and relies on the three-argument
            // constructor that is also emitted.
            constructor.ChainedConstructorArgs.Add(resourceNameVarRef);
            // idQuery
            constructor.ChainedConstructorArgs.Add(new CodePrimitiveExpression(true));
            // initReset
            constructor.ChainedConstructorArgs.Add(new CodePrimitiveExpression(true));

            // Add Doc comments
            string descriptionStr = null;

            if (m_generateXmlDocComments)
            {
                descriptionStr =
                    "Creates and initializes an instance of a .NET wrapper for the \n" +
                    "VXIplug&amp;play driver &quot;" + m_vppLibrary.BestPrefix + "&quot;.  " +
                    "idQuery and reset are <see langword=\"true\" />.";
            }
            else
            {
                descriptionStr =
                    "Creates and initializes an instance of a .NET wrapper for the \n" +
						"VXIplug&play driver \"" + m_vppLibrary.BestPrefix + "\".  " +
                    "idQuery and reset are <see langword=\"true\" />.";
            }

            CodeDomUtils.AddSummaryComments(descriptionStr,
                constructor.Comments, m_generateXmlDocComments);

            string parmDescStr = "VISA-style address to the instrument.";
            CodeDomUtils.AddParamComments(resourceName, parmDescStr,
                constructor.Comments, m_generateXmlDocComments);

            constructor.Statements.Add(new CodeCommentStatement(
                "Other constructor does all the work"));

            return constructor;
        }

        /// <summary>
        /// Generates a .NET constructor for an instrument driver given the
        /// init function parameters.
        /// </summary>
        /// <param name="initFunc"></param>
        /// <returns></returns>
        protected internal virtual CodeConstructor CreateConstructor2(VppFunction initFunc)
        {
            CodeConstructor constructor = new CodeConstructor();

            constructor.Name = m_vppLibrary.TranslatedPrefix;

            // Can't use CodeMemberMethod.Attributes because some
            // member abstractions listed below don't make sense.
            constructor.Attributes = MemberAttributes.Public;

            // Add Constructor Arguments commonly needed
            string resourceName = "resourceName";
            CodeParameterDeclarationExpression parm = 
                new CodeParameterDeclarationExpression(typeof(string), resourceName);
            constructor.Parameters.Add(parm);

            string idQuery = "idQuery";
            parm = new CodeParameterDeclarationExpression(typeof(bool), idQuery);
            constructor.Parameters.Add(parm);

            string initReset = "reset";
            parm = new CodeParameterDeclarationExpression(typeof(bool), initReset);
            constructor.Parameters.Add(parm);

            // base(resourceName, idQuery, resetDevice);
            CodeVariableReferenceExpression varRef = 
                new CodeVariableReferenceExpression(resourceName);
            constructor.BaseConstructorArgs.Add(varRef);

            varRef = 
                new CodeVariableReferenceExpression(idQuery);
            constructor.BaseConstructorArgs.Add(varRef);

            varRef = 
                new CodeVariableReferenceExpression(initReset);
            constructor.BaseConstructorArgs.Add(varRef);

            // Add Doc comments
            string descriptionStr = null;

            if (m_generateXmlDocComments)
            {
                descriptionStr =
                    "Creates and initializes an instance of a .NET wrapper for the \n" +
                    "VXIplug&amp;play driver &quot;" + m_vppLibrary.BestPrefix + "&quot;.";
            }
            else
            {
                descriptionStr =
                    "Creates and initializes an instance of a .NET wrapper for the \n" +
						"VXIplug&play driver \"" + m_vppLibrary.BestPrefix + "\".";
            }

            CodeDomUtils.AddSummaryComments(descriptionStr,
                constructor.Comments, m_generateXmlDocComments);

            string parmDescStr = "VISA-style address to the instrument.";
            CodeDomUtils.AddParamComments(resourceName, parmDescStr,
                constructor.Comments, m_generateXmlDocComments);
            parmDescStr = "Perform In-System Verification - verify the identity of the \n" +
                "instrument.  If <see langword=\"true\" /> perform verification.";
            CodeDomUtils.AddParamComments(idQuery, parmDescStr,
                constructor.Comments, m_generateXmlDocComments);
            parmDescStr = "Perform Reset Operation - place the instrument in a pre-defined\n" +
                "reset state, identical to the state resulting from the \n" +
                "Reset() method.  If <see langword=\"true\" /> perform reset.";
            CodeDomUtils.AddParamComments(initReset, parmDescStr,
                constructor.Comments, m_generateXmlDocComments);

            // Because a derived driver may choose to create TWO constructors
            // on a second path, the m_disposed variable must be initialized
            // here for the constructor since m_disposed is no longer part of
            // abstract ViDriver.
            CodeAssignStatement assignStmt = new CodeAssignStatement(
                new CodeFieldReferenceExpression(
                new CodeThisReferenceExpression(), "m_disposed"),
                new CodePrimitiveExpression(false));

            constructor.Statements.Add(assignStmt);

            // R02 Changes
            // This function is supposed to init the driver.
            // It calls driver's init() function.
            // int viSessionHandle = VisaConstants.Null;
            CodePropertyReferenceExpression propertyRef = 
                new CodePropertyReferenceExpression(
                    new CodeVariableReferenceExpression("VisaConstants"), "Null");

            string viSessionHandle = "viSessionHandle";
            CodeVariableDeclarationStatement nullSessionStmt = 
                new CodeVariableDeclarationStatement(typeof(int), 
                    viSessionHandle, propertyRef);
            constructor.Statements.Add(nullSessionStmt);

            constructor.Statements.Add(new CodeCommentStatement(
                "Call driver's init() function."));
            constructor.Statements.Add(new CodeCommentStatement(
                "If the function is not in the DLL, it throws"));
            constructor.Statements.Add(new CodeCommentStatement(
                "System.EntryPointNotFoundException"));
            // res = init(...);
            CodeMethodInvokeExpression method = new CodeMethodInvokeExpression();
            method.Method = new CodeMethodReferenceExpression(
                null, initFunc.OriginalFunctionName);

            // These are base-class properties, which are assumed to be populated by the base
            // constructor call before this body runs.
            method.Parameters.Add(new CodeVariableReferenceExpression(
                "ResourceName"));
            method.Parameters.Add(new CodeVariableReferenceExpression(
                "IdQueryOnInit"));
            method.Parameters.Add(new CodeVariableReferenceExpression(
                "ResetOnInit"));

            // viSession as a CodeDirectionExpression to give its ref modifier.
            method.Parameters.Add(new CodeDirectionExpression(
                FieldDirection.Ref, 
                new CodeVariableReferenceExpression(viSessionHandle)));

            string status = "status";
            CodeVariableDeclarationStatement declStatement = 
                new CodeVariableDeclarationStatement(typeof(int), status, method);

            constructor.Statements.Add(declStatement);

            // SetViSessionHandle() should throw an exception
            // on error conditions.
            method = new CodeMethodInvokeExpression();
            method.Method = new CodeMethodReferenceExpression(
                new CodeBaseReferenceExpression(), "SetViSessionHandle");
            method.Parameters.Add(
                new CodeVariableReferenceExpression(viSessionHandle));
            // The handle returned by init is stored before the status is checked. Dispose can then
            // still close a session that init opened with a warning.
            constructor.Statements.Add(method);

            // R02 Changes
            // Use LastStatusCode instead of storing result in a new
            // IviCDriver member variable
            method = new CodeMethodInvokeExpression();
            method.Method = new CodeMethodReferenceExpression(
                new CodeBaseReferenceExpression(), "SetLastStatusCode");
            method.Parameters.Add(
                new CodeVariableReferenceExpression(status));
            constructor.Statements.Add(method);

            // if (result < 0)
            CodeConditionStatement ifStatement = new CodeConditionStatement();
            constructor.Statements.Add(ifStatement);
            // VisaUtil.Failed(viStat);
            method = new CodeMethodInvokeExpression();
            method.Method = new CodeMethodReferenceExpression(
                new CodeVariableReferenceExpression("VisaUtil"), "Failed");
            method.Parameters.Add(
                new CodePropertyReferenceExpression(
                new CodeBaseReferenceExpression(), "LastStatusCode"));
            // Only a status that VisaUtil.Failed treats as an error throws. Warnings are kept in
            // LastStatusCode and construction succeeds.
            ifStatement.Condition = method;

            string formattedStr = "formatted";
            CodeVariableDeclarationStatement stmtFormatted = 
                new CodeVariableDeclarationStatement(typeof(string), formattedStr);
            ifStatement.TrueStatements.Add(stmtFormatted);
            method = new CodeMethodInvokeExpression();
            method.Method = new CodeMethodReferenceExpression(
                new CodeBaseReferenceExpression(), "GenerateErrorMessage");
            CodeAssignStatement assignStatement = new CodeAssignStatement();
            assignStatement.Left = 
                new CodeVariableReferenceExpression(formattedStr);
            assignStatement.Right = method;
            ifStatement.TrueStatements.Add(assignStatement);

            CodeThrowExceptionStatement throwStmt = 
                new CodeThrowExceptionStatement();

            CodeObjectCreateExpression ocExpress = 
                new CodeObjectCreateExpression();
            ocExpress.CreateType = 
                new CodeTypeReference(RuntimeExceptionType);

            ocExpress.Parameters.Add(
                new CodeVariableReferenceExpression(formattedStr));
            ocExpress.Parameters.Add(
                new CodePropertyReferenceExpression(
                new CodeBaseReferenceExpression(), "LastStatusCode"));
 
            throwStmt.ToThrow = ocExpress;
            ifStatement.TrueStatements.Add(throwStmt);

            constructor.Statements.Add(new CodeCommentStatement(
                "Else it was a Warning.  Onus is on User to check"));
            constructor.Statements.Add(new CodeCommentStatement(
                "LastStatusCode for warnings."));

            // Done with Constructor.
            return constructor;
        }

        /// <summary>
        /// Support routine for errors during driver instantiation.
        /// </summary>
        protected CodeConditionStatement AddVppInitErrorHandling(string statusVarName,
            string extraInfoVarName, string ConstantsName)
        {
            CodeConditionStatement ifStatement = new CodeConditionStatement();

            // If status == Vxipnp.Error_ResourceNotFound
            CodeBinaryOperatorExpression binaryOp = new CodeBinaryOperatorExpression();
            binaryOp.Left = new CodeVariableReferenceExpression(statusVarName);
            binaryOp.Right = new CodePropertyReferenceExpression(
                new CodeVariableReferenceExpression(ConstantsName),
                "ViErrorResourceNotFound");
            binaryOp.Operator = CodeBinaryOperatorType.IdentityEquality;
            ifStatement.Condition = binaryOp;
            // extraInfo = Rm.GetString("Vxipnp_Error_ViErrorResourceNotFound", ci);
            CodeMethodInvokeExpression method = new CodeMethodInvokeExpression();
            CodePropertyReferenceExpression propertyRef = 
                new CodePropertyReferenceExpression(
                new CodeVariableReferenceExpression(BaseClassType.ToString()), 
                "Rm");

            method.Method = new CodeMethodReferenceExpression(propertyRef, "GetString");
            method.Parameters.Add(new CodePrimitiveExpression("Vxipnp_Error_ResourceNotFound"));

            CodeAssignStatement assignStmt = new CodeAssignStatement();
            assignStmt.Left = new CodeVariableReferenceExpression(extraInfoVarName);
            assignStmt.Right = method;
            ifStatement.TrueStatements.Add(assignStmt);

            CodeConditionStatement elseIf1 = AddElseIf(statusVarName,
                extraInfoVarName, ConstantsName,
                "ErrorParameter1", "Vxipnp_Error_Parameter1");
            ifStatement.FalseStatements.Add(elseIf1);

            CodeConditionStatement elseIf2 = AddElseIf(statusVarName,
                extraInfoVarName, ConstantsName,
                "ErrorParameter2", "Vxipnp_Error_Parameter2");
            elseIf1.FalseStatements.Add(elseIf2);

            CodeConditionStatement elseIf3 = AddElseIf(statusVarName,
                extraInfoVarName, ConstantsName,
                "ErrorParameter3", "Vxipnp_Error_Parameter3");
            elseIf2.FalseStatements.Add(elseIf3);

            CodeConditionStatement elseIf4 = AddElseIf(statusVarName,
                extraInfoVarName, ConstantsName,
                "ErrorParameter4", "Vxipnp_Error_Parameter4");
            elseIf3.FalseStatements.Add(elseIf4);

            CodeConditionStatement elseIf5 = AddElseIf(statusVarName,
                extraInfoVarName, ConstantsName,
                "ErrorParameter5", "Vxipnp_Error_Parameter5");
            elseIf4.FalseStatements.Add(elseIf5);

            CodeConditionStatement elseIf6 = AddElseIf(statusVarName,
                extraInfoVarName, ConstantsName,
                "ErrorParameter6", "Vxipnp_Error_Parameter6");
            elseIf5.FalseStatements.Add(elseIf6);

            CodeConditionStatement elseIf7 = AddElseIf(statusVarName,
                extraInfoVarName, ConstantsName,
                "ErrorParameter7", "Vxipnp_Error_Parameter7");
            elseIf6.FalseStatements.Add(elseIf7);

            CodeConditionStatement elseIf8 = AddElseIf(statusVarName,
                extraInfoVarName, ConstantsName,
                "ErrorParameter8", "Vxipnp_Error_Parameter8");
            elseIf7.FalseStatements.Add(elseIf8);

            CodeConditionStatement elseIf9 = AddElseIf(statusVarName,
                extraInfoVarName, ConstantsName,
                "ErrorIdQueryFailed", "Vxipnp_Error_FailIdQuery");
            elseIf8.FalseStatements.Add(elseIf9);

            CodeConditionStatement elseIf10 = AddElseIf(statusVarName,
                extraInfoVarName, ConstantsName,
                "ErrorInvalidResponse", "Vxipnp_Error_InvResponse");
            elseIf9.FalseStatements.Add(elseIf10);

            // Cannot end in else, because this signifies the end of the if-else
            // chain and the caller may want more else-ifs.
            return ifStatement;
        }

        private CodeConditionStatement AddElseIf(string statusVarName,
            string extraInfoVarName, string ConstantsName,
            string VxipnpConstantProperty, string resxErrorString)
        {
            CodeConditionStatement elseIfStatement = new CodeConditionStatement();

            // If Status ==  ErrorParameter1
            CodeBinaryOperatorExpression binaryOp = new CodeBinaryOperatorExpression();
            binaryOp.Left = new CodeVariableReferenceExpression(statusVarName);
            binaryOp.Right = new CodePropertyReferenceExpression(
                new CodeVariableReferenceExpression(ConstantsName),
                VxipnpConstantProperty);
            binaryOp.Operator = CodeBinaryOperatorType.IdentityEquality;
            elseIfStatement.Condition = binaryOp;

            // extraInfo = Rm.GetString("Vxipnp_Error_Parameter1", ci);
            CodeMethodInvokeExpression method = new CodeMethodInvokeExpression();
            CodePropertyReferenceExpression propertyRef = 
                new CodePropertyReferenceExpression(
                new CodeVariableReferenceExpression(BaseClassType.ToString()), 
                "Rm");

            method.Method = new CodeMethodReferenceExpression(propertyRef, "GetString");
            method.Parameters.Add(new CodePrimitiveExpression(resxErrorString));

            CodeAssignStatement assignStmt = new CodeAssignStatement();
            assignStmt.Left = new CodeVariableReferenceExpression(extraInfoVarName);
            assignStmt.Right = method;
            elseIfStatement.TrueStatements.Add(assignStmt);

            return elseIfStatement;
        }
		
        /// <summary>
        /// Creates the Dispose() method for the instrument driver class.
        /// </summary>
        /// <param name="closeFunc"></param>
        /// <returns></returns>
        protected internal virtual CodeMemberMethod CreateDisposeMethodBody(VppFunction closeFunc)
        {
            // protected override void Dispose(bool)
            CodeMemberMethod method = new CodeMemberMethod();
            method.Name = "Dispose";
            // Override together with Family produces "protected override", which matches the base
            // class's Dispose(bool).
            method.Attributes =  MemberAttributes.Override | MemberAttributes.Family;

            // Declare the parameter to the function.
            string parmName = "disposing";
            CodeParameterDeclarationExpression parm = 
                new CodeParameterDeclarationExpression(typeof(bool), parmName);
            method.Parameters.Add(parm);

            string disposeDescStr = 
                "Standard .NET method of finalizing or closing an object.\n" +
                "Do not override Close(), implement standard .NET Dispose() instead.\n" +
                "Base class has Close() that calls me.";

            CodeDomUtils.AddSummaryComments(disposeDescStr,
                method.Comments, m_generateXmlDocComments);

            string parmDescStr = 
                "If disposing equals <see langword=\"true\" /> , the method has been \n" +
                "called directly or indirectly by a user's code and managed and\n" +
                "unmanaged resources can be disposed. If disposing equals \n" +
                "<see langword=\"false\" />, the method has been called by \n" +
                "the runtime from inside the finalizer and only unmanaged \n" +
                "resources can be disposed.";

            CodeDomUtils.AddParamComments(parmName, parmDescStr,
                method.Comments, m_generateXmlDocComments);

            method.Statements.Add(new CodeCommentStatement(
                "Allow multiple calls without erroring"));

            // if (m_disposed) return;
            CodeConditionStatement ifStatement = new CodeConditionStatement();
            ifStatement.Condition = 
                new CodePropertyReferenceExpression(
                new CodeThisReferenceExpression(), "m_disposed");
            method.Statements.Add(ifStatement);
            // Returning early lets Dispose be called any number of times. Only the first call
            // reaches the driver.
            ifStatement.TrueStatements.Add(new CodeMethodReturnStatement());
			
            // If constructor failed (i.e. init()) we have nothing to do
            method.Statements.Add(new CodeCommentStatement(
                "If the constructor failed (init() errored), I have no handle."));
            method.Statements.Add(new CodeCommentStatement(
                "I can still get here through the GC trying to free me."));
			
            // The finalizer path (disposing is false) with no session handle returns early. A
            // constructor whose init failed leaves the handle Null, and there is nothing to close.
            ifStatement = new CodeConditionStatement();
            CodeBinaryOperatorExpression binaryOp = 
                new CodeBinaryOperatorExpression();
            binaryOp.Left = 
                new CodeVariableReferenceExpression("disposing");
            binaryOp.Operator = CodeBinaryOperatorType.IdentityEquality;
            binaryOp.Right = new CodePrimitiveExpression(false);

            CodeBinaryOperatorExpression binaryOp2 = 
                new CodeBinaryOperatorExpression();
            binaryOp2.Left = 
                new CodePropertyReferenceExpression(
                new CodeBaseReferenceExpression(), "ViSessionHandle");
            binaryOp2.Operator = CodeBinaryOperatorType.IdentityEquality;
            binaryOp2.Right = 
                new CodePropertyReferenceExpression(
                new CodeVariableReferenceExpression("VisaConstants"), "Null");

            CodeBinaryOperatorExpression binaryOp3 = 
                new CodeBinaryOperatorExpression();
            binaryOp3.Left = binaryOp;
            binaryOp3.Right = binaryOp2;
            binaryOp3.Operator = CodeBinaryOperatorType.BooleanAnd;

            ifStatement.Condition = binaryOp3;
            method.Statements.Add(ifStatement);
            ifStatement.TrueStatements.Add(new CodeMethodReturnStatement());
            CodeMethodInvokeExpression methodCall = 
                new CodeMethodInvokeExpression();
            methodCall.Method = 
                new CodeMethodReferenceExpression(
                new CodeBaseReferenceExpression(), "VerifyObjectState");
            // VerifyObjectState runs before close, so Dispose on an object in an invalid state
            // fails here rather than calling into the driver.
            method.Statements.Add(methodCall);

            method.Statements.Add(new CodeCommentStatement(
                "Call raw non-exception-throwing method (returns status code)."));
            method.Statements.Add(new CodeCommentStatement(
                "If the function is not in the DLL, it throws"));
            method.Statements.Add(new CodeCommentStatement(
                "System.EntryPointNotFoundException, oh well."));

            // res = Close(m_viSessionHandle);
            CodeMethodInvokeExpression invokeExpress = 
                new CodeMethodInvokeExpression();
            // Direct call to extern driver function.
            invokeExpress.Method = new CodeMethodReferenceExpression(
                null, closeFunc.OriginalFunctionName);

            invokeExpress.Parameters.Add(
                new CodePropertyReferenceExpression(
                new CodeBaseReferenceExpression(), 
                "ViSessionHandle"));

            string status = "status";
            CodeVariableDeclarationStatement declStatement = 
                new CodeVariableDeclarationStatement(typeof(int), 
                status, invokeExpress);

            method.Statements.Add(declStatement);

            methodCall = 
                new CodeMethodInvokeExpression();
            methodCall.Method =
                new CodeMethodReferenceExpression(
                new CodeBaseReferenceExpression(), 
                "SetLastStatusCode");

            methodCall.Parameters.Add(
                new CodeVariableReferenceExpression(status));
            method.Statements.Add(methodCall);

            method.Statements.Add(new CodeCommentStatement("Calling any method after Close() is called should"));
            method.Statements.Add(new CodeCommentStatement("throw an Exception."));

            // R02 Changes
            methodCall = 
                new CodeMethodInvokeExpression();
            methodCall.Method =
                new CodeMethodReferenceExpression(
                new CodeBaseReferenceExpression(), "SetViSessionHandle");
            methodCall.Parameters.Add(
                new CodePropertyReferenceExpression(
                new CodeVariableReferenceExpression("VisaConstants"), "Null"));
            // The handle is reset to Null before the status check, so the session is forgotten
            // even when close fails and the exception below is thrown.
            method.Statements.Add(methodCall);

            // if (result < 0)
            ifStatement = new CodeConditionStatement();
            method.Statements.Add(ifStatement);
            // VisaUtil.Failed(viStat);
            methodCall = new CodeMethodInvokeExpression();
            methodCall.Method = 
                new CodeMethodReferenceExpression(
                new CodeVariableReferenceExpression("VisaUtil"), "Failed");
            methodCall.Parameters.Add(
                new CodePropertyReferenceExpression(
                new CodeBaseReferenceExpression(), "LastStatusCode"));
            ifStatement.Condition = methodCall;

            ifStatement.TrueStatements.Add(new CodeCommentStatement(
                "Can't call error_info() for more error on the status code"));

            methodCall = new CodeMethodInvokeExpression();
            CodePropertyReferenceExpression propertyRef = 
                new CodePropertyReferenceExpression(
                new CodeVariableReferenceExpression(BaseClassType.ToString()), 
                "Rm");

            methodCall.Method = 
                new CodeMethodReferenceExpression(propertyRef, "GetString");
            methodCall.Parameters.Add(new CodePrimitiveExpression("Driver_ErrorReturned"));

            string formatStr = "resx";
            CodeVariableDeclarationStatement varDeclStatement = 
                new CodeVariableDeclarationStatement(typeof(string), formatStr, methodCall);

            ifStatement.TrueStatements.Add(varDeclStatement);

            methodCall = new CodeMethodInvokeExpression();
            methodCall.Method = 
                new CodeMethodReferenceExpression(
                new CodeVariableReferenceExpression("String"), "Format");
            methodCall.Parameters.Add(
                new CodeVariableReferenceExpression(formatStr));
            methodCall.Parameters.Add(
                new CodePropertyReferenceExpression(
                new CodeBaseReferenceExpression(), "LastStatusCode"));
            string driverType = DriverTypeString(m_vppLibrary);
            methodCall.Parameters.Add(new CodePrimitiveExpression(driverType));
            methodCall.Parameters.Add(new CodePrimitiveExpression("Close"));

            string formattedStr = "formatted";
            varDeclStatement = 
                new CodeVariableDeclarationStatement(typeof(string), 
                formattedStr, methodCall);

            ifStatement.TrueStatements.Add(varDeclStatement);

            CodeThrowExceptionStatement throwStmt = new CodeThrowExceptionStatement();
            CodeObjectCreateExpression ocExpress = new CodeObjectCreateExpression();
            ocExpress.CreateType = new CodeTypeReference(RuntimeExceptionType);
            ocExpress.Parameters.Add(new CodeVariableReferenceExpression(formattedStr));
            ocExpress.Parameters.Add(
                new CodePropertyReferenceExpression(
                new CodeBaseReferenceExpression(), "LastStatusCode"));

            throwStmt.ToThrow = ocExpress;
            ifStatement.TrueStatements.Add(throwStmt);

            method.Statements.Add(new CodeCommentStatement("Else it was a Warning.  Onus is on User to check"));
            method.Statements.Add(new CodeCommentStatement("LastStatusCode for warnings."));

            // Now that we've Close()'d, never use this object again.
            // Don't assume something more sophisticated will be passed
            // to Dispose than a fixed type.
            CodeAssignStatement assignStmt = new CodeAssignStatement(
                new CodeFieldReferenceExpression(
                new CodeThisReferenceExpression(), "m_disposed"),
                new CodePrimitiveExpression(true));

            // m_disposed is set only after close succeeded or warned. If close throws above, the
            // flag stays false.
            method.Statements.Add(assignStmt);

            // Ensure that future calls to VerifyObjectState() will throw
            // Exceptions, and that no one can erroneously try and use the 
            // driver any longer.
            method.Statements.Add(new CodeCommentStatement("Ensure next call to VerifyObjectState() will throw an Exception"));
            // The base Dispose runs last, after the driver session is closed and the flag is set.
            methodCall =  new CodeMethodInvokeExpression();
            methodCall.Method = new CodeMethodReferenceExpression(
                new CodeBaseReferenceExpression(), "Dispose");
            methodCall.Parameters.Add(new CodeVariableReferenceExpression("disposing"));
            method.Statements.Add(methodCall);

            return method;
        }

        /// <summary>
        /// Creates the Function implementation (body) that ties the External
        /// System.Extern DLL call to the actual Driver methods
        /// in the class's public interface.
        /// </summary>
        /// <param name="vppFunc"></param>
        /// <param name="isRequiredFunction"></param>
        /// <returns></returns>
        protected internal virtual CodeMemberMethod CreateMethodBodyForVppFunction(
            VppFunction vppFunc, bool isRequiredFunction)
        {
            CodeMemberMethod func = new CodeMemberMethod();

            // Function Signatures for finalizer and constructor are unable to
            // stand-alone by this routine.  The caller needs to check.  Constructor
            // doesn't verify because we talk to the driver to get more info.
            func.Name = vppFunc.TranslatedFunctionName;

            // Correlate original Attributes with New member Attributes
            if (isRequiredFunction)
            {
                // IviC/Vxipnp required functions like error_query and
                // error_message override the base class methods.
                func.Attributes = MemberAttributes.Override | MemberAttributes.Public;
            }
            else if (vppFunc.HasViSessionAsFirstParameter)
            {
                // Per-object driver functions.
                func.Attributes = MemberAttributes.Final | MemberAttributes.Public;
            }
            else
            {
                // static driver functions.  Or helper functions.
                func.Attributes = MemberAttributes.Public
                    | MemberAttributes.Static;
            }

            CodeGenAddParameterComments(isRequiredFunction, ref func, vppFunc);

            // Emit parameter name, type, direction in .NET format.
            func.ReturnType = new CodeTypeReference(typeof(void));

            bool doSelfTestInt32Kludge = false;
            string funcName = vppFunc.TranslatedFunctionName;
            if (funcName == "SelfTest"
                && m_vppLibrary.SelfTestFunctionHasViPInt32 == true)
            {
                doSelfTestInt32Kludge = true;
            }

            // Add the parameters to the method
            ArrayList parms = vppFunc.VppParameters;
            int numParms = parms.Count;
            // The session handle is supplied internally by the Raw method, so it is left out of
            // the public signature. Index 0 is skipped only when it is a ViSession.
            for (int ndx=0; ndx < numParms; ndx++)
            {
                VppParameter vppParm = (VppParameter) parms[ndx];
                // Don't add ViSession to list for static function
                if ((ndx==0) && vppFunc.HasViSessionAsFirstParameter)
                    /* continue */;
                else
                    CodeGenAddParameterToMethod(ref func, 
                        ndx, vppParm, isRequiredFunction,
                        doSelfTestInt32Kludge);
            }

            if( vppFunc.HasViSessionAsFirstParameter )
                CodeGenAddDisposeCheck(ref func);

            // For self_test only, the driver's int result is converted
            // back to the short parameter after the call.

            // This is around external driver call.
            CodeMethodInvokeExpression methodCall = null;

            string intVarName = "intTestResult";
            intVarName = MakeUniqueParmName(intVarName);

            CodeGenKludgeSelfTest1(ref func, doSelfTestInt32Kludge, intVarName);

            // Convert enum from public .NET enum to appropriate driver type
            CodeGenAddEnumMapping(ref func, vppFunc);

            func.Statements.Add(new CodeCommentStatement("Call raw non-exception-throwing method (returns status code)."));
            func.Statements.Add(new CodeCommentStatement("If the function is not in the DLL, it throws"));
            func.Statements.Add(new CodeCommentStatement("System.EntryPointNotFoundException, oh well."));

            string status = "status";
            // Generated local names are checked against the current function's parameter names, so
            // a parameter called "status" becomes a unique alternative. With no parameters there
            // is nothing to collide with.
            if (numParms > 0)
                status = MakeUniqueParmName(status);

            methodCall = new CodeMethodInvokeExpression();
            methodCall.Method = new CodeMethodReferenceExpression(null, 
                "Raw" + vppFunc.TranslatedFunctionName);

            for( int ndx = 0; ndx < numParms; ndx++ )
            {
                VppParameter vppParm = (VppParameter) parms[ndx];

                // Don't add ViSession to list for static function
                if ((ndx==0) && vppFunc.HasViSessionAsFirstParameter)
                    /* continue */;
                else
                {
                    // For self_test with the int kludge, the temporary int is passed in place of
                    // the short parameter, keeping the parameter's direction. After the call,
                    // CodeGenKludgeSelfTest2 copies it back into the short.
                    if (doSelfTestInt32Kludge && ndx == 1)
                    {
                        // Pass the temporary int in place of the short parameter.
                        FieldDirection direction = vppParm.FieldDirection;
							
                        methodCall.Parameters.Add(
                            new CodeDirectionExpression(direction, 
                            new CodeVariableReferenceExpression(intVarName)));
                    }
                    else if (vppParm.IsEnum)
                    {
                        // A mapped enum is passed through the temporary "parmN" local that
                        // CodeGenAddEnumMapping declared and recorded in RawParmName. For this
                        // reason CodeGenAddEnumMapping must run before this loop, as it does
                        // above. An unmapped enum is cast directly from the method argument.
                        string parmName = vppParm.MapEnumValues ?
                            vppParm.RawParmName : vppParm.TranslatedName;
                        VppParameterType enumType = vppParm.TranslatedType;

                        CodeTypeReference enumTypeRef = 
                            VppParameter.CodeTypeReferenceForVppParameterType(enumType);

                        CodeArgumentReferenceExpression argRef = 
                            new CodeArgumentReferenceExpression(parmName);
                        CodeCastExpression castExpr = new CodeCastExpression(
                            enumTypeRef, argRef);

                        methodCall.Parameters.Add(castExpr);
                    }
                    else
                    {
                        FieldDirection direction = vppParm.FieldDirection;
                        string origParmName = vppParm.TranslatedName;
                        VppParameterType origType = vppParm.TranslatedType;

                        CodeTypeReference refRef = 
                            VppParameter.CodeTypeReferenceForVppParameterType(origType);
                        // Non-required functions expose ref string parameters as StringBuilder. A
                        // StringBuilder is passed by value and filled in place, so the ref
                        // modifier is dropped here to match the Raw method's signature.
                        if (!isRequiredFunction && direction == FieldDirection.Ref
                            && refRef.BaseType == typeof(string).ToString())
                        {
                            direction = FieldDirection.In;
                        }

                        methodCall.Parameters.Add(
                            new CodeDirectionExpression(direction, 
                            new CodeVariableReferenceExpression(origParmName)));
                    }
                }
            }

            CodeVariableDeclarationStatement statusVar = 
                new CodeVariableDeclarationStatement(typeof(int), status, methodCall);

            func.Statements.Add(statusVar);

            // Static functions have no instance, so LastStatusCode is not updated for them.
            // AddFuncDescriptionToComments documents this in the generated help.
            if( vppFunc.HasViSessionAsFirstParameter )
            {
                methodCall = new CodeMethodInvokeExpression();
                methodCall.Method = new CodeMethodReferenceExpression(
                    new CodeBaseReferenceExpression(), "SetLastStatusCode");
                methodCall.Parameters.Add(new CodeVariableReferenceExpression(status));
                func.Statements.Add(methodCall);
            }

            CodeGenKludgeSelfTest2(ref func, doSelfTestInt32Kludge,
                intVarName, vppFunc);

            // Verify actual driver call's passage.
            CodeConditionStatement ifStatement = new CodeConditionStatement();
            func.Statements.Add(ifStatement);
            methodCall = new CodeMethodInvokeExpression();
            methodCall.Method = new CodeMethodReferenceExpression(
                new CodeVariableReferenceExpression("VisaUtil"), "Failed");
            methodCall.Parameters.Add(new CodeVariableReferenceExpression(status));
            ifStatement.Condition = methodCall;

            string extraInfo = "extraInfo";
            if (numParms > 0)
                extraInfo = MakeUniqueParmName(extraInfo);

            CodeVariableDeclarationStatement extraInfoNull = 
                new CodeVariableDeclarationStatement(typeof(string), extraInfo,
                new CodePrimitiveExpression(null));

            ifStatement.TrueStatements.Add(extraInfoNull);
            methodCall = new CodeMethodInvokeExpression();
            CodePropertyReferenceExpression propertyRef = 
                new CodePropertyReferenceExpression(
                new CodeVariableReferenceExpression(BaseClassType.ToString()), 
                "Rm");

            methodCall.Method = 
                new CodeMethodReferenceExpression(propertyRef,"GetString");
            methodCall.Parameters.Add(new CodePrimitiveExpression("Driver_ErrorReturned"));

            string formatStr = "resx";
            if (numParms > 0)
                formatStr = MakeUniqueParmName(formatStr);

            CodeVariableDeclarationStatement varDeclStatement = 
                new CodeVariableDeclarationStatement(typeof(string), formatStr, methodCall);

            ifStatement.TrueStatements.Add(varDeclStatement);

            // ErrorMessage cannot call itself to describe its own failure, and static functions
            // have no session to ask. Both therefore skip the RawErrorMessage lookup.
            if ((funcName == "ErrorMessage") 
                || !vppFunc.HasViSessionAsFirstParameter)
            {
                ifStatement.TrueStatements.Add(new CodeCommentStatement(
                    "Cannot call error_info() for more error on the status code"));
            }
            else
            {
                ifStatement.TrueStatements.Add(new CodeCommentStatement(
                    "Call error_message() for more error on the status code"));
                CodeTryCatchFinallyStatement tryStmt = 
                    new CodeTryCatchFinallyStatement();
                ifStatement.TrueStatements.Add(tryStmt);

                // Take the top of the try{} block tryStmt.TryStatements
                methodCall = new CodeMethodInvokeExpression();
                methodCall.Method = new CodeMethodReferenceExpression(
                    new CodeThisReferenceExpression(), "RawErrorMessage");
                methodCall.Parameters.Add(
                    new CodePropertyReferenceExpression(
                    new CodeBaseReferenceExpression(), "LastStatusCode"));
                methodCall.Parameters.Add(
                    new CodeDirectionExpression(FieldDirection.Ref, 
                    new CodeVariableReferenceExpression(extraInfo)));

                // This uses the status code saved by SetLastStatusCode above, so the
                // SetLastStatusCode call must stay ahead of this block for session functions.
                tryStmt.TryStatements.Add(methodCall);

                CodeCatchClause catchClause = new CodeCatchClause();
                catchClause.Statements.Add(new CodeCommentStatement(
                    "Driver already errored, don't compound the problem."));
                catchClause.Statements.Add(new CodeCommentStatement("Do nothing."));
                // The catch swallows everything so that a failing error_message never hides the
                // original driver error that is about to be thrown.
                tryStmt.CatchClauses.Add(catchClause);
            }

            methodCall = new CodeMethodInvokeExpression();
            methodCall.Method = new CodeMethodReferenceExpression(
                new CodeVariableReferenceExpression("String"), "Format");
            methodCall.Parameters.Add(new CodeVariableReferenceExpression(formatStr));
            methodCall.Parameters.Add(new CodeVariableReferenceExpression(status));
            string driverType = DriverTypeString(m_vppLibrary);
            methodCall.Parameters.Add(new CodePrimitiveExpression(driverType));
            methodCall.Parameters.Add(new CodePrimitiveExpression(funcName));

            string formattedStr = "formatted";
            if (numParms > 0)
                formattedStr = MakeUniqueParmName(formattedStr);

            CodeVariableDeclarationStatement formattedVar = 
                new CodeVariableDeclarationStatement(typeof(string), formattedStr, methodCall);
            ifStatement.TrueStatements.Add(formattedVar);

            CodeConditionStatement ifExtraInfo = new CodeConditionStatement();
            ifStatement.TrueStatements.Add(ifExtraInfo);

            CodeBinaryOperatorExpression opExpress = 
                new CodeBinaryOperatorExpression();
            opExpress.Left = 
                new CodeVariableReferenceExpression(extraInfo);
            opExpress.Right = new CodePrimitiveExpression(null);
            opExpress.Operator = CodeBinaryOperatorType.IdentityInequality;

            // When error_message supplied text, it is placed on its own line before the formatted
            // status message. For example, "Bad range\n" followed by the resource message.
            ifExtraInfo.Condition = opExpress;
            CodeAssignStatement assignStmt = new CodeAssignStatement();
            assignStmt.Left = new CodeVariableReferenceExpression(formattedStr);

            CodeBinaryOperatorExpression baseVppCall = 
                new CodeBinaryOperatorExpression();
            baseVppCall.Left = new CodeVariableReferenceExpression(extraInfo);
            baseVppCall.Operator = CodeBinaryOperatorType.Add;
            baseVppCall.Right = new CodePrimitiveExpression("\n");

            CodeBinaryOperatorExpression opExpress2 = 
                new CodeBinaryOperatorExpression();
            opExpress2.Left = baseVppCall;
            opExpress2.Operator = CodeBinaryOperatorType.Add;
            opExpress2.Right = new CodeVariableReferenceExpression(formattedStr);

            assignStmt.Right = opExpress2;
            ifExtraInfo.TrueStatements.Add(assignStmt);

            CodeThrowExceptionStatement throwStmt = 
                new CodeThrowExceptionStatement();

            CodeObjectCreateExpression ocExpress = new CodeObjectCreateExpression();
            ocExpress.CreateType = new CodeTypeReference(RuntimeExceptionType);
            ocExpress.Parameters.Add(new CodeVariableReferenceExpression(formattedStr));
            ocExpress.Parameters.Add(new CodeVariableReferenceExpression(status));

            throwStmt.ToThrow = ocExpress;
            ifStatement.TrueStatements.Add(throwStmt);

            func.Statements.Add(new CodeCommentStatement("Else it was a Warning.  Onus is on User to check"));
            func.Statements.Add(new CodeCommentStatement("LastStatusCode for warnings."));

            return func;
        }

        /// <summary>
        /// Creates the function implementation (body) for a generated
        /// Raw* method.
        /// </summary>
        protected internal virtual CodeMemberMethod
            CreateRawMethodBodyForVppFunction(VppFunction vppFunc, bool isRequiredFunction,
            out int numRefStringParms)
        {
            CodeMemberMethod func = new CodeMemberMethod();

            // Function Signatures for finalizer and constructor are unable to
            // stand-alone by this routine.  The caller needs to check.  Constructor
            // doesn't verify because we talk to the driver to get more info.
            func.Name = "Raw" + vppFunc.TranslatedFunctionName;

            // Correlate original Attributes with New member Attributes
            if (vppFunc.HasViSessionAsFirstParameter)
            {
                // Per-object function
                func.Attributes = MemberAttributes.Private;
            }
            else
            {
                // static driver functions
                func.Attributes = MemberAttributes.Static
                    | MemberAttributes.Private;
            }

            // Emit parameter name, type, direction in .NET format.  RETURN Type
            VppParameterType vppRetType = vppFunc.ReturnType;
            // Raw methods return the driver's status code directly, so callers decide how to treat
            // errors and warnings.
            Type retType = VppParameter.TypeForVppParameterType(vppRetType);
            func.ReturnType = new CodeTypeReference(retType);

            ArrayList parms = vppFunc.VppParameters;
            int numParms = parms.Count;

            CodeParameterDeclarationExpression parm = null;

            ArrayList calcSizedParmNames = new ArrayList();

            // INPUT parameters
            for( int ndx = 0; ndx < numParms; ndx++ )
            {
                VppParameter vppParm = (VppParameter) parms[ndx];

                if (ndx==0 && vppFunc.HasViSessionAsFirstParameter)
                    /* continue; */;
                else
                {
                    parm = new CodeParameterDeclarationExpression();

                    parm.Name = vppParm.TranslatedName;

                    VppParameterType origType = vppParm.TranslatedType;

                    CodeTypeReference origRef = 
                        VppParameter.CodeTypeReferenceForVppParameterType(origType);
                    FieldDirection fieldDirection = 
                        VppParameter.FieldDirectionForVppParameterType(origType);

                    if (fieldDirection == FieldDirection.Ref && 
                        origRef.BaseType == typeof(string).ToString())
                    {
                        // Required functions keep "ref string" in their Raw signature to match the
                        // base-class overrides. The driver is given a StringBuilder buffer, and
                        // the result is copied back after the call.
                        if (isRequiredFunction)
                        {
                            // These names are remembered so that buffers named "<name>SB" can be
                            // declared before the call, passed in its place, and copied back
                            // afterward.
                            calcSizedParmNames.Add(vppParm.TranslatedName);

                            parm.Type = origRef;
                        }
                        else
                        {
                            fieldDirection = FieldDirection.In;
                            parm.Type = new CodeTypeReference("StringBuilder");
                        }
                    }
                    else
                        parm.Type = origRef;

                    // .NET Method parm type
                    parm.Direction = fieldDirection;

                    func.Parameters.Add(parm);
                }
            }

            int numCalcSizedParms = calcSizedParmNames.Count;
            if (isRequiredFunction && numCalcSizedParms > 0 )
            {
                for( int ndx = 0; ndx < numCalcSizedParms; ndx++ )
                {
                    // Should append type instead of "SB", but that's more
                    // expensive and time consuming to program.
                    string parmName = (string) calcSizedParmNames[ndx] + "SB";
                    func.Statements.Add(new CodeCommentStatement("Create 256 long (VPP-3.2 specified max length) StringBuilder", false));
                    // SB parm = new SB(256)
                    CodeObjectCreateExpression sbCreateExpress =
                        new CodeObjectCreateExpression();
                    sbCreateExpress.CreateType = new CodeTypeReference(typeof(StringBuilder));
                    // The buffer is sized at 256 characters for each required string output. The
                    // StringBuilder grows if needed, but the native driver writes into the
                    // capacity it is given.
                    sbCreateExpress.Parameters.Add(new CodePrimitiveExpression(256));
					
                    CodeVariableDeclarationStatement declStatement = 
                        new CodeVariableDeclarationStatement(
                        new CodeTypeReference(typeof(StringBuilder)), parmName, sbCreateExpress);
                    func.Statements.Add(declStatement);
                }
            }

            func.Statements.Add(new CodeCommentStatement("Call VXIplug&play driver's function", false));

            string status = "status";
            // The Raw method always uniquifies "status". This relies on the dictionary filled by
            // FillParmNameDictionary for this same function.
            status = MakeUniqueParmName(status);

            CodeMethodInvokeExpression methodCall = new CodeMethodInvokeExpression();
            methodCall.Method = new CodeMethodReferenceExpression(null, vppFunc.OriginalFunctionName);

            numRefStringParms = 0;

            // OUTPUT parameters
            for( int ndx = 0; ndx < numParms; ndx++ )
            {
                VppParameter vppParm = (VppParameter) parms[ndx];

                // The first argument of a per-session function is never a method parameter. It is
                // always read from the base class's ViSessionHandle.
                if( ndx == 0 && vppFunc.HasViSessionAsFirstParameter )
					methodCall.Parameters.Add(new CodeVariableReferenceExpression("ViSessionHandle"));
                else
                {
                    FieldDirection fieldDirection = vppParm.FieldDirection;
                    string parmName = vppParm.TranslatedName;
                    VppParameterType origType = vppParm.TranslatedType;

                    CodeTypeReference origRef = 
                        VppParameter.CodeTypeReferenceForVppParameterType(origType);

                    if (fieldDirection == FieldDirection.Ref
                        && origRef.BaseType == typeof(string).ToString())
                    {
                        // A string is passed to the native function as In in every case, either as
                        // a StringBuilder argument or as a local buffer. Only non-required
                        // functions count toward numRefStringParms.
                        fieldDirection = FieldDirection.In;
                        if (!isRequiredFunction)
                        {
                            numRefStringParms++;
                        }
                    }

                    if (isRequiredFunction
                        && numCalcSizedParms > 0 
                        && calcSizedParmNames.Contains(parmName))
                    {
                        // This passes the local StringBuilder buffer instead of the ref string
                        // argument.
                        parmName += "SB";
                    }

                    methodCall.Parameters.Add(
                        new CodeDirectionExpression(fieldDirection, 
                        new CodeVariableReferenceExpression(parmName)));
                }
            }

            // int status = driverFunction(...);
            CodeVariableDeclarationStatement varDecl = 
                new CodeVariableDeclarationStatement(
                    typeof(int), status, methodCall);

            func.Statements.Add(varDecl);
			
            // Copy back calculated size Strings passed in...
            if (isRequiredFunction && numCalcSizedParms > 0)
            {
                for (int ndx=0; ndx<numCalcSizedParms; ndx++)
                {
                    string sbParmName = (string) calcSizedParmNames[ndx] + "SB";

                    func.Statements.Add(new CodeCommentStatement(
                        "Copy string data from StringBuilder back into 'ref string'", false));

                    CodeAssignStatement assignStmt = new CodeAssignStatement();
                    CodeVariableReferenceExpression nonSbRef = 
                        new CodeVariableReferenceExpression((
                        string) calcSizedParmNames[ndx]);

                    CodeMethodInvokeExpression tsInvokeStr = 
                        new CodeMethodInvokeExpression();

                    tsInvokeStr.Method = 
                        new CodeMethodReferenceExpression(
                        new CodeVariableReferenceExpression(sbParmName), "ToString");

                    assignStmt.Left = nonSbRef;
                    assignStmt.Right = tsInvokeStr;

                    func.Statements.Add(assignStmt);
                }
            }

            CodeMethodReturnStatement returnStatement = new CodeMethodReturnStatement();
            returnStatement.Expression = 
                new CodeVariableReferenceExpression(status);

            func.Statements.Add(returnStatement);

            return func;
        }

        /// <summary>
        /// Support routine to add function and parameter description comments
        /// to function signatures.
        /// </summary>
        protected internal void AddFuncDescriptionToComments(VppFunction vppFunc,
            bool isRequiredFunction, string fpHelpString, string[] parmHelpStrings,
            string[] parmNames, CodeCommentStatementCollection commentCollection,
            bool docCommentAsXml)
        {
            const int XML_SUMMARY_MAX_CHARS = 300;

            bool alreadyHasXmlSummaryTags = false;
            if (docCommentAsXml)
            {
                // If the front-panel help already contains both summary tags, no extra summary
                // tags are written around it. This avoids nesting.
                if (fpHelpString != null && fpHelpString.Length > 0 
                    && fpHelpString.IndexOf("<summary>") != -1
                    && fpHelpString.IndexOf("</summary>") != -1)
                {
                    alreadyHasXmlSummaryTags = true;
                }

                // Only write if there isn't one from the parser already, to avoid manipulating the
                // driver contents.
                if (alreadyHasXmlSummaryTags == false)
                {
                    commentCollection.Add(new CodeCommentStatement("<summary>", true));
                }
            }

            if (vppFunc != null)
            {
                // Static functions do not update LastStatusCode, so their help gets a note about
                // it. Required functions and session functions do not.
                if (!(isRequiredFunction || vppFunc.HasViSessionAsFirstParameter))
                {
                    commentCollection.Add(new CodeCommentStatement(
                        GetResourceString("Gen_StaticFunc_NoLastStatusCode"),
                        m_generateXmlDocComments));
                }
            }

            bool needPostSummaryRemark = false;

            // Parameters for this function.
            if (fpHelpString == null || fpHelpString.Length == 0)
            {
                commentCollection.Add(new CodeCommentStatement(
                    GetResourceString("Gen_NoFunctionHelpAvailableInFp"), docCommentAsXml));

            }
            else
            {
                string clippedHelpString;
                // Clipping applies only to XML comments longer than 300 characters. In that case
                // the unclipped text is repeated afterward in a remarks block.
                if (fpHelpString.Length > XML_SUMMARY_MAX_CHARS 
                    && docCommentAsXml == true)
                {					
                    needPostSummaryRemark = true;
					
                    clippedHelpString = ClipXmlToMaxCharsAtEndOfSentence(
                        fpHelpString, XML_SUMMARY_MAX_CHARS);
                }
                else
                {
                    clippedHelpString = fpHelpString;
                }

                string holdFixXmlStr = 
                    FixXmlSpecialChars(clippedHelpString, docCommentAsXml);

                ArrayList commentLines = 
                SplitHelpString(
                    holdFixXmlStr, "VxipnpOutdent", docCommentAsXml);

                CopyIntoCommentCollection(
                    commentLines, commentCollection, docCommentAsXml);
            }

            if (docCommentAsXml && alreadyHasXmlSummaryTags == false)
                commentCollection.Add(new CodeCommentStatement("</summary>", true));

            if (needPostSummaryRemark)
            {
                commentCollection.Add(new CodeCommentStatement("<remarks>", true));	

                string holdFixXmlStr = 
                    FixXmlSpecialChars(fpHelpString, docCommentAsXml);

                ArrayList commentLines = 
                    SplitHelpString(
                    holdFixXmlStr, "VxipnpOutdent", docCommentAsXml);

                CopyIntoCommentCollection(
                    commentLines, commentCollection, docCommentAsXml);

                commentCollection.Add(new CodeCommentStatement("</remarks>", true));	
            }

            // Gather the info from the driver displayed in the frame
            // as a parameter description.
            int max = parmHelpStrings.Length;
            // The help strings and parameter names arrays are the same length, with one entry per
            // driver parameter. For the enums called with two empty arrays, vppFunc is null and
            // this loop never runs.
            for (int ndx=0; ndx < max; ndx++)
            {
                // Don't add ViSession to list for static functions.
                if (ndx==0 && vppFunc.HasViSessionAsFirstParameter)
                    /* continue */;
                else
                {
                    string helpStr = parmHelpStrings[ndx];
                    string parmName = parmNames[ndx];

                    bool alreadyHasXmlParamTags = false;

                    // Only write if there isn't one from the parser already, to avoid manipulating the
                    // driver contents.
                    if (docCommentAsXml)
                    {
                        if (helpStr != null && helpStr.Length > 0 && helpStr.IndexOf("<param name=>") != -1
                            && helpStr.IndexOf("</param>") != -1)
                        {
                            alreadyHasXmlParamTags = true;
                        }

                        // Only write if there isn't one from the parser already, to avoid manipulating the
                        // driver contents.
                        if (alreadyHasXmlParamTags == false)
                        {
                            string preambleXml = "<param name=\"" + parmName + "\">";
                            commentCollection.Add(
                                new CodeCommentStatement(preambleXml, true));
                        }
                    }

                    // Parameters for this function.
                    if (helpStr == null || helpStr.Length == 0)
                    { 
                        commentCollection.Add(new CodeCommentStatement(
                            GetResourceString("Gen_NoParameterHelpAvailableInFp"), 
                            docCommentAsXml));
                    }
                    else
                    {
                        string holdFixStr = 
                            FixXmlSpecialChars(helpStr, docCommentAsXml);

                        ArrayList commentLines = 
                            SplitHelpString(
                            holdFixStr, "VxipnpOutdent", docCommentAsXml);

                        CopyIntoCommentCollection(
                            commentLines, commentCollection, docCommentAsXml);
                    }

                    if (docCommentAsXml && alreadyHasXmlParamTags == false)
                        commentCollection.Add(new CodeCommentStatement("</param>", true));
                }
            }

        } // AddFuncDescriptionToComments

        /// <summary>
        /// Clips fpHelpStrings to the maximum length allowed in the maxLength
        /// parameter, preferably at the end of a sentence.
        /// </summary>
        /// <param name="helpString"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        protected internal string ClipXmlToMaxCharsAtEndOfSentence(
            string helpString, int maxLength)
        {
            // In Visual Studio, IntelliSense tooltips display only 300 characters
            // of XML comments.  We'll append those first 300 characters into a single
            // summary, then copy the rest of the VPP instrument driver's comments
            // into a new <remark>...</remark> section
            int len = 
                System.Math.Min(maxLength, helpString.Length);

            string substring = 
                helpString.Substring(0, len);

            // Try not to break words in the middle.  Searching for
            // beginning and ending spaces should do it.
            int lastBeginningSpace = 
                substring.LastIndexOf(". ");

            int lastPeriodNewline =
                substring.LastIndexOf(".\n");

            int lastPeriodBeginningCarriageReturn =
                substring.LastIndexOf(".\r");

            // LastIndexOf returns -1 if no character sequence was found, so don't
            // make parm1 be ". " because we will never find -1+1.
            int nearestSentenceEnd =
                System.Math.Max(
                System.Math.Max(lastPeriodNewline,
                lastPeriodBeginningCarriageReturn),
                lastBeginningSpace);
			
            // If there is a sentence before the summary tag ends...
            string clippedSummary;
            // A match at index 0 is ignored because clipping there would leave only a period.
            // Worked example: with maxLength 300 and the last ". " at index 250, the result is
            // characters 0..250 plus "..", giving 253 characters that end in "...".
            if (nearestSentenceEnd > 0)
            {
                clippedSummary = substring.Substring(0, 
                    nearestSentenceEnd + 1) + "..";
            }
            else
            {
                // If there isn't a sentence for a summary description,
                // use the last period.
                int lastPeriodIndex = substring.LastIndexOf(".");
                // This is the fallback when no sentence boundary is found. For example, a last "."
                // at index 120 keeps characters 0..120 and appends "..".
                if (lastPeriodIndex > 0)
                {
                    clippedSummary = substring.Substring(0, 
                        lastPeriodIndex + 1) + "..";
                }
                else
                {
                    // If there is no sentence or period to be found in the region,
                    // append an ellipsis to indicate the abbreviation.
                    // The rest of the text will be put into the <remark>..</remark>
                    // section.
                    clippedSummary = substring + " ...";
                }
            }

            return clippedSummary;
        }

        /// <summary>
        /// Converts the XML special entities to XML safe chars.
        /// Other chars are valid.
        /// </summary>
        protected internal string FixXmlSpecialChars(string orig, bool docCommentAsXml)
        {
            char[] xmlEntities = { '<', '>', '&', '\'', '"' };

            // Don't hurt any callers from other VPP drivers.
            if (docCommentAsXml)
            {
                // The string is rewritten only when it contains one of the five special
                // characters. Otherwise the original string is returned unchanged.
                int invalid = orig.IndexOfAny(xmlEntities);
                if (invalid != -1)
                {
                    return FixXmlString(orig);
                }
            }
            return orig;
        }

        /// <summary>
        /// Copy ArrayList contents of parsed and FP-comment text into
        /// the CodeCommentStatementCollection.
        /// </summary>
        protected internal void CopyIntoCommentCollection(ArrayList results, 
            CodeCommentStatementCollection commentCollection, bool docCommentAsXml)
        {
            foreach (string s in results)
                commentCollection.Add(
                    new CodeCommentStatement(s, docCommentAsXml));
        }

        /// <summary>
        /// Fix .NET's inability to break long XML strings on the words, rather
        /// than in the middle of a word, as would occur at the word limit for
        /// the XML comment.  Inserts &lt;pre&gt;&lt;/pre&gt; segments into
        /// the incoming string.
        /// </summary>
        protected internal ArrayList SplitHelpString(string fpHelpString,
            string preClass, bool docCommentAsXml)
        {
            ArrayList returnList = new ArrayList();
            // In XML mode the text is wrapped in a pre block so the driver's own line layout
            // survives in rendered help.
            if (docCommentAsXml && preClass != null)
                returnList.Add("<pre class=\"" + preClass + "\">");
            string[] splits =
                fpHelpString.Split(new char[] { '\n' });

            foreach (string parm1 in splits)
            {
                // Carriage returns are removed, so text split on "\n" does not leave "\r" at the
                // end of comment lines.
                string str = parm1.Replace("\r", "");
                string comment = str;
                // Lines longer than 65 characters are wrapped at the last space at or before index
                // 64. For example, a 100-character line with its last early space at 60 becomes 60
                // characters and then the remaining 39.
                if (comment.Length > 65)
                {
                    string tempComment = comment;

                    while (tempComment.Length > 65)
                    {
                        int lastSpaceIndex = tempComment.LastIndexOf(' ', 64);
                        // A line with no usable space, or a space only at position 0, is emitted
                        // whole rather than split mid-word.
                        if (lastSpaceIndex <= 0) break;
                        string left = tempComment.Substring(0, lastSpaceIndex);

                        if (docCommentAsXml)
                            returnList.Add(left);
                        else
                            returnList.Add(left);
                        tempComment = tempComment.Substring(lastSpaceIndex + 1);
                    }

                    returnList.Add(tempComment);
                }
                else
                {
                    returnList.Add(str);
                }
            }
			
            // Only needed for Parameter comments.
            if (docCommentAsXml && preClass != null)
                returnList.Add("</pre>");

            return returnList;

        }

        /// <summary>
        /// Replace meaningful XML characters with a compatible version
        /// so that the string can be written in the generated wrapper.
        /// </summary>
        /// <param name="fix"></param>
        /// <returns></returns>
        protected internal string FixXmlString(string fix)
        {
            // "&" must be replaced first. Otherwise the "&" inside entities produced by the later
            // replacements would be escaped again, so "<" would become "&amp;lt;".
            string holdAmp = fix.Replace("&", "&amp;");
            string holdLt = holdAmp.Replace("<", "&lt;");
            string holdGt = holdLt.Replace(">", "&gt;");
            string holdApos = holdGt.Replace("'", "&apos;");
            string quot = holdApos.Replace("\"", "&quot;");

            return quot;
        }

		#region Parsing
		/// <summary>
		/// Analyze the driver's Include file (.h file) for VXIplug&amp;play
		/// instrument driver definitions.
		/// </summary>
        /// <param name="incResultsLog">TextWriter of the .h file parser's messages.
        /// </param>
        /// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpParseIncludeFileException">
		/// The .h file is not available or corrupt.  Could not parse defines for
		/// this driver.
		/// </exception>
        protected internal void ParseIncludeFile(TextWriter incResultsLog)
        {
            string includeFileFullPath = m_vppLibrary.IncludeFileName;

            string translatorClassName = 
                typeof(VppParameter).FullName;
            Assembly translatorAssembly = 
                typeof(VppParameter).Module.Assembly;

            // The parsers' messages come from the resource set named after VppParameter in its own
            // assembly, not from m_rm.
            ResourceManager rmForParser = 
                new ResourceManager(translatorClassName, translatorAssembly);

            IncludeFileParser.Parse(includeFileFullPath, m_vppLibrary,
                incResultsLog, rmForParser);
        }

        /// <summary>
        /// Analyze the driver's .fp file for VXIplug&amp;play
        /// instrument driver definitions.
        /// </summary>
        /// <param name="fpResultsLog">TextWriter of the .fp file parser's messages.
        /// </param>
        /// <param name="incResultsLog">TextWriter of the .h file parser's messages.
        /// </param>
        /// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpParseFpFileException">
        /// The .fp file is not available or corrupt.  Could not parse defines for
        /// this driver.
        /// </exception>
        protected internal virtual void ParseFpFile(TextWriter fpResultsLog, TextWriter incResultsLog)
        {
            string fpFilePath = m_vppLibrary.FpFileName;
            VppFpParser fpParser = new VppFpParser(m_vppLibrary, fpFilePath);

            // Two controls with the same name in one panel cause the parse to fail, because they
            // would become duplicate .NET parameter names.
            bool duplicateControlNamesAllowed = false;
            fpParser.Parse(fpResultsLog, duplicateControlNamesAllowed);

            // Verify init/close functions exist.
            VppFunction initFunction = m_vppLibrary.InitFunction;
            string fileName;
            if (initFunction == null)
            {
                fileName = m_vppLibrary.IncludeFileName;
                this.ThrowIncException("NoGen_NoInitFunctionInIncludeFile", fileName, incResultsLog);
            }

            VppFunction closeFunction = m_vppLibrary.CloseFunction;
            if (closeFunction == null)
            {
                string parm1 = m_vppLibrary.IncludeFileName;
                ThrowIncException("NoGen_NoCloseFunctionInIncludeFile", parm1, incResultsLog);
            }

            // After a missing function has thrown above, this point is reached only with both
            // functions present. The remaining question is whether they have front-panel entries.
            if (initFunction.FpPanel == null)
                ThrowFpException("NoGen_NoInitFunctionInFpFile", fpFilePath, fpResultsLog);

            if (closeFunction.FpPanel == null)
                ThrowFpException("NoGen_NoCloseFunctionInFpFile", fpFilePath, fpResultsLog);
        }

        protected internal void WriteWarningLog(string resxName, string parm1, 
            string fileName, TextWriter resultsLog)
        {
            string exStr = String.Format(GetResourceString(resxName), parm1, fileName);
            resultsLog.WriteLine(exStr);
        }

        protected internal void ThrowIncException(string resxName, string parm1, string fileName, TextWriter resultsLog)
        {
            string exStr = String.Format(GetResourceString(resxName), parm1, fileName);
            resultsLog.WriteLine(exStr);

            throw new VxipnpParseIncludeFileException(exStr, -1, fileName);
        }

        protected internal void ThrowIncException(string resxName, string fileName, TextWriter resultsLog)
        {
            string exStr = String.Format(GetResourceString(resxName), fileName);
            resultsLog.WriteLine(exStr);

            throw new VxipnpParseIncludeFileException(exStr, -1, fileName);
        }

        protected internal void ThrowIncException(string resxName, TextWriter resultsLog)
        {
            string exStr = String.Format(GetResourceString(resxName));
            resultsLog.WriteLine(exStr);

            throw new VxipnpParseIncludeFileException(exStr);
        }

        protected internal void ThrowFpException(string resxName, string fileName, TextWriter resultsLog)
        {
            string exStr = String.Format(GetResourceString(resxName), fileName);
            resultsLog.WriteLine(exStr);

            throw new VxipnpParseFpFileException(exStr, fileName);
        }

        protected internal void ThrowFpException(string resxName, TextWriter resultsLog)
        {
            string exStr = String.Format(GetResourceString(resxName));
            resultsLog.WriteLine(exStr);

            throw new VxipnpParseFpFileException(exStr);
        }

        protected internal void ThrowTransException(string resxName, TextWriter resultsLog)
        {
            string exStr = String.Format(GetResourceString(resxName));
            resultsLog.WriteLine(exStr);

            throw new VxipnpTranslateException(exStr);
        }

        protected internal void ThrowTransException(string resxName, string parm1,
            TextWriter resultsLog)
        {
            string exStr = String.Format(GetResourceString(resxName) ,parm1);
            resultsLog.WriteLine(exStr);

            throw new VxipnpTranslateException(exStr);
        }

        protected internal void ThrowTransException(string resxName, string parm1,
            int parm2, int parm3, TextWriter resultsLog)
        {
            string exStr = String.Format(GetResourceString(resxName), parm1, parm2, parm3);
            resultsLog.WriteLine(exStr);

            throw new VxipnpTranslateException(exStr);
        }

        protected internal void ThrowTransException(string resxName, string parm1,
            int parm2, string parm3, TextWriter resultsLog)
        {
            string exStr = String.Format(GetResourceString(resxName), parm1, parm2, parm3);
            resultsLog.WriteLine(exStr);

            throw new VxipnpTranslateException(exStr);
        }

        #endregion

        #region Verification
        protected internal virtual void TranslateVppFunctionParameterInfo(TextWriter resultsLog)
        {
            // Translate Driver class name from headerfile name to a .NET name.
            VppTranslator.TranslatePrefixToDotNet(this.VppLibrary, resultsLog);

            // Verify that all functions which occur in the headerfile are in the
            // FP file as well, and that they are in the same order.
            VppTranslator.VerifyVppRequirements(m_vppLibrary, resultsLog, false);

            // All functions parsed must be transferable to .NET code
            VppTranslator.TranslateFunctionNameToDotNet(m_vppLibrary, resultsLog);

            // Parms have varying rules, so just translate the function
            // and use that to figure out dotNet Attributes.
            VppTranslator.TranslateParameterNamesToDotNet(m_vppLibrary, resultsLog);

            // Verify any dotNet reserved words don't conflict with identifiers we use.
            VppTranslator.ResolveIdentifierConflicts(m_vppLibrary, resultsLog);

            // Keep Front Panel and VppFunction Exclude/Include TRUE in synch for
            // consistency.
            SynchronizeExclusions();
        }


        /// <summary>
        /// Keep the .fp file and .h file functions lined up, translation
        /// determines the IncludeInTarget property of both values.
        /// </summary>
        protected void SynchronizeExclusions()
        {
            ArrayList funcs = m_vppLibrary.VppFunctions;
            foreach (VppFunction func in funcs)
            {
                if (func.FpPanel != null)
                {
                    // Exclusion cannot be undone once set. If either the function or its panel is
                    // excluded, both are excluded, so a function never has help without code or
                    // code without help.
                    if (!func.IncludeInTarget || !func.FpPanel.IncludeInTarget)
                    {
                        func.IncludeInTarget = false;
                        func.FpPanel.IncludeInTarget = false;
                    }
                }
            }
        }

        /// <summary>
        /// Verify the required functions for IVI-C/VPPPlay instruments.
        /// </summary>
        /// <param name="transResultsLog"></param>
        /// <exception cref="Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils.VxipnpTranslateException">
        /// An error with the original VXIplug&amp;play driver files.
        /// </exception>
        protected internal virtual void VerifyRequiredFunctionSignatures(TextWriter transResultsLog)
        {
            // Verify that all required IviC/Vxipnp exist and are callable in the DND
            VppFunction initFunc = m_vppLibrary.InitFunction;

            // Init and close are the only functions that cannot be excluded. The generated
            // constructor and Dispose call them directly.
            if (!initFunc.IncludeInTarget)
                ThrowTransException ("NoGen_RequiredFunctionInvalid", "init", transResultsLog);

            VppFunction closeFunc = m_vppLibrary.CloseFunction;

            if (!closeFunc.IncludeInTarget)
                ThrowTransException ("NoGen_RequiredFunctionInvalid", "close", transResultsLog);
            
            // Verify that init function has the right return type, parms
            VerifyVppFunc(initFunc, "init", "Init", transResultsLog,
                new VppParameterType[] {
                                           VppParameterType.ViString,
                                           VppParameterType.ViBoolean,
                                           VppParameterType.ViBoolean,
                                           VppParameterType.ViSessionHandlePointer});

            VerifyVppFunc(closeFunc, "close", "Close", transResultsLog,
                new VppParameterType[] {
                                           VppParameterType.ViSessionHandle});

            VppFunction resetFunc = m_vppLibrary.ResetFunction;
            string fileName;
            if (resetFunc == null)
            {
                fileName = m_vppLibrary.IncludeFileName;
                WriteWarningLog("Warning_RequiredFunctionNotFoundInIncludeFile", 
                    "reset", fileName, transResultsLog);
            }
            else
            {
                VerifyVppFunc(resetFunc, "reset", "Reset", transResultsLog,
                    new VppParameterType[] {
                                              VppParameterType.ViSessionHandle 
                                          });
            }

            VppFunction selfTestFunc = m_vppLibrary.SelfTestFunction;
            if (selfTestFunc == null)
            {
                fileName = m_vppLibrary.IncludeFileName;
                WriteWarningLog("Warning_RequiredFunctionNotFoundInIncludeFile",
                    "self_test", fileName, transResultsLog);
            }
            else
            {
                VerifyVppFunc(selfTestFunc, "self_test", "SelfTest", 
                    transResultsLog,
                    new VppParameterType[] {
                                               VppParameterType.ViSessionHandle,
                                               VppParameterType.ViPInt16,      // Internally VxipnpKludge:  ViPInt32
                                               VppParameterType.ViStringOut}, 
                    true, m_vppLibrary);
            }

            // It is allowable to have a missing 'revision_query' method on
            // some, but not all VXIplug&play drivers.

            VppFunction revQueryFunc = m_vppLibrary.RevisionQueryFunction;
            if (revQueryFunc == null)
            {
                fileName = m_vppLibrary.IncludeFileName;
                WriteWarningLog("Warning_RequiredFunctionNotFoundInIncludeFile", 
                    "revision_query", fileName, transResultsLog);
            }
            else
            {
                VerifyVppFunc(revQueryFunc, "revision_query", "RevisionQuery", transResultsLog,
                    new VppParameterType[] {
                                              VppParameterType.ViSessionHandle,
                                              VppParameterType.ViStringOut,
                                              VppParameterType.ViStringOut});
            }

            VppFunction errQueryFunc = m_vppLibrary.ErrorQueryFunction;
            if (errQueryFunc == null)
            {
                fileName = m_vppLibrary.IncludeFileName;
                WriteWarningLog("Warning_RequiredFunctionNotFoundInIncludeFile",
                    "error_query", fileName, transResultsLog);
            }
            else
            {
                VerifyVppFunc(errQueryFunc, "error_query", "ErrorQuery",  
                    transResultsLog, 
                    new VppParameterType[] {
                                               VppParameterType.ViSessionHandle,
                                               VppParameterType.ViPInt32,
                                               VppParameterType.ViStringOut});
            }

            VppFunction errMsgFunc = m_vppLibrary.ErrorMessageFunction;
            if (errMsgFunc == null)
            {
                fileName = m_vppLibrary.IncludeFileName;
                WriteWarningLog("Warning_RequiredFunctionNotFoundInIncludeFile",
                    "error_message", fileName, transResultsLog);
            }
            else
            {
                VerifyVppFunc(errMsgFunc, "error_message", "ErrorMessage",
                    transResultsLog, 
                    new VppParameterType[] {
                                               VppParameterType.ViSessionHandle,
                                               VppParameterType.VisaStatus,
                                               VppParameterType.ViStringOut});
            }
        }

        protected internal void VerifyVppFunc(VppFunction vppFunc,
            string origFuncName, string transFuncName, TextWriter transResultsLog,
            VppParameterType[] origParmTypes)
        {
            VerifyVppFunc(vppFunc, origFuncName, transFuncName, transResultsLog, origParmTypes, false, null);
        }

        protected internal virtual void VerifyVppFunc(VppFunction vppFunc,
            string origFuncName, string transFuncName, TextWriter transResultsLog,
            VppParameterType[] origParmTypes, 
            bool selfTestParm2Int32Kludge, VppLibrary libForKludge)
        {
            // A required function already excluded from the target is not checked, so its
            // signature can differ without error.
            if (!vppFunc.IncludeInTarget)
                return;

            // Verify the number of parameters
            ArrayList parms = vppFunc.VppParameters;
            int hardcodedParmCount = origParmTypes.Length;
            // The parameter count must match exactly. A driver whose required function has an
            // extra or a missing parameter is rejected, even if the leading types agree.
            if (parms.Count != hardcodedParmCount)
                ThrowTransException("NoGen_RequiredFunctionBadNumParms", origFuncName, 
                    hardcodedParmCount, parms.Count, transResultsLog);
			
            // Verify the parameter types against the VXIplug&play Spec
            for (int ndx=0; ndx<hardcodedParmCount; ndx++)
            {
                VppParameter parm = (VppParameter) parms[ndx];
                VppParameterType hardcodedType = origParmTypes[ndx];
                VppParameterType origVppParmType = parm.OriginalType;

                CodeTypeReference hardcodedRef = 
                    VppParameter.CodeTypeReferenceForVppParameterType(hardcodedType);

                CodeTypeReference origRef = 
                    VppParameter.CodeTypeReferenceForVppParameterType(origVppParmType);

                if (hardcodedRef.BaseType != origRef.BaseType)
                {
                    // kludge pulled out into a method
                    if (selfTestParm2Int32Kludge && ndx == 1
                        && origVppParmType == VppParameterType.ViPInt32)
                    {
                        libForKludge.SelfTestFunctionHasViPInt32 = true;
                    }
                    else
                    {
                        ThrowTransException("NoGen_RequiredFunctionBadParmType", 
                            origFuncName, ndx+1, hardcodedType.ToString(), transResultsLog);
                    }
                }

                if (hardcodedRef.ArrayRank != origRef.ArrayRank)
                {
                    m_vppLibrary.SelfTestFunctionHasViPInt32 = true;
	 
                    ThrowTransException("NoGen_RequiredFunctionBadParmType", 
                        origFuncName, ndx+1, hardcodedType.ToString(), transResultsLog);
                }

                FieldDirection hardcodedDirection = 
                    VppParameter.FieldDirectionForVppParameterType(hardcodedType);
                FieldDirection origDirection = 
                    VppParameter.FieldDirectionForVppParameterType(origVppParmType);

                if (hardcodedDirection != origDirection)
                    ThrowTransException("NoGen_RequiredFunctionBadParmType", 
                        origFuncName, ndx+1, hardcodedType.ToString(), transResultsLog);
            }
        }
        #endregion

        #region File Generation
		
        /// <summary>
        /// Sets the file names for the dll and doc files.
        /// </summary>
        protected internal virtual void SetTargetFileNames()
        {
            string installDir = VxipnpWrapperUtils.UserCreatedWrapperInstallDir;
            string suffix = VxipnpWrapperUtils.WrapperNameSuffix;

            // Create the target Assembly from our code.
            if (m_dllFileName == null)
            {
                string fileName = m_vppLibrary.FileNamePrefix + suffix + ".dll";
                m_dllFileName = System.IO.Path.Combine(installDir, fileName);
            }				

            // Put the description comments into the *.xml file
            if (m_docFileName == null && this.GenerateXmlDocComments)
            {
                string fileName = m_vppLibrary.FileNamePrefix + suffix + ".xml";
                m_docFileName = System.IO.Path.Combine(installDir, fileName);
            }
        }


        /// <summary>
        /// Carries out the optional source code generation step, when called.
        /// </summary>
        protected internal virtual void GenerateWrapperSourceFile()
        {
            if (m_csFileName != null)
            {
                if (m_cancelWrapperGeneration)
                    return;

                ProgressUpdateEventArgs progressArgs = 
                    new ProgressUpdateEventArgs( 
                    GetResourceString("Vpp_Progress_GeneratingOptionalSourceFile"), 75);
                OnWrapperProgress(progressArgs);

                // FileMode.Create overwrites an existing source file.
                FileStream fileStream = new FileStream(m_csFileName, 
                    FileMode.Create, FileAccess.Write);
                StreamWriter csOutput = new StreamWriter(fileStream);

                try
                {
                    EmitSourceCode(csOutput);

                    // The stream is flushed after emitting, and the writer closed even when
                    // emitting throws. Closing the StreamWriter also closes the FileStream.
                    fileStream.Flush();
                }
                finally
                {
                    csOutput.Close();
                }
            }
        }

        /// <summary>
        /// Carries out the actual invocation of the CodeDom Compiler
        /// to build instrument driver wrappers.
        /// </summary>
        protected internal virtual void CompileWrapper(TextWriter compileResultsLog)
        {            
            // Build the wrapper from the CS Namespace created earlier
            m_compilerParameters = new CompilerParameters();

            m_compilerParameters.GenerateExecutable = false;
            m_compilerParameters.GenerateInMemory = false;

            m_compilerParameters.OutputAssembly = m_dllFileName;
         
            //Add the references
            string taAssembliesDir = 
                InstallPaths.GetTMFrameworkAssembliesDir();

            string taInteropAssembly = "Agilent.TMFramework.InstrumentDriverInterop.dll";
            string fullTaInteropAssemblyPath =
                System.IO.Path.Combine(taAssembliesDir, taInteropAssembly);
            // If the framework assembly is not in its install folder, the bare file name is
            // passed, and the compiler resolves it through its normal reference search.
            if(!System.IO.File.Exists(fullTaInteropAssemblyPath))
            {
                fullTaInteropAssemblyPath = taInteropAssembly;
            }
            if (m_compilerParameters.ReferencedAssemblies.Contains(fullTaInteropAssemblyPath) == false)
            {
                m_compilerParameters.ReferencedAssemblies.Add(fullTaInteropAssemblyPath);
            }

            string taInstrIOAssembly = "Agilent.TMFramework.InstrumentIO.dll";
            string fullTaInstrIOAssemblyPath =
                System.IO.Path.Combine(taAssembliesDir, taInstrIOAssembly);
            if(!System.IO.File.Exists(fullTaInstrIOAssemblyPath))
            {
                fullTaInstrIOAssemblyPath = taInstrIOAssembly;
            }
            if (m_compilerParameters.ReferencedAssemblies.Contains(fullTaInstrIOAssemblyPath) == false)
            {
                m_compilerParameters.ReferencedAssemblies.Add(fullTaInstrIOAssemblyPath);
            }


            // false means temporary compiler files are deleted rather than kept.
            m_compilerParameters.TempFiles = 
                new TempFileCollection(Environment.GetEnvironmentVariable("TEMP"), false);

            if (this.GenerateXmlDocComments)
            {
                // The doc path is quoted so that paths with spaces survive, as LibDirs is below.
                m_compilerParameters.CompilerOptions +=
                    " /doc:\"" + m_docFileName + "\"";
            }

            if (this.LibDirs != null)
            {
                m_compilerParameters.CompilerOptions += " /lib:\"" + this.LibDirs + "\"";
            }

            m_results = this.CompileAssembly(m_compilerParameters);

            // If user cancelled above, exit.
            if (m_cancelWrapperGeneration)
                return;

            ProgressUpdateEventArgs progressArgs = 
                new ProgressUpdateEventArgs( 
                GetResourceString("Vpp_Progress_CheckWrapperConsistency"), 95);
            OnWrapperProgress(progressArgs);

            // Compiler output and errors are logged only when the compiler produced output text.
            if (m_results.Output.Count > 0)
            {
                foreach (string s in m_results.Output)
                {
                    compileResultsLog.WriteLine(s);
                }

                foreach (CompilerError err in m_results.Errors)
                {
                    compileResultsLog.WriteLine(err.ToString());
                }
            }
        }
    
        #endregion

        #region CodeGen subroutines
        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenAddNamespaceImports(ref CodeNamespace code)
        {
            code.Imports.Add(new CodeNamespaceImport("System"));
            code.Imports.Add(new CodeNamespaceImport("System.Collections"));
            code.Imports.Add(new CodeNamespaceImport("System.Runtime.InteropServices"));
            code.Imports.Add(new CodeNamespaceImport("System.Text"));
            code.Imports.Add(new CodeNamespaceImport("Agilent.TMFramework.InstrumentDriverInterop"));
            code.Imports.Add(new CodeNamespaceImport("Agilent.TMFramework.InstrumentIO"));
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class, creates the class
        /// </summary>
        protected internal CodeTypeDeclaration CodeGenCreateWrapperClass()
        {
            string className = m_vppLibrary.TranslatedPrefix;
            CodeTypeDeclaration type = 
                CodeGenCreateClass(className, this.BaseClassType);

            return type;
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenAddHeaderComments(ref CodeTypeDeclaration type)
        {
            string short_summary = null;

            if (m_generateXmlDocComments)
            {
                short_summary = "Microsoft.NET Wrapper generated for \n" +
                    "the VXIplug&amp;play driver &quot;" + m_vppLibrary.BestPrefix + "&quot;.";
            }
            else
            {
                short_summary = "Microsoft.NET Wrapper generated for \n" +
						"the VXIplug&play driver \"" + m_vppLibrary.BestPrefix + "\".";
            }

            VppFpTreeNode [] treeNodes = m_vppLibrary.FpFunctionTreeHeader.TreeNodes;
            int numNodes = m_vppLibrary.FpFunctionTreeHeader.NumNodes;

            if (numNodes > 0)
            {
                VppFpTreeNodeRoot comments = treeNodes[0] as VppFpTreeNodeRoot;
                
                // The help text on the first tree node, when it is a root node, is appended to the
                // class summary. Older drivers may have no such text.
                if (comments != null)
                {
                    // missing on old drivers
                    string newCommentComments = comments.HelpText;
                    if (newCommentComments != null)
                    {
                        string holdFixStr =
                            FixXmlSpecialChars(newCommentComments, m_generateXmlDocComments);

                        ArrayList commentLines =
                            SplitHelpString(holdFixStr, "VxipnpOutdent", m_generateXmlDocComments);

                        foreach(string str in commentLines)
                            short_summary += "\n" + str;
                    }
                }
            }

            CodeDomUtils.AddSummaryComments(short_summary, type.Comments, m_generateXmlDocComments);
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class, creates DllImports
        /// </summary>
        protected internal virtual void CodeGenCreateBoilerplateFunctions(ref CodeTypeDeclaration type)
        {
            // This is the m_disposed field that the generated constructor and Dispose assign to
            // this.m_disposed. The name must stay in step with those references.
            CodeMemberField functionCalledField =
                new CodeMemberField(typeof(bool), "m_disposed");
            type.Members.Add(functionCalledField);


            // Each DllImport snippet is a bare attribute that applies to the next member emitted.
            // It must therefore be added immediately before the extern it annotates, which is why
            // it is repeated for close.
            type.Members.Add(CreateDllImportAttribute());

            VppFunction initFunc = m_vppLibrary.InitFunction;
            type.Members.Add(CreateStaticExtern(initFunc));

            type.Members.Add(CreateDefaultConstructor());

            type.Members.Add(CreateConstructor2(initFunc));

            type.Members.Add(CreateDllImportAttribute());
            VppFunction closeFunc = m_vppLibrary.CloseFunction;
            type.Members.Add(CreateStaticExtern(closeFunc));

            type.Members.Add(CreateDisposeMethodBody(closeFunc));
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenAddMemberFunctions(ref CodeTypeDeclaration type)
        {
            ArrayList funcList = m_vppLibrary.VppFunctions;
            foreach (VppFunction vppFunc in funcList)
            {
                if (vppFunc.IncludeInTarget)
                {
                    string funcName = vppFunc.TranslatedFunctionName;
                    // Init and close are emitted by CodeGenCreateBoilerplateFunctions as the
                    // constructor and Dispose, so they must not also appear as ordinary methods.
                    if (funcName == "Init" || funcName == "Close")
                    {
                        continue;
                    }

                    bool isRequiredFunction = false;

                    // These functions are generated as overrides of base-class methods. They keep
                    // ref string parameters instead of StringBuilder.
                    if (funcName == "ErrorQuery" ||
                        funcName == "Reset" ||
                        funcName == "SelfTest" ||
                        funcName == "RevisionQuery" ||
                        funcName == "ErrorMessage")
                    {
                        isRequiredFunction = true;
                    }

                    CodeSnippetTypeMember dllImport = null;
                    CodeSnippetTypeMember staticExtern = null;
                    CodeMemberMethod method = null;
                    CodeMemberMethod rawMethod = null;

                    bool noErrors = true;

                    try
                    {
                        dllImport = CreateDllImportAttribute();
                        staticExtern = this.CreateStaticExtern(vppFunc);

                        // Don't gen unused C# parms, so fill dict of used parms
                        // for current function.
                        FillParmNameDictionary(vppFunc);

                        // Emit the parms in the method definition
                        method = this.CreateMethodBodyForVppFunction(
                            vppFunc, isRequiredFunction);
                        int numRefStringParms;
                        rawMethod = this.CreateRawMethodBodyForVppFunction(
                            vppFunc, isRequiredFunction, out numRefStringParms);
                    }
                    catch
                    {
                        noErrors = false;
                        vppFunc.IncludeInTarget = false;
                        vppFunc.FpPanel.IncludeInTarget = false;
                    }

                    // Members are added only after all four were built. This means a failure never
                    // leaves a half-emitted function (an extern without its wrapper) in the class.
                    if (noErrors)
                    {
                        type.Members.Add(dllImport);
                        type.Members.Add(staticExtern);
                        type.Members.Add(method);
                        type.Members.Add(rawMethod);
                    }
                }
            }
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenAddParameterComments(bool isRequiredFunction,
            ref CodeMemberMethod method, VppFunction vppFunc)
        {
            string fpHelpString = vppFunc.FpPanel.HelpText;
            ArrayList vppFuncParms = vppFunc.VppParameters;
            int numParms = vppFuncParms.Count;
            string[] parmHelpStrings = new string[numParms];
            string[] parmNames = new string[numParms];

            for (int index = 0; index < numParms; index++)
            {
                // Front-panel controls are numbered from 1, so parameter index 0 maps to control
                // 1.
                VppFpControl fpControl = VppFpParser.ControlForParameterNumber(
                    index + 1, vppFunc.FpPanel);
                string helpString = fpControl.HelpText;
                parmHelpStrings[index] = helpString;

                VppParameter vppParm = (VppParameter) vppFuncParms[index];
                parmNames[index] = vppParm.TranslatedName;

                // This adds a note to the help of parameters that will appear as StringBuilder,
                // since the generated signature differs from the driver's string type.
                if (WillTranslateToStringBuilderType(isRequiredFunction, vppParm))
                {
                    // For Raw injected ins-parms
                    string extraDesc = GetResourceString("Parameter_ExtraInfo_StringBuilder");		
                    parmHelpStrings[index] += extraDesc;
                }
            }

            AddFuncDescriptionToComments(vppFunc, isRequiredFunction,
                fpHelpString, parmHelpStrings, parmNames, method.Comments,
                this.GenerateXmlDocComments);
        }

        private bool WillTranslateToStringBuilderType(bool isRequiredFunction,
            VppParameter vppParm)
        {
            VppParameterType vppType = vppParm.TranslatedType;
            CodeTypeReference typeRef = 
                VppParameter.CodeTypeReferenceForVppParameterType(vppType);

            FieldDirection fieldDirection = 
                VppParameter.FieldDirectionForVppParameterType(vppType);
            // The rule is non-required, by-reference string. It must stay identical to the checks
            // in CreateStaticExtern, CreateMethodBodyForVppFunction and
            // CreateRawMethodBodyForVppFunction, or signatures and calls will disagree.
            if (!isRequiredFunction 
                && fieldDirection == FieldDirection.Ref 
                && typeRef.BaseType == typeof(string).ToString())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenAddParameterToMethod(ref CodeMemberMethod method, int ndx,
            VppParameter vppParm, bool isRequiredFunction, bool doSelfTestInt32Kludge)
        {
            CodeParameterDeclarationExpression parm = null;

            parm = new CodeParameterDeclarationExpression();

            parm.Name = vppParm.TranslatedName;

            VppParameterType origType = vppParm.TranslatedType;

            CodeTypeReference origRef = 
                VppParameter.CodeTypeReferenceForVppParameterType(origType);
            FieldDirection fieldDirection = 
                VppParameter.FieldDirectionForVppParameterType(origType);

            // self_test's Parm 2 (starting at 1) is exposed as the specified short type
            if (ndx == 1 && doSelfTestInt32Kludge)
            {
                parm.Type = VppParameter.CodeTypeReferenceForVppParameterType(
                    VppParameterType.ViPInt16);
            }

            // Stringbuilders for all non-required functions (since the
            // external wrapper call (outer shell) is sent to the calling
            // code with stringbuilders, it's fine here as-is.
            else if (WillTranslateToStringBuilderType(isRequiredFunction, vppParm))
            {
                fieldDirection = FieldDirection.In;
                parm.Type = new CodeTypeReference("StringBuilder");
            }
            else if(vppParm.IsEnum)
            {
                // when doing CodeDom lookups we need the enum name, but when we
                // do emit source code we need to make it look purty:
                // -1 rather than (NetworkAnalyzerConstants.Arbitrary)-1
                string enumName = vppParm.PublicEnum.Name;
                CodeTypeReference enumTypeRef = new CodeTypeReference(enumName);
                parm.Type = enumTypeRef;
            }
            else
            {
                parm.Type = origRef;
            }

            // Enums aren't modified, 
            parm.Direction = fieldDirection;

            method.Parameters.Add(parm);
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenAddDisposeCheck(ref CodeMemberMethod method)
        {
            method.Statements.Add(new CodeCommentStatement(
                "Verify I have not been Close()'d or Dispose()'d"));
            CodeMethodInvokeExpression methodCall = 
                new CodeMethodInvokeExpression();
            methodCall.Method =
                new CodeMethodReferenceExpression(
                new CodeBaseReferenceExpression(), "VerifyObjectState");
            method.Statements.Add(methodCall);
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal void FillParmNameDictionary(VppFunction vppFunc)
        {
            // The dictionary is rebuilt for every function, so names collide only within one
            // function. StringDictionary keys are case-insensitive, and Add throws
            // ArgumentException on a duplicate. In CodeGenAddMemberFunctions that exception
            // excludes the function.
            m_parmNameDict = new StringDictionary();
            ArrayList vppParms = vppFunc.VppParameters;
            int numParms = vppParms.Count;
            for (int index = 0; index < numParms; index++)
            {
                VppParameter currentParm = (VppParameter)vppParms[index];
                string key = currentParm.TranslatedName;
                m_parmNameDict.Add(key, "");
            }
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal string MakeUniqueParmName(string parmName)
        {
            if (m_parmNameDict != null)
            {
                if (m_parmNameDict.ContainsKey(parmName))
                    parmName = CodeDomUtils.CreateUniqueIdentifier(parmName, m_parmNameDict);
            }
            return (parmName);
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenKludgeSelfTest1(ref CodeMemberMethod method,
            bool doSelfTestInt32Kludge, string selfTestKludgeParmName)
        {
            if (doSelfTestInt32Kludge)
            {
                method.Statements.Add(new CodeCommentStatement(
                    "Vxipnp driver takes an int, not a short as specified.", false));
                method.Statements.Add(new CodeCommentStatement(
                    "The driver is illegal, but so many drivers do this", false));
                method.Statements.Add(new CodeCommentStatement(
                    "that we will attempt to handle it.", false));
		
                CodePrimitiveExpression zeroTestResult =
                    new CodePrimitiveExpression(0);
		
                CodeVariableDeclarationStatement testResultStmt =
                    new CodeVariableDeclarationStatement(
                    typeof(int), selfTestKludgeParmName, zeroTestResult);

                method.Statements.Add(testResultStmt);
            }
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenKludgeSelfTest2(ref CodeMemberMethod method,
            bool doSelfTestInt32Kludge, string selfTestKludgeParmName, VppFunction vppFunc)
        {
            if (doSelfTestInt32Kludge)
            {
                method.Statements.Add(new CodeCommentStatement(
                    "Convert will throw System.OverflowException if the short", false));
                method.Statements.Add(new CodeCommentStatement(
                    "value does not fit in a int.", false));

                // Second driver parameter (index 1).
                ArrayList parms = vppFunc.VppParameters;
                // The kludge always targets the second driver parameter (index 1). This matches
                // the self_test signature checked in VerifyRequiredFunctionSignatures: session,
                // result, message.
                VppParameter parm2 = (VppParameter) parms[1];

                CodeMethodInvokeExpression convertExpr = 
                    new CodeMethodInvokeExpression();
                // Convert.ToInt16 throws OverflowException when the driver's int result lies
                // outside -32768..32767. For example, 40000 cannot be returned through the short
                // parameter.
                convertExpr.Method = new CodeMethodReferenceExpression(
                    new CodeVariableReferenceExpression("Convert"), "ToInt16");
                convertExpr.Parameters.Add(new CodeVariableReferenceExpression(selfTestKludgeParmName));

                CodeAssignStatement testResultAssign =
                    new CodeAssignStatement(
                    new CodeVariableReferenceExpression(parm2.TranslatedName), convertExpr);
						
                method.Statements.Add(testResultAssign);
            }
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenAddEnums(ref CodeTypeDeclaration wrapperClass)
        {
            ArrayList vppEnums = m_vppLibrary.VppEnums;

            foreach(object vppEnum in vppEnums)
            {               
                // Only VppEnum entries become enum declarations. Other objects in the list are
                // skipped.
                if (vppEnum is VppEnum)
                {
                    VppEnum theEnum = (VppEnum) vppEnum;
                    CodeGenCreateEnumeration(ref wrapperClass, theEnum);
                }
            }
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenCreateEnumeration(ref CodeTypeDeclaration 
            wrapperClass, VppEnum enumeration)
        {
            string[] labels = enumeration.Labels;
            string[] values = enumeration.Values;
            string enumName = enumeration.Name;
            string comment = enumeration.TypeHelp;
            labels = enumeration.Labels;
            values = enumeration.Values;
            string[] origLabels = enumeration.OriginalLabels;
            bool mapValues = enumeration.MapValues;

            CodeGenEmitEnum(ref wrapperClass, enumName, labels, values,
                origLabels, comment, mapValues);
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual void CodeGenEmitEnum(ref CodeTypeDeclaration wrapperClass, string enumName,
            string[] labels, string[] values, string[] origLabels, string comment, 
            bool isClassEnumeration)
        { 
            CodeTypeDeclaration enumType = new CodeTypeDeclaration(enumName);
            enumType.TypeAttributes = TypeAttributes.Public;
            enumType.IsEnum = true;

            // Empty arrays keep the parameter loop in AddFuncDescriptionToComments from running.
            // That loop would otherwise dereference the null function passed here.
            string[] emptyStrings = new string[0];
            AddFuncDescriptionToComments(null, false, comment, 
                emptyStrings, emptyStrings, 
                enumType.Comments, true);
			
            for (int ndx=0; ndx<labels.Length; ndx++)
            {
                CodeMemberField enumField = new CodeMemberField();
                enumField.Name = labels[ndx];
                CodePrimitiveExpression initApi  = new CodePrimitiveExpression();

                int initAsInt;
                // Mapped enumerations take their label index as the value, which the mapping array
                // later depends on. Other enumerations use the driver's value, and int.Parse
                // throws FormatException on a non-integer value.
                if (isClassEnumeration)
                    initAsInt = ndx;
                else
                    initAsInt = int.Parse(values[ndx]);

                initApi.Value = initAsInt;
                enumField.InitExpression = initApi;

                string holdXmlFix = 
                    FixXmlSpecialChars(origLabels[ndx], true);

                enumField.Comments.Add(
                    new CodeCommentStatement(
                    "<summary>" + holdXmlFix + "</summary>", true));

                enumType.Members.Add(enumField);
            }

            wrapperClass.Members.Add(enumType);
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual CodeTypeDeclaration CodeGenCreateClass(string className, 
            Type baseType)
        {
            return CodeGenCreateClass(className, baseType.ToString());
        }

        /// <summary>
        /// Support routine for CreateCodeNamespace in this class
        /// </summary>
        protected internal virtual CodeTypeDeclaration CodeGenCreateClass(string className, string baseName)
        {
            CodeTypeDeclaration type;

            type = new CodeTypeDeclaration(className);
            type.IsClass = true;

            // A null or empty base name produces a class with no explicit base type.
            if (baseName != null && baseName.Length > 0)
                type.BaseTypes.Add(baseName);

            type.Attributes = MemberAttributes.Public;
			
            return type;
        }

        protected internal void CodeGenAddEnumMapping(ref CodeMemberMethod cm,
            VppFunction func)
        {
            ArrayList parms = func.VppParameters;
            // This loop uses NumParameters while the other loops use VppParameters.Count. The two
            // are expected to agree.
            int numParms = func.NumParameters;
            for (int parmIndex = 0; parmIndex < numParms; parmIndex++)
            {
                VppParameter parm = (VppParameter) parms[parmIndex];
                if( parm.IsEnum
                    && parm.PublicEnum.MapValues )
                {
                    VppParameterType basicEnumType = parm.PublicEnum.EnumType;
                    int labelCount = parm.PublicEnum.Labels.Length;
                    string [] parmValues = parm.PublicEnum.Values;
                    CodeTypeReference basicEnumRef = 
                        VppParameter.CodeTypeReferenceForVppParameterType(basicEnumType);

                    CodeTypeReference arrayRef = 
                        new CodeTypeReference(basicEnumRef, 1);

                    // Declare/Cast Driver enum value.
                    string enumName = "parm" + parmIndex;
                    // Make object available to caller for target-language translation
                    parm.RawParmName = enumName;

                    CodeVariableDeclarationStatement preEnumVar =
                        new CodeVariableDeclarationStatement(basicEnumRef,
                        enumName);

                    cm.Statements.Add(new CodeCommentStatement("Temporary variable declaration for translating enumeration "
                        + parm.PublicEnum.Name));
                    cm.Statements.Add(preEnumVar);
                    cm.Statements.Add(new CodeCommentStatement("The actual values required by the driver function"));

                    // The Driver Enum's mapping
                    string enumMapName = enumName + "Map";

                    // Enum values iterator
                    CodePrimitiveExpression[] initParms = new CodePrimitiveExpression[labelCount];
                    for (int enumIndex = 0; enumIndex < labelCount; enumIndex++)
                    {
                        CodePrimitiveExpression init;
						// The driver's value strings are C, so parsed with the invariant culture. String
						// types and unknown types are emitted as string literals.
						switch( basicEnumType )
                        {
							case VppParameterType.String:
							case VppParameterType.ViString:

								init = new CodePrimitiveExpression(parmValues[enumIndex]);
								break;
							
							case VppParameterType.ViInt16:
							case VppParameterType.ViInt32:
								init = new CodePrimitiveExpression(
									int.Parse(parmValues[enumIndex]));
                                break;

                            case VppParameterType.ViReal32:
							case VppParameterType.ViReal64:
								init = new CodePrimitiveExpression(double.Parse(parmValues[enumIndex],
									System.Globalization.CultureInfo.InvariantCulture));
								break;

                            default:
								// Unknown enum type being translated to .NET.
								init = new CodePrimitiveExpression(parmValues[enumIndex]);
								break;
                        }

                        initParms[enumIndex] = init;
                    }

                    // Public enum to driver mapping
                    // public enum {}
                    // int[] mapping = new int[] { .. }
                    CodeVariableDeclarationStatement driverEnums =
                        new CodeVariableDeclarationStatement(
                        arrayRef, enumMapName);

                    cm.Statements.Add(driverEnums);

                    CodeArrayCreateExpression driverEnumArray =
                        new CodeArrayCreateExpression(arrayRef, initParms);

                    CodeAssignStatement arrayInit = new CodeAssignStatement(
                        new CodeVariableReferenceExpression(enumMapName), 
                        driverEnumArray);

                    cm.Statements.Add(arrayInit);

                    // Get the actual driver value.
                    cm.Statements.Add(new CodeCommentStatement("Lookup the actual value"));

                    CodeVariableReferenceExpression enumVarRef = 
                        new CodeVariableReferenceExpression(enumName);

                    CodeVariableReferenceExpression enumMapVarRef =
                        new CodeVariableReferenceExpression(enumMapName);

                    // The public enum value is cast to int and used as an index into the map
                    // array. This works only because mapped enums are emitted with values 0 to
                    // Labels.Length - 1 (CodeGenEmitEnum uses the label index when the enumeration
                    // maps its values). A caller who passes a value outside that range gets an
                    // IndexOutOfRangeException from the generated method.
                    CodeExpression[] drvEnumIndices = { 
                                                          new CodeCastExpression(typeof(int), 
                                                          new CodeArgumentReferenceExpression(parm.TranslatedName)) 
                                                      };

                    // Since a direction is needed, use an argument
                    // reference based on this method's original param name.
                    CodeAssignStatement enumValueFromMap = new CodeAssignStatement(
                        enumVarRef, new CodeArrayIndexerExpression(enumMapVarRef,
                        drvEnumIndices));

                    cm.Statements.Add(enumValueFromMap);
                    cm.Statements.Add(new CodeCommentStatement(""));
                }
            } // for each parms
        }

        #endregion

        #region VPP-4.1 Base Class .NET Implementation
        /// <summary>
        /// Gets an extra help string from the driver resources.
		/// Used instead of a string constant since we may be in resources from outside
		/// the TM Framework.
        /// </summary>
        /// <param name="resxName">The exact property key name of the resource to fetch.
        /// </param>
        /// <returns>The intended string, or an empty string if not found.
        /// </returns>
        protected internal string GetResourceString(string resxName)
        {
            string resourceString = m_rm.GetString(resxName);

            // Lookup order is the derived type's resources, then this class's resources, then
            // String.Empty. Callers may format the result without a null check.
            if (resourceString == null && m_baseRm != null)
            {
                resourceString = m_baseRm.GetString(resxName);
            }

            // Don't return null from this method.
            if (resourceString == null)
                resourceString = String.Empty;

            return resourceString;
        }

        #endregion

        #region Internal Methods

        private static string DriverTypeString( VppLibrary aLibrary )
        {
            VppDriverType libType = aLibrary.DriverType;
            // This text is passed into the generated error messages. An unknown driver type throws
            // while generating, not while running.
            switch( libType )
            {
                case VppDriverType.IviC:
                    return "IVI-C";

                case VppDriverType.VXIplugNplay:
                    return "VXIplug&play";

                default:
                    throw new System.ArgumentOutOfRangeException(
                        "aLibrary", "Library DriverType unknown value");
            }
        }

        #endregion

        #endregion

        #endregion
    }

	#endregion

}
