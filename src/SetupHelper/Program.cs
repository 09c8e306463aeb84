namespace SetupHelper
{
	using System;
	using System.Diagnostics;
	using System.EnterpriseServices.Internal;

	using Hotkeys;

	/// <summary>
	/// Each command runs only when both its name and its argument count match exactly. Any other
	/// input falls through every check, and the program does nothing.
	/// </summary>
	class Program
	{
		#region Main function
		[STAThread]
		static void Main(string[] arguments)
		{
            if (arguments.Length == 2)
			    if (arguments[0] == "GacInstall")
			    {
				    Publish p = new Publish();
				    p.GacInstall(arguments[1]);
			    }

			if(arguments.Length == 2)
			    if (arguments[0] == "GacRemove")
			    {
				    Publish p = new Publish();
				    p.GacRemove(arguments[1]);
			    }

			if(arguments.Length == 2)
			    if (arguments[0] == "CreateFileAssociations")
				    FileAssociation.CreateFileAssociations(arguments[1]);

			if(arguments.Length == 1)
			    if (arguments[0] == "RemoveFileAssociations")
				    FileAssociation.RemoveFileAssociations();

			if(arguments.Length == 1)
				if (arguments[0] == "KillHotkeys")
				{
					Process[] processes = Process.GetProcesses();
			
					// A failed name read or Kill is ignored, for example when the process has
					// already exited or access is denied, so the remaining instances are still stopped.
					foreach(Process process in processes)
						try { if (process.ProcessName == "HotKeys") process.Kill(); }
						catch { }
				}
		}
		#endregion
	}
}
