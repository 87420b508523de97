using System.Collections;

namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// A function the driver's header declares.
	/// </summary>
	internal class VppFunction
	{
		private string m_originalFunctionName;
		private string m_translatedFunctionName;
		private ArrayList m_vppParameters = new ArrayList();
		private bool m_includeInTarget = true;
		private VppFpPanel m_fpPanel;

		/// <summary>
		/// Creates a function from its C name.
		/// </summary>
		internal VppFunction(string originalFunctionName)
		{
			m_originalFunctionName = originalFunctionName;
		}

		/// <summary>
		/// The C name, e.g. "ag34401_self_test".
		/// </summary>
		internal string OriginalFunctionName
		{
			get { return m_originalFunctionName; }
		}

		/// <summary>
		/// The .NET method name, e.g. "SelfTest"; set by the translator.
		/// </summary>
		internal string TranslatedFunctionName
		{
			get { return m_translatedFunctionName; }
			set { m_translatedFunctionName = value; }
		}

		/// <summary>
		/// The VppParameter list, in declaration order.
		/// </summary>
		internal ArrayList VppParameters
		{
			get { return m_vppParameters; }
		}

		internal int NumParameters
		{
			get { return m_vppParameters.Count; }
		}

		/// <summary>
		/// Whether the function works on a session (its first parameter is a ViSession).
		/// </summary>
		internal bool HasViSessionAsFirstParameter
		{
			get
			{
				return NumParameters > 0 && ((VppParameter) m_vppParameters[0]).OriginalType
					== VppParameterType.ViSessionHandle;
			}
		}

		/// <summary>
		/// Whether the wrapper gets a method for the function.
		/// </summary>
		internal bool IncludeInTarget
		{
			get { return m_includeInTarget; }
			set { m_includeInTarget = value; }
		}

		/// <summary>
		/// The function's panel in the .fp file, or null.
		/// </summary>
		internal VppFpPanel FpPanel
		{
			get { return m_fpPanel; }
			set { m_fpPanel = value; }
		}

		/// <summary>
		/// Every driver function returns a ViStatus.
		/// </summary>
		internal VppParameterType ReturnType
		{
			get { return VppParameterType.VisaStatus; }
		}
	}
}
