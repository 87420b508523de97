namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// A .NET enumeration made from a ring or binary control of the function panel file.
	/// </summary>
	internal class VppEnum
	{
		private string m_name;
		private string[] m_labels;
		private string[] m_originalLabels;
		private string[] m_values;
		private string m_typeHelp;
		private bool m_mapValues;
		private VppParameterType m_enumType;

		internal VppEnum(string name, string[] labels, string[] originalLabels, string[] values,
			string typeHelp, bool mapValues, VppParameterType enumType)
		{
			m_name = name;
			m_labels = labels;
			m_originalLabels = originalLabels;
			m_values = values;
			m_typeHelp = typeHelp;
			m_mapValues = mapValues;
			m_enumType = enumType;
		}

		/// <summary>The enumeration's .NET name.</summary>
		internal string Name { get { return m_name; } }

		/// <summary>The members' .NET names.</summary>
		internal string[] Labels { get { return m_labels; } }

		/// <summary>The items' labels as the function panel shows them.</summary>
		internal string[] OriginalLabels { get { return m_originalLabels; } }

		/// <summary>The driver's values: decimal integers, or anything when MapValues.</summary>
		internal string[] Values { get { return m_values; } }

		/// <summary>The control's help text.</summary>
		internal string TypeHelp { get { return m_typeHelp; } }

		/// <summary>
		/// Whether the members are numbered 0..n-1 and looked up in a table of the driver's values
		/// (values that are not integers, or a string parameter).
		/// </summary>
		internal bool MapValues { get { return m_mapValues; } }

		/// <summary>The type of the parameter the driver takes.</summary>
		internal VppParameterType EnumType { get { return m_enumType; } }
	}
}
