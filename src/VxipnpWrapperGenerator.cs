#region Using Directives

using System;
using System.IO;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

using Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils;
using Agilent.TMFramework.InternalUtils;

#endregion Using Directives

namespace Agilent.TMFramework.InstrumentDriverInterop.Design
{
	#region VxipnpWrapperGenerator

    /// <summary>
    /// Generates a .NET wrapper for a VXIplug&amp;play instrument driver.
    /// </summary>
    /// <seealso cref="Agilent.TMFramework.InstrumentDriverInterop.Design.VxipnpWrapperGenerator" />
    public sealed class VxipnpWrapperGenerator
    {
        #region Members

        /// <summary>
        /// Every property and method of this class forwards to this instance. It is assigned once,
        /// in the constructor, and never replaced.
        /// </summary>
        VxipnpWrapperImplementation m_generator;

        #endregion Members

        #region Public Constructors

        /// <summary>
        /// Instantiates a new instance of VxipnpWrapperGenerator. Specify the file prefix that
        /// is used to indentify functionpanel, dll filename, and header filename.
        /// </summary>
        public VxipnpWrapperGenerator(string fileNamePrefix)
        {
            // The single prefix is used to locate the function panel, the DLL and the header file.
            m_generator = new VxipnpWrapperImplementation(fileNamePrefix);
            // Every constructor subscribes to the implementation's progress event, so
            // WrapperProgress reports progress whichever constructor created the generator.
            m_generator.WrapperProgress += new ProgressUpdateEventHandler(WrapperImplementationProgress);
        }

        /// <summary>
        /// Instantiates a new instance of VxipnpWrapperGenerator. Specify the file prefix that
        /// is used to indentify functionpanel, dll filename, and header filename. Usually
        /// fileNamePrefix and prefix are identical (in case like 'ag1533x' )
        /// </summary>
        public VxipnpWrapperGenerator(string prefix, string includeFileName, string fpFileName, string dllFileName)
        {
            // This overload passes the driver type and the implementation type explicitly. The
            // other constructors leave those choices to the implementation.
            m_generator = new VxipnpWrapperImplementation(VppDriverType.VXIplugNplay, typeof(VxipnpWrapperImplementation), prefix, includeFileName, fpFileName, dllFileName);
            m_generator.WrapperProgress += new ProgressUpdateEventHandler(WrapperImplementationProgress);
        }

        /// <summary>
        /// Constructor for strong-name signed wrapper creation.
        /// </summary>
        public VxipnpWrapperGenerator(string prefix, string includeFileName, string fpFileName, string dllFileName, string keyFile, bool delaySign)
        {
            // The key file and the delaySign flag are handed to the implementation so the compiled
            // wrapper can be strong-name signed.
            m_generator = new VxipnpWrapperImplementation(prefix, includeFileName, fpFileName, dllFileName, keyFile, delaySign);
            m_generator.WrapperProgress += new ProgressUpdateEventHandler(WrapperImplementationProgress);
        }

        #endregion

        #region Public Events
        
        /// <summary>
        /// An event that can be used to update the GUI with progress information while the wrapper
        /// is being constructed.
        /// </summary>
        public event ProgressUpdateEventHandler WrapperProgress;

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Instantiates a new instance of VxipnpWrapperGenerator from an existing Vpp library object.
        /// </summary>
        private VxipnpWrapperGenerator(object vppLib)
        {
            // The library object is untyped here and is passed through to the implementation
            // unchanged. This constructor is private, so only code in this class can use it.
            m_generator = new VxipnpWrapperImplementation(vppLib);
            m_generator.WrapperProgress += new ProgressUpdateEventHandler(WrapperImplementationProgress);
        }
        #endregion Internal Constructors

        #region Properties / Indexers / Events

        /// <summary>
        /// This boolean guides whether the generator will generate
        /// XML Doc comments for the generated instrument driver namespace and classes.
        /// </summary>
        public bool GenerateXmlDocComments
        {
            get
            {
                return m_generator.GenerateXmlDocComments;
            }
            set
            {
                // The flag is stored only in the implementation, so reading it back always returns
                // the implementation's current value.
                m_generator.GenerateXmlDocComments = value;
            }
        }
        /// <summary>
        /// Gets the dotnet instrument driver name space.
        /// </summary>
        internal string NameSpace
        {
            get
            {
                return m_generator.NameSpace;
            }
        }
        /// <summary>
        /// Like NameSpace, the class name is read from the implementation each time the property is
        /// accessed.
        /// </summary>
        internal string ClassName
        {
            get
            {
                return m_generator.ClassName;
            }
        }

