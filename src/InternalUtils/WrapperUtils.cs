using System;
using System.IO;

namespace Agilent.TMFramework.InstrumentDriverInterop.Design.InternalUtils
{
	/// <summary>
	/// Where VXIplug&amp;play wrappers go when their caller names no file.
	/// </summary>
	internal sealed class VxipnpWrapperUtils
	{
		private VxipnpWrapperUtils()
		{
		}

		/// <summary>
		/// The user's folder for generated VXIplug&amp;play wrappers, created when missing.
		/// </summary>
		internal static string UserCreatedWrapperInstallDir
		{
			get { return CreateWrapperDir("VxipnpWrappers"); }
		}

		/// <summary>
		/// What follows the driver prefix in a wrapper's file name: &lt;prefix&gt;Wrapper.dll.
		/// </summary>
		internal static string WrapperNameSuffix
		{
			get { return "Wrapper"; }
		}

		/// <summary>
		/// The folder name under the user's local application data, created when missing.
		/// </summary>
		internal static string CreateWrapperDir(string name)
		{
			string dir = Path.Combine(Path.Combine(Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
				Environment.SpecialFolderOption.Create), "Agilent"),
				"TMFramework"), name);
			Directory.CreateDirectory(dir);
			return dir;
		}
	}

	/// <summary>
	/// Where IVI-C wrappers go when their caller names no file.
	/// </summary>
	internal sealed class IviCWrapperUtils
	{
		private IviCWrapperUtils()
		{
		}

		/// <summary>
		/// The user's folder for generated IVI-C wrappers, created when missing.
		/// </summary>
		internal static string UserCreatedWrapperInstallDir
		{
			get { return VxipnpWrapperUtils.CreateWrapperDir("IviCWrappers"); }
		}

		/// <summary>
		/// What follows the driver prefix in a wrapper's file name: &lt;prefix&gt;Wrapper.dll.
		/// </summary>
		internal static string WrapperNameSuffix
		{
			get { return "Wrapper"; }
		}
	}
}
