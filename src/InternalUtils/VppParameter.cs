using System;
using System.CodeDom;
using System.Resources;

namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// A parameter of a driver function, with its C type and its .NET name.
	/// </summary>
	internal class VppParameter
	{
		/// <summary>
		/// Messages of the header and function panel parsers and of the translator
		/// (VppParameter.resx).
		/// </summary>
		internal static readonly ResourceManager Rm = new ResourceManager(typeof(VppParameter));

		private string m_translatedName;
		private VppParameterType m_originalType;
		private VppEnum m_publicEnum;
		private string m_rawParmName;

		/// <summary>
		/// Creates a parameter from its C name and type.
		/// </summary>
		internal VppParameter(string name, VppParameterType type)
		{
			m_translatedName = name;
			m_originalType = type;
		}

		/// <summary>
		/// The .NET name; the C name until the translator has run.
		/// </summary>
		internal string TranslatedName
		{
			get { return m_translatedName; }
			set { m_translatedName = value; }
		}

		/// <summary>
		/// The type as the header declares it.
		/// </summary>
		internal VppParameterType OriginalType
		{
			get { return m_originalType; }
		}

		/// <summary>
		/// The type the generated code passes to the driver.
		/// </summary>
		internal VppParameterType TranslatedType
		{
			get { return m_originalType; }
		}

		/// <summary>
		/// How the .NET method passes the parameter.
		/// </summary>
		internal FieldDirection FieldDirection
		{
			get { return FieldDirectionForVppParameterType(TranslatedType); }
		}

		/// <summary>
		/// Whether the parameter is exposed as the enumeration PublicEnum.
		/// </summary>
		internal bool IsEnum
		{
			get { return m_publicEnum != null; }
		}

		/// <summary>
		/// The enumeration made from the parameter's ring or binary control, or null.
		/// </summary>
		internal VppEnum PublicEnum
		{
			get { return m_publicEnum; }
			set { m_publicEnum = value; }
		}

		/// <summary>
		/// Whether the enumeration's values are looked up in a table before the driver call.
		/// </summary>
		internal bool MapEnumValues
		{
			get { return IsEnum && m_publicEnum.MapValues; }
		}

		/// <summary>
		/// Name of the local variable that holds the mapped enumeration value.
		/// </summary>
		internal string RawParmName
		{
			get { return m_rawParmName; }
			set { m_rawParmName = value; }
		}

		/// <summary>
		/// The .NET type of a parameter type; for pointers the type pointed to.
		/// </summary>
		internal static Type TypeForVppParameterType(VppParameterType type)
		{
			switch (type)
			{
				case VppParameterType.ViInt32:
				case VppParameterType.ViPInt32:
				case VppParameterType.ViSessionHandle:
				case VppParameterType.ViSessionHandlePointer:
				case VppParameterType.VisaStatus:
				case VppParameterType.Session:
				case VppParameterType.SessionPtr:
				case VppParameterType.Int32:
				case VppParameterType.Int32Ptr:
					return typeof(int);
				case VppParameterType.ViInt16:
				case VppParameterType.ViPInt16:
				case VppParameterType.Int16Ptr:
					return typeof(short);
				case VppParameterType.ViUInt16:
				case VppParameterType.ViPUInt16:
					return typeof(ushort);
				case VppParameterType.ViUInt32:
				case VppParameterType.ViPUInt32:
					return typeof(uint);
				case VppParameterType.ViReal32:
				case VppParameterType.ViPReal32:
					return typeof(float);
				case VppParameterType.ViReal64:
				case VppParameterType.ViPReal64:
				case VppParameterType.Real64:
				case VppParameterType.Real64Ptr:
					return typeof(double);
				case VppParameterType.ViBoolean:
				case VppParameterType.Boolean:
					return typeof(bool);
				case VppParameterType.ViString:
				case VppParameterType.ViStringOut:
				case VppParameterType.String:
				case VppParameterType.ConstantString:
					return typeof(string);
				case VppParameterType.ViInt16Array:
					return typeof(short[]);
				case VppParameterType.ViInt32Array:
					return typeof(int[]);
				case VppParameterType.ViReal64Array:
					return typeof(double[]);
				default:
					throw new ArgumentOutOfRangeException("type", type, null);
			}
		}

		/// <summary>
		/// The CodeDom type of a parameter type; arrays have ArrayRank 1.
		/// </summary>
		internal static CodeTypeReference CodeTypeReferenceForVppParameterType(VppParameterType type)
		{
			return new CodeTypeReference(TypeForVppParameterType(type));
		}

		/// <summary>
		/// Ref for pointers and output buffers, In for everything else (arrays too: the
		/// marshaller pins them, so the driver fills the caller's array).
		/// </summary>
		internal static FieldDirection FieldDirectionForVppParameterType(VppParameterType type)
		{
			switch (type)
			{
				case VppParameterType.ViStringOut:
				case VppParameterType.String:
				case VppParameterType.ViPInt16:
				case VppParameterType.ViPInt32:
				case VppParameterType.ViPUInt16:
				case VppParameterType.ViPUInt32:
				case VppParameterType.ViPReal32:
				case VppParameterType.ViPReal64:
				case VppParameterType.ViSessionHandlePointer:
				case VppParameterType.SessionPtr:
				case VppParameterType.Int32Ptr:
				case VppParameterType.Int16Ptr:
				case VppParameterType.Real64Ptr:
					return FieldDirection.Ref;
				default:
					return FieldDirection.In;
			}
		}
	}
}
