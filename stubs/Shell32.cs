// Stand-in for the Windows shell's automation objects (Shell32.Shell and IShellDispatch4 of the
// Shell32 COM interop). Each request is written as one line to standard output.
using System;

namespace Shell32
{
	public interface IShellDispatch4
	{
		void ToggleDesktop();
	}

	public class Shell : IShellDispatch4
	{
		public void CascadeWindows() { Console.WriteLine("CascadeWindows()"); }
		public void ControlPanelItem(string bstrDir) { Console.WriteLine("ControlPanelItem(\"" + bstrDir + "\")"); }
		public void FileRun() { Console.WriteLine("FileRun()"); }
		public void FindComputer() { Console.WriteLine("FindComputer()"); }
		public void FindFiles() { Console.WriteLine("FindFiles()"); }
		public void Help() { Console.WriteLine("Help()"); }
		public void MinimizeAll() { Console.WriteLine("MinimizeAll()"); }
		public void SetTime() { Console.WriteLine("SetTime()"); }
		/// <summary>
		/// ShutdownWindows here only prints its name, while the real Shell method opens the Windows
		/// shut-down dialog, so no dialog ever shows.
		/// </summary>
		public void ShutdownWindows() { Console.WriteLine("ShutdownWindows()"); }
		public void Suspend() { Console.WriteLine("Suspend()"); }
		public void TileHorizontally() { Console.WriteLine("TileHorizontally()"); }
		public void TileVertically() { Console.WriteLine("TileVertically()"); }
		public void ToggleDesktop() { Console.WriteLine("ToggleDesktop()"); }
		public void TrayProperties() { Console.WriteLine("TrayProperties()"); }
		public void UndoMinimizeALL() { Console.WriteLine("UndoMinimizeALL()"); }
	}
}
