using System;
using System.IO;

namespace Agilent.TMFramework.InternalUtils
{
	/// <summary>
	/// Where the framework is installed.
	/// </summary>
	internal sealed class InstallPaths
	{
		private InstallPaths()
		{
		}

		/// <summary>
		/// The folder holding Agilent.TMFramework.InstrumentDriverInterop.dll and
		/// Agilent.TMFramework.InstrumentIO.dll: the one this assembly was loaded from (its
		/// CodeBase, which stays the same when a host shadow-copies the assembly).
		/// </summary>
		internal static string GetTMFrameworkAssembliesDir()
		{
			return Path.GetDirectoryName(new Uri(typeof(InstallPaths).Assembly.CodeBase).LocalPath);
		}
	}
}