        /// <summary>
        /// CompilerParameters used in compilation of the generated wrapper somewhere in the flow.
        /// </summary>
        public CompilerParameters CompilerParameters
        {
            get
            {
                // This is the implementation's own CompilerParameters object, not a copy, so
                // changes made through it apply to that object.
                return m_generator.CompilerParameters;
            }
        }
        /// <summary>
        /// Directories where the .net parser will look for .net driver interop dlls/assemblies, when
        /// resolving/binding interop references in the .include/.vxpnp file
        /// </summary>
        public string LibDirs
        {
            get
            {
                return m_generator.LibDirs;
            }
            set
            {
                // The directories are stored in the implementation and used there when interop
                // references are resolved.
                m_generator.LibDirs = value;
            }
        }
        
        /// <summary>
        /// The VppLibrary object that is used to generate the instrument driver code.
        /// </summary>
        VppLibrary VppLibrary
        {
            get
            {
                return m_generator.VppLibrary;
            }
        }
        #endregion Properties / Indexers / Events

        #region Public Methods

        /// <summary>
        /// Runs the sequence of operations to translate the Vpp constructs into .Net constructs and
        /// to generate the .Net source code, and to in-memory compile the C# source code. Uses default
        /// VPP related file names.
        /// </summary>
        public int GenerateWrapper()
        {
            // Exceptions from the implementation reach the caller with their type unchanged.
            // ApplicationException and every other exception are both rethrown.
            try
            {
                return m_generator.GenerateWrapper();
            }
            catch(ApplicationException ae)
            {
                throw ae;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Runs the sequence of operations to translate the Vpp constructs into .Net constructs and
        /// to generate the .Net source code, and to in-memory compile the C# source code. Takes in
        /// specified VPP related file names to look for.
        /// </summary>
        public int GenerateWrapper(string csFileName, string nameSpaceName, string dllFileName, string docFileName)
        {
            try
            {
                // The names given here are forwarded for the generated source file, the namespace,
                // the output DLL and the XML documentation file.
                return m_generator.GenerateWrapper(csFileName, nameSpaceName, dllFileName, docFileName);
            }
            catch(ApplicationException ae)
            {
                throw ae;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Runs the sequence of operations to translate the Vpp constructs into .Net constructs and
        /// to generate the .Net source code, and to in-memory compile the C# source code. Takes in
        /// specified VPP related file names to look for and writes debug logs into the specified
        /// output streams.
        /// </summary>
        public int GenerateWrapper(string csFileName, string nameSpaceName, string dllFileName, string docFileName, 
            TextWriter incResultsLog, TextWriter fpResultsLog, TextWriter transResultsLog, TextWriter compileResultsLog)
        {
            try
            {
                // Each writer receives the log for one stage: include-file parsing, function-panel
                // parsing, translation and compilation.
                return m_generator.GenerateWrapper(csFileName, nameSpaceName, dllFileName, docFileName, 
                    incResultsLog, fpResultsLog, transResultsLog, compileResultsLog);
            }
            catch(ApplicationException ae)
            {
                throw ae;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Cancels wrapper generation in the middle.
        /// </summary>
        public void CancelWrapperGeneration()
        {
            // Only forwards the request. How far the running generation gets before it stops is
            // decided by the implementation.
            m_generator.CancelWrapperGeneration();
        }

        /// <summary>
        /// Goes through all forced Parameters and Functions in the wrapper and translates the custom Visa Strings
        /// to the .net constructs that allow for proper passing of the VisaString as a IN string with various impacts.
        /// </summary>
        private void TranslateVppFunctionParameterInfo(TextWriter resultsLog)
        {
            // The log writer is forwarded unchanged, so translation results are written wherever
            // the caller's writer points.
            m_generator.TranslateVppFunctionParameterInfo(resultsLog);
        }

        /// <summary>
        /// Called by the internal wrapper implementation instance. Simply delegates the event.
        /// </summary>
        private void WrapperImplementationProgress(object sender, ProgressUpdateEventArgs e)
        {
            // The event is re-raised with this generator as the sender, so subscribers never see
            // the internal implementation object. The null check skips raising when nobody has
            // subscribed.
            if(WrapperProgress != null)
            {
                WrapperProgress(this, e);
            }
        }
        #endregion
    }
	#endregion VxipnpWrapperGenerator
}
