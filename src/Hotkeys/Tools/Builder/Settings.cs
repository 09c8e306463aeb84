using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Hotkeys.Tools.Builder
{
	/// <summary>
	/// The Tool Builder's environment settings stored as Settings.xml in the user's application
	/// data folder: the last tool and the main window's last place and panel sizes.
	/// </summary>
	[Serializable]
	public class Settings
	{
		private String lastToolPath = "";
		[Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
		public String LastToolPath
		{
			get { return lastToolPath; }
			set { lastToolPath = value; }
		}

		/// <summary>
		/// The defaults give the main window the size it has in the designer.
		/// </summary>
		private Point lastMainWindowLocation = new Point(0, 0);
		public Point LastMainWindowLocation
		{
			get { return lastMainWindowLocation; }
			set { lastMainWindowLocation = value; }
		}
		private Size lastMainWindowSize = new Size(864, 615);
		public Size LastMainWindowSize
		{
			get { return lastMainWindowSize; }
			set { lastMainWindowSize = value; }
		}
		private FormWindowState lastMainWindowState = FormWindowState.Normal;
		public FormWindowState LastMainWindowState
		{
			get { return lastMainWindowState; }
			set { lastMainWindowState = value; }
		}

		private int lastFilesTabControlHeight = 218;
		public int LastFilesTabControlHeight
		{
			get { return lastFilesTabControlHeight; }
			set { lastFilesTabControlHeight = value; }
		}
		private int lastLeftPanelWidth = 258;
		public int LastLeftPanelWidth
		{
			get { return lastLeftPanelWidth; }
			set { lastLeftPanelWidth = value; }
		}
		private int lastTabControlHeight = 138;
		public int LastTabControlHeight
		{
			get { return lastTabControlHeight; }
			set { lastTabControlHeight = value; }
		}

		#region static methods
		/// <summary>
		/// Loaded on the first call; a missing or unreadable file gives default settings.
		/// </summary>
		private static Settings settings = null;
		public static Settings GetSettings()
		{
			if (settings == null)
			{
				Object stored = HotKeysLib.LaxSerialization.LaxDeserialize(settingsPath);
				if (stored != null && stored.GetType() == typeof(Settings))
					settings = (Settings)stored;
			}
			if (settings == null)
				settings = new Settings();

			return settings;
		}
		public static void PersistSettings()
		{
			if (settings == null)
				return;
			HotKeysLib.LaxSerialization.LaxSerialize(settings, settingsPath, true);
		}
		private static String settingsPath
		{
			get { return System.IO.Path.Combine(HotkeysToolsLib.ToolHelpers.GetApplicationDataPath(), "Settings.xml"); }
		}
		#endregion static methods
	}
}
