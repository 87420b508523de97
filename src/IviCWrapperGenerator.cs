/*
 * Wraps an IviCWrapperImplementation held in m_generator and forwards every property and method to
 * it. Each constructor builds the implementation from its arguments and then subscribes to the
 * implementation's progress event. That event is re-raised as WrapperProgress, so listeners attach
 * to this object rather than to the implementation.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using Agilent.TMFramework;
using Agilent.TMFramework.InstrumentDriverInterop;
using Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils;
using System.CodeDom;


namespace Agilent.TMFramework.InstrumentDriverInterop.Design
{
	public sealed class IviCWrapperGenerator
	{
		/// <summary>
		/// The only state here, assigned in each constructor before the progress subscription is
		/// made.
		/// </summary>
		IviCWrapperImplementation m_generator;

		/// <summary>
		/// Raised with this generator as the sender, so subscribers never see the implementation
		/// object.
		/// </summary>
		public event ProgressUpdateEventHandler WrapperProgress;

		#region Constructors

		public IviCWrapperGenerator(string fileNamePrefix)
		{
		 	m_generator = new IviCWrapperImplementation(fileNamePrefix);
			// Without this subscription the implementation's progress updates would never reach
			// WrapperProgress.
			m_generator.WrapperProgress+=new ProgressUpdateEventHandler(WrapperImplementationProgress);
		}

		public IviCWrapperGenerator(
			string prefix,
			string includeFileName,
			string fpFileName,
			string dllFileName)
		{
			m_generator = new IviCWrapperImplementation(
				prefix,
				includeFileName,
				fpFileName,
				dllFileName);
			m_generator.WrapperProgress+=new ProgressUpdateEventHandler(WrapperImplementationProgress);
		}

		/// <summary>
		/// Same as the three-file overload, plus a key file and a delay-sign flag that are handed
		/// to the implementation unchanged.
		/// </summary>
		public IviCWrapperGenerator(
			string prefix,
			string includeFileName,
			string fpFileName,
			string dllFileName,
			string keyFile,
			bool delaySign)
		{
			m_generator = new IviCWrapperImplementation(
				prefix,
				includeFileName,
				fpFileName,
				dllFileName,
				keyFile,
				delaySign);
			m_generator.WrapperProgress+=new ProgressUpdateEventHandler(WrapperImplementationProgress);
		}

		/// <summary>
		/// Private, so only code inside this class can build a generator from an untyped vppLib
		/// object.
		/// </summary>
		private IviCWrapperGenerator(object vppLib)
		{
			m_generator = new IviCWrapperImplementation(vppLib);
			m_generator.WrapperProgress+=new ProgressUpdateEventHandler(WrapperImplementationProgress);
		}

		#endregion Constructors

		#region Properties

		public bool GenerateXmlDocComments
		{
			get
			{
				return m_generator.GenerateXmlDocComments;
			}
			set
			{
				m_generator.GenerateXmlDocComments = value;
			}
		}

		internal string NameSpace
		{
			get
			{
				return m_generator.NameSpace;
			}
		}

		internal string ClassName
		{
			get
			{
				return m_generator.ClassName;
			}
		}

		public CompilerParameters CompilerParameters
		{
			get
			{
			   return m_generator.CompilerParameters;
			}
		}

		public string LibDirs
		{
			get
			{
				return m_generator.LibDirs;
			}
			set
			{
				m_generator.LibDirs = value;
			}

		}

		private VppLibrary VppLibrary
		{
			get
			{
				return m_generator.VppLibrary;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// The int result comes straight from the implementation, and both catch blocks rethrow the
		/// same exception object, so callers get the implementation's exception types.
		/// </summary>
		public int GenerateWrapper()
		{
			try
			{
				return m_generator.GenerateWrapper();
			}
			catch(System.ApplicationException ex)
			{
				throw ex;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		public int GenerateWrapper(string csFileName, string nameSpaceName, string dllFileName, string docFileName)
		{
			try
			{
				return m_generator.GenerateWrapper(csFileName,
						nameSpaceName,
						dllFileName,
						docFileName);
			}
			catch(System.ApplicationException ex)
			{
				throw ex;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// The four writers go to the implementation in this order: include results, fp results,
		/// translation results, compile results.
		/// </summary>
		public int GenerateWrapper(string csFileName, string nameSpaceName, string dllFileName, string docFileName,
			TextWriter incResultsLog,
			TextWriter fpResultsLog,
			TextWriter transResultsLog,
			TextWriter compileResultsLog)
		{
			try
			{
				return m_generator.GenerateWrapper(csFileName, nameSpaceName, dllFileName, docFileName,
				incResultsLog, fpResultsLog, transResultsLog, compileResultsLog);
			}
			catch(System.ApplicationException ex)
			{
				throw ex;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// No cancellation state is kept here, so the effect depends entirely on the
		/// implementation.
		/// </summary>
		public void CancelWrapperGeneration()
		{
			m_generator.CancelWrapperGeneration();
		}

		private void TranslateVppFunctionParameterInfo(TextWriter resultsLog)
		{
			m_generator.TranslateVppFunctionParameterInfo(resultsLog);
		}

		// Bubbles up the progress event from the wrapper implementation.
		private void WrapperImplementationProgress(object sender, ProgressUpdateEventArgs e)
		{
			// WrapperProgress is null when nobody has subscribed, and invoking it then would throw
			// a NullReferenceException.
			if (WrapperProgress != null)
			{
				WrapperProgress(this, e);
			}
		}


		#endregion Methods

	}
}
