// Stand-in for System.EnterpriseServices.Internal.Publish, which Mono leaves unimplemented. It
// does the work through Mono's gacutil.
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace System.EnterpriseServices.Internal
{
	public class Publish
	{
		/// <summary>
		/// Installs the assembly at this path in the global assembly cache.
		/// </summary>
		public void GacInstall(string AssemblyPath)
		{
			gacutil("-i \"" + AssemblyPath + "\"");
		}

		/// <summary>
		/// Removes the assembly, given by its path or its name, from the global assembly cache.
		/// </summary>
		public void GacRemove(string AssemblyPath)
		{
			string name = File.Exists(AssemblyPath) ? AssemblyName.GetAssemblyName(AssemblyPath).FullName : AssemblyPath;
			gacutil("-u \"" + name + "\"");
		}

		private static void gacutil(string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo("gacutil", arguments);
			info.UseShellExecute = false;
			Process.Start(info).WaitForExit();
		}
	}
}
