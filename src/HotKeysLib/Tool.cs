using System;
using System.IO;
using System.IO.Compression;

namespace HotKeysLib
{
	/// <summary>
	/// A Hotkeys tool: a folder with its description.xml, its C# sources and the tool.dll
	/// compiled from them.
	/// </summary>
	public class Tool
	{
		// The name Hotkeys.Globals.ToolDescriptionFileName gives.
		private const string descriptionFileName = "description.xml";

		private ToolDescription description;

		private Tool(ToolDescription description)
		{
			this.description = description;
		}

		public ToolDescription Description
		{
			get { return description; }
		}

		/// <summary>
		/// Gives the tool of the folder, or null when the folder holds no readable description.
		/// </summary>
		public static Tool OpenTool(string path)
		{
			ToolDescription description =
				LaxSerialization.LaxDeserialize(Path.Combine(path, descriptionFileName)) as ToolDescription;
			return description == null ? null : new Tool(description);
		}

		/// <summary>
		/// Writes the tool file (.KeyboardTool) that Hotkeys installs: a zip of the tool folder.
		/// An existing file is replaced.
		/// </summary>
		public static void CreateToolFile(string path, string toolFile)
		{
			File.Delete(toolFile);
			ZipFile.CreateFromDirectory(path, toolFile);
		}
	}
}
