using System;
using System.Diagnostics;

namespace ShellTool
{
	/// <summary>
	/// Wrapper around the Shell32 class.
	/// </summary>
	public class Shell
	{
		/// <summary>
		/// Private constructor
		/// </summary>
		private Shell()
		{
		}

		/// <summary>
		/// Cascades all desktop windows.
		/// </summary>
		public static void CasacadeWindows()
		{
			// Every method creates a fresh Shell32.Shell COM object and does not keep it, so no
			// state is shared between calls.
			new Shell32.Shell().CascadeWindows();
		}

		/// <summary>
		/// Shows the desktop.
		/// </summary>
		public static void ShowDesktop()
		{
			((Shell32.IShellDispatch4)new Shell32.Shell()).ToggleDesktop();
		}

		/// <summary>
		/// Shows the system properties dialog.
		/// </summary>
		public static void ShowSystemProperties()
		{
			// ControlPanelItem takes the .cpl file name; a name the system cannot find fails
			// inside the shell, not here.
			new Shell32.Shell().ControlPanelItem("sysdm.cpl");
		}

		/// <summary>
		/// Shows the user accounts dialog.
		/// </summary>
		public static void ShowUserAccounts()
		{
			new Shell32.Shell().ControlPanelItem("nusrmgr.cpl");
		}

		/// <summary>
		/// Shows the network connections dialog.
		/// </summary>
		public static void ShowNetworkConnections()
		{
			new Shell32.Shell().ControlPanelItem("ncpa.cpl");
		}

		/// <summary>
		/// Shows the sound properties dialog.
		/// </summary>
		public static void ShowSoundProperties()
		{
			new Shell32.Shell().ControlPanelItem("mmsys.cpl");
		}

		/// <summary>
		/// Shows the gamecontroller properties dialog.
		/// </summary>
		public static void ShowGameControllerProperties()
		{
			new Shell32.Shell().ControlPanelItem("joy.cpl");
		}

		/// <summary>
		/// Shows the regional settings dialog.
		/// </summary>
		public static void ShowRegionalSettings()
		{
			new Shell32.Shell().ControlPanelItem("intl.cpl");
		}

		/// <summary>
		/// Shows the internet properties dialog.
		/// </summary>
		public static void ShowInternetProperties()
		{
			new Shell32.Shell().ControlPanelItem("inetcpl.cpl");
		}


		/// <summary>
		/// Shows the firewall properties dialog.
		/// </summary>
		public static void ShowFirewallProperties()
		{
			new Shell32.Shell().ControlPanelItem("firewall.cpl");
		}

		/// <summary>
		/// Shows the desktop properties dialog.
		/// </summary>
		public static void ShowDesktopProperties()
		{
			new Shell32.Shell().ControlPanelItem("desk.cpl");
		}

		/// <summary>
		/// Shows the add or remove programs dialog.
		/// </summary>
		public static void ShowAddRemovePrograms()
		{
			new Shell32.Shell().ControlPanelItem("appwiz.cpl");
		}

		/// <summary>
		/// Shows the accessibility options dialog.
		/// </summary>
		public static void ShowAccessibilityOptions()
		{
			new Shell32.Shell().ControlPanelItem("access.cpl");
		}

		/// <summary>
		/// Shows the control panel.
		/// </summary>
		public static void ShowControlPanel() {

            // Major version 6 and above use control.exe; earlier versions take the Shell32 path,
            // so the check must stay >= 6 rather than == 6.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // Process.Start returns without waiting for the Control Panel window.
                Process.Start("control.exe"); 
            }
            else
            {
                // An empty applet name asks ControlPanelItem for the Control Panel itself rather
                // than a single page.
                new Shell32.Shell().ControlPanelItem(""); 
            } 
		}

		/// <summary>
		/// Displays the Run dialog box.
		/// </summary>
		public static void ShowRunDialog()
		{
			new Shell32.Shell().FileRun();
		}

		/// <summary>
		/// Opens the shell's Find Computer dialog.
		/// </summary>
		public static void ShowFindComputerDialog()
		{
			new Shell32.Shell().FindComputer();
		}

