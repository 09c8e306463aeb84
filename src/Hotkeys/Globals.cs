namespace Hotkeys
{
    using System;    
    using System.IO;

    /// <summary>
    /// A collection of commonly used application level variables
    /// </summary>
    public class Globals
	{
		/// <summary>
		/// The private constructor means no instance can be created. Only the static members are
		/// used.
		/// </summary>
		private Globals()
		{
		}

		#region Tool repository
		static readonly string toolsWebPageLocation = "http://www.tools-site.example/hotkeys/tools.htm";
        /// <summary>
        /// The URL where Hotkeys can find the list of available tools.
        /// </summary>
        public static string ToolsWebPageLocation { get { return toolsWebPageLocation; } }

		static readonly string toolDescriptionFileName = "description.xml";
        /// <summary>
        /// The XML file containing tool metadata.
        /// </summary>
        public static string ToolDescriptionFileName { get { return toolDescriptionFileName; } }
		#endregion
		
		#region File associations
		/// <summary>
		/// LayoutFileExtension
		/// </summary>
		public static string LayoutFileExtension { get { return ".KeyboardLayout"; } }

		/// <summary>
		/// LayoutFileTypename
		/// </summary>
		public static string LayoutFileTypename { get { return "Hotkeys.KeyboardLayout File"; } }

		/// <summary>
		/// StyleFileExtension 
		/// </summary>
		public static string StyleFileExtension { get { return ".KeyboardStyle"; } }
		
		/// <summary>
		/// StyleFileTypename 
		/// </summary>
		public static string StyleFileTypename { get { return "Hotkeys.KeyboardStyle File"; } }

		/// <summary>
		/// LanguageFileExtension 
		/// </summary>
		public static string LanguageFileExtension { get { return ".KeyboardLanguage"; } }

		/// <summary>
		/// LanguageFileTypename 
		/// </summary>
		public static string LanguageFileTypename { get { return "Hotkeys.KeyboardLanguage File"; } }

		/// <summary>
		/// ToolFileExtension 
		/// </summary>
		public static string ToolFileExtension { get { return ".KeyboardTool"; } }

		/// <summary>
		/// ToolFileTypename 
		/// </summary>
		public static string ToolFileTypename { get { return "Hotkeys.KeyboardTool File"; } }
#endregion

#region System action
		/// <summary>
		/// Every action in the shift file that starts with this prefix is considered to be a system action
		/// </summary>
		public static string SystemActionPrefix { get { return "System://"; } }
#endregion

#region Installation and paths
		/// <summary>
		/// The tool binary to tool configuration folder.
		/// </summary>
		/// <remarks>The configuration folder is a per user, per machine storage for tool configuration data.
		/// It is created if it doesn't exist.
		/// The path is simply a configuration subfolder below <see cref="CurrentToolPath">CurrentToolPath</see>.</remarks>
		public static string CurrentToolConfigPath
		{
			get
			{
				// The path is resolved from the running domain's base directory, not from a fixed
				// install path. Any executable that reads this property therefore gets a
				// Configuration folder beside its own binaries.
				String currentToolConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration");
				// CreateDirectory does nothing when the folder already exists. Every read of the
				// property therefore guarantees the folder is there, but a read can throw if the
				// base directory cannot be written to.
				Directory.CreateDirectory(currentToolConfigPath);
				
                return currentToolConfigPath;
			}
		}

		/// <summary>
		/// The tool binary path.
		/// </summary>
		/// <remarks>A per user, per machine path corresponding to the tool's binary application folder.
		/// The path is given as a fully qualified file system path.</remarks>
		public static string CurrentToolPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
#endregion
	}
}
