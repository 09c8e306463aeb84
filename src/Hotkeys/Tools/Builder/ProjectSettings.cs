/*
 * Holds a tool's builder settings, loaded from and saved to Settings.xml in the tool folder, with
 * file-picker editors on the path properties for property grids. One static instance is cached for
 * the folder last passed to GetSettings(String); passing a different folder drops the cache and
 * loads that folder's file. If the file yields nothing or an object of another type, defaults are
 * used. GetSettings() and PersistSettings work on that last folder, so a call with a path must
 * come first: before it, GetSettings() throws and PersistSettings does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Hotkeys.Tools.Builder
{
	[Serializable]
	public class ProjectSettings
	{
        private String lastDocumentPath = "";
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public String LastDocumentPath
        {
            get { return lastDocumentPath; }
            set { lastDocumentPath = value; }
        }

        private String lastToolFilePath = "";
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public String LastToolFilePath
        {
            get { return lastToolFilePath; }
            set { lastToolFilePath = value; }
        }

		private SettingsPathOption askForToolFilePath;
		public SettingsPathOption AskForToolFilePath
		{
			get { return askForToolFilePath; }
			set { askForToolFilePath = value; }
		}
		private SettingsPathOption askForTargetHotkeysExe;
		public SettingsPathOption AskForTargetHotkeysExe
		{
			get { return askForTargetHotkeysExe; }
			set { askForTargetHotkeysExe = value; }
		}

		/// <summary>
		/// The default points at hotkeys.exe under the common Program Files folder.
		/// </summary>
		private String lastTargetHotkeysExe = System.IO.Path.Combine(
                                                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), 
                                                "altator\\hotkeys\\hotkeys.exe");
		[Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof (System.Drawing.Design.UITypeEditor))]
        public String LastTargetHotkeysExe
        {
            get { return lastTargetHotkeysExe; }
            set { lastTargetHotkeysExe = value; }
        }

        #region static methods
        /// <summary>
        /// Folder of the currently cached settings; it stays empty until the first
        /// GetSettings(String) call.
        /// </summary>
        private static String toolpath = "";
        private static ProjectSettings settings = null;
        public static ProjectSettings GetSettings(String toolPath)
        {
            if (toolpath != toolPath)
            {
                toolpath = toolPath;
                settings = null;
            }
            if (settings == null)
            {
                String path = System.IO.Path.Combine(toolpath, "Settings.xml");
                Object stored = HotKeysLib.LaxSerialization.LaxDeserialize(path);
                if (stored != null)
                {
                    // The exact type is required, so a stored object of any other type, derived
                    // types included, is ignored and defaults are used.
                    if (stored.GetType() == typeof(ProjectSettings))
                    {
                        settings = (ProjectSettings)stored;
                    }
                }
            }
            if (settings == null)
                settings = new ProjectSettings();

            return ProjectSettings.settings;
        }
        public static ProjectSettings GetSettings()
        {
            if (toolpath != "")
                return GetSettings(toolpath);

            throw new Exception("No valid path for the tool had been specified.");
        }
        public static void PersistSettings()
        {
            if (settings == null)
                return;
            HotKeysLib.LaxSerialization.LaxSerialize(settings, System.IO.Path.Combine(toolpath, "Settings.xml"), true);
        }
        #endregion static methods
	}


}