		/// <summary>
		/// Displays the Search Files system dialog.
		/// </summary>
		public static void ShowSearchFilesDialog()
		{
			new Shell32.Shell().FindFiles();
		}

		/// <summary>
		/// Displays the Windows help dialog.
		/// </summary>
		public static void ShowHelp()
		{
			new Shell32.Shell().Help();
		}

		/// <summary>
		/// Minimizes all top level windows.
		/// </summary>
		public static void ShowMinimizeAll()
		{
			new Shell32.Shell().MinimizeAll();
		}

		/// <summary>
		/// Displays the Set Time DialogBox.
		/// </summary>
		public static void ShowSetTimeDialog()
		{
			new Shell32.Shell().SetTime();
		}

		/// <summary>
		/// Shows the shutdown dialog.
		/// </summary>
		public static void ShutdownWindows()
		{
			// Opens the shutdown dialog rather than shutting down directly, so the user can still
			// cancel.
			new Shell32.Shell().ShutdownWindows();
		}

		/// <summary>
		/// Suspends the system.
		/// </summary>
		public static void Suspend()
		{
			new Shell32.Shell().Suspend();
		}

		/// <summary>
		/// Tiles all desktop windows horizontally.
		/// </summary>
		public static void TileHorizontally()
		{
			new Shell32.Shell().TileHorizontally();
		}

		/// <summary>
		/// Tiles all desktop windows vertically.
		/// </summary>
		public static void TileVertically()
		{
			new Shell32.Shell().TileVertically();
		}

		/// <summary>
		/// Opens the taskbar and tray properties dialog.
		/// </summary>
		public static void ShowSysTrayPropertiesDialog()
		{
			new Shell32.Shell().TrayProperties();
		}

		public static void UndoMinimizeAll()
		{
			// This calls UndoMinimizeALL, with the capitals as the interop exposes the name.
			new Shell32.Shell().UndoMinimizeALL();
		}

		/// <summary>
		/// Shows the My Computer
		/// </summary>
		public static void ShowMyComputer()
		{
			// The /E switch opens the folder with the explorer tree pane, unlike the /N calls
			// below, which open a plain new window.
			Process.Start("explorer.exe", "/E,::{20D04FE0-3AEA-1069-A2D8-08002B30309D}");
		}

		/// <summary>
		/// Shows the Recycle bin.
		/// </summary>
		public static void ShowRecycleBin()
		{
			Process.Start("explorer.exe", "/N,::{645FF040-5081-101B-9F08-00AA002F954E}");
		}

		/// <summary>
		/// Opens the administrative tools.
		/// </summary>
		public static void ShowAdministrativeTools()
		{
			// The path nests class IDs separated by backslashes, so each segment is resolved
			// inside the previous one; reordering segments changes which folder opens.
			Process.Start("explorer.exe",
				@"/N,::{20D04FE0-3AEA-1069-A2D8-08002B30309D}\::{21EC2020-3AEA-1069-A2DD-08002B30309D}\::{D20EA4E1-3957-11d2-A40B-0C5020524153}");
		}

		/// <summary>
		/// Opens the fonts explorer.
		/// </summary>
		public static void ShowFonts()
		{
			// Differs from the administrative tools path only in the last digit of the final class
			// ID, so copy these strings with care.
			Process.Start("explorer.exe",
				@"/N,::{20D04FE0-3AEA-1069-A2D8-08002B30309D}\::{21EC2020-3AEA-1069-A2DD-08002B30309D}\::{D20EA4E1-3957-11d2-A40B-0C5020524152}");
		}

		/// <summary>
		/// Opens the printers explorer.
		/// </summary>
		public static void ShowPrinters()
		{
			Process.Start("explorer.exe",
				@"/N,::{20D04FE0-3AEA-1069-A2D8-08002B30309D}\::{21EC2020-3AEA-1069-A2DD-08002B30309D}\::{2227A280-3AEA-1069-A2DE-08002B30309D}");
		}
	}
}
