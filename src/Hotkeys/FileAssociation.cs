/*
 * Registers and unregisters Windows shell file types in the registry under HKEY_CLASSES_ROOT. An
 * instance collects an extension, a type name, a description, an optional content type and icon,
 * and a list of menu verbs with their command lines. Create writes these values, and Remove
 * deletes the extension and type keys. The static CreateFileAssociations builds four such types,
 * each launching programs in the given application folder. RemoveFileAssociations rebuilds only
 * the extension and type-name pairs from Globals, which is all Remove needs. Properties must be
 * set and AddCommand called before Create.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using System.IO;
using System.Security;

namespace Hotkeys
{
	public class FileAssociation
	{
		//Structure holds all the data we need for each file type.
		struct FileType
		{
			public MenuCommands Commands;
			public string Extension;
			public string ProperName;
			public string FullName;
			public string ContentType;
			public string IconPath;
			/// <summary>
			/// Written after the icon path in the DefaultIcon value; it stays 0 unless set.
			/// </summary>
			public short IconIndex;
		}

		//Structure to hold the commands for this file type.
		struct MenuCommands
		{
			/// <summary>
			/// Captions and Commands are parallel lists: entry i of Captions names the verb whose
			/// command line is entry i of Commands, and AddCommand is the only method that appends
			/// to them.
			/// </summary>
			public ArrayList Captions;
			public ArrayList Commands;
		}

		/// <summary>
		/// Value-type holder for all settings; the properties read and write its fields in place,
		/// so each instance keeps its own copy.
		/// </summary>
		FileType fileType;

		public static void RemoveFileAssociations()
		{
			// These pairs must match the Extension and ProperName values used in
			// CreateFileAssociations, or Remove deletes different keys; "KeyboardLayout" there
			// becomes ".KeyboardLayout" through the Extension setter, which equals
			// Globals.LayoutFileExtension.
			FileAssociation languageFile = new FileAssociation(Globals.LanguageFileExtension, Globals.LanguageFileTypename);
			FileAssociation styleFile = new FileAssociation(Globals.StyleFileExtension, Globals.StyleFileTypename);
			FileAssociation layoutFile	= new FileAssociation(Globals.LayoutFileExtension, Globals.LayoutFileTypename);
			FileAssociation toolFile	= new FileAssociation(Globals.ToolFileExtension, Globals.ToolFileTypename);
				
			// Each Remove swallows its own errors, so a type that was never registered does not
			// stop the later calls from running.
			languageFile.Remove();
			styleFile.Remove();
			layoutFile.Remove();
			toolFile.Remove();
		}

		public static void CreateFileAssociations(string applicationPath)
		{
			string hotkeysFileName = Path.Combine(applicationPath, "hotkeys.exe");
			string iconsDirectory = Path.Combine(applicationPath, "Icons");

			// The shell replaces %1 with the selected file's path. The quotes keep a path that
			// contains spaces together as one argument, the program's path as well.
			string OpenCommand = "\"" + hotkeysFileName + "\" OpenFile filename=\"%1\"";
			string InstallCommand = "\"" + hotkeysFileName + "\" InstallFile filename=\"%1\"";
			string SetAsCurrentFileCommand = "\"" + hotkeysFileName + "\" SetAsCurrentFile filename=\"%1\"";			

			// The editors take the file path as a bare quoted argument, unlike hotkeys.exe, which
			// gets a verb name and a filename= argument.
			string designerPath = "\"" + Path.Combine(applicationPath, "hotkeysdesigner.exe") + "\" \"%1\"";
			string builderPath = "\"" + Path.Combine(applicationPath, "hotkeysbuilder.exe") + "\" \"%1\"";

			FileAssociation fileAssociation = new FileAssociation();
			
			// Given without the leading dot; the Extension setter adds it.
			fileAssociation.Extension = "KeyboardLayout";
			fileAssociation.ContentType = "application/keyboardlayout";
			fileAssociation.FullName = "Hotkeys Keyboard Layout Definition File";
			fileAssociation.ProperName	= Globals.LayoutFileTypename;
			fileAssociation.IconPath = Path.Combine(iconsDirectory, "layout.ico");
			fileAssociation.AddCommand("Open", OpenCommand);
			fileAssociation.AddCommand("Install", InstallCommand);
			fileAssociation.AddCommand("Edit", designerPath);
			fileAssociation.AddCommand("Set as current layout", SetAsCurrentFileCommand);

			fileAssociation.Create();


			fileAssociation = new FileAssociation();

			fileAssociation.Extension = "KeyboardStyle";
			fileAssociation.ContentType = "application/keyboardstyle";
			fileAssociation.FullName = "Hotkeys Keyboard Style Definition File";
			fileAssociation.ProperName	= Globals.StyleFileTypename;
			fileAssociation.IconPath = Path.Combine(iconsDirectory, "style.ico");
			fileAssociation.AddCommand("Open", OpenCommand);
			fileAssociation.AddCommand("Install", InstallCommand);
			fileAssociation.AddCommand("Edit", designerPath);
			fileAssociation.AddCommand("Set as current style", SetAsCurrentFileCommand);
			
			fileAssociation.Create();

			fileAssociation = new FileAssociation();

			fileAssociation.Extension = "KeyboardLanguage";
			fileAssociation.ContentType = "application/keyboardlanguage";
			fileAssociation.FullName = "Hotkeys Keyboard Language Definition File";
			fileAssociation.ProperName	= Globals.LanguageFileTypename;
			fileAssociation.IconPath = Path.Combine(iconsDirectory, "language.ico");
			fileAssociation.AddCommand("Open", OpenCommand);
			fileAssociation.AddCommand("Install", InstallCommand);
			fileAssociation.AddCommand("Edit", designerPath);
			fileAssociation.AddCommand("Set as current language", SetAsCurrentFileCommand);

			fileAssociation.Create();


			fileAssociation = new FileAssociation();

			fileAssociation.Extension = "KeyboardTool";
			fileAssociation.ContentType = "application/keyboardtool";
			fileAssociation.FullName = "Hotkeys Keyboard Tool";
			fileAssociation.ProperName = Globals.ToolFileTypename;
			fileAssociation.IconPath = Path.Combine(iconsDirectory, "tool.ico");
			fileAssociation.AddCommand("Open", OpenCommand);
			fileAssociation.AddCommand("Install", InstallCommand);
			// Tool files open in the builder rather than the designer, and "Assign key" reuses the
			// SetAsCurrentFile command line.
			fileAssociation.AddCommand("Edit", builderPath);
			fileAssociation.AddCommand("Assign key", SetAsCurrentFileCommand);
			
			fileAssociation.Create();
		}
		//Basic constructor
		public FileAssociation()
		{
			//Setup the initial values of the structure
			fileType.Commands.Captions	= new ArrayList();
			// Both lists must exist before AddCommand or Create use them, so both constructors
			// allocate them.
			fileType.Commands.Commands	= new ArrayList();
		}
		//More overloaded constructors
		public FileAssociation(string Extension, string ProperName)
		{
			this.Extension	= Extension;
			this.ProperName	= ProperName;

			//Setup the initial values of the structure
			fileType.Commands.Captions	= new ArrayList();
			fileType.Commands.Commands	= new ArrayList();
		}

		//Properties
		public string ProperName
		{
			get
			{
				return fileType.ProperName;
			}
			set
			{
				fileType.ProperName = value;
			}
		}

		public string FullName
		{
			get
			{
				return fileType.FullName;
			}
			set
			{
				fileType.FullName = value;
			}
		}

		public string ContentType
		{
			get
			{
				return fileType.ContentType;
			}
			set
			{
				fileType.ContentType = value;
			}
		}


		public string Extension
		{
			get
			{
				return fileType.Extension;
			}
			set
			{
				// Normalizes the extension so "KeyboardTool" and ".KeyboardTool" both become
				// ".KeyboardTool", the form used as the registry key name.
				if (!value.StartsWith("."))
				{
					value = "." + value;
				}
				fileType.Extension = value;
			}
		}

		public short IconIndex
		{
			get
			{
				return fileType.IconIndex;
			}
			set
			{
				fileType.IconIndex = value;
			}
		}

		public string IconPath
		{
			get
			{
				return fileType.IconPath;
			}
			set
			{
				fileType.IconPath = value;
			}
		}


		//Add a command the command array
		public void AddCommand(string Caption, string Command)
		{
			//Possible exceptions
			if ((Caption==null) || (Command==null))
				throw new ArgumentNullException();

			//Add the items to the array
			fileType.Commands.Captions.Add(Caption);
			// Null arguments are rejected before either list changes, so the two lists keep equal
			// lengths.
			fileType.Commands.Commands.Add(Command);
		}

		//Create all the necessary registry entries
		public void Create()
		{
			//Possible exceptions
			if ((Extension==null)||(ProperName==null))
				throw new ArgumentNullException();
			if ((Extension=="")||(ProperName==""))
				throw new ArgumentException();

			// Any failure while writing, such as lacking rights to HKEY_CLASSES_ROOT, is rethrown
			// as a SecurityException with the original exception inside; keys written before the
			// failure are left in place.
			try
			{
				int index;
		
		
				RegistryKey newKey;

				newKey = Registry.ClassesRoot.CreateSubKey(Extension);
				// The extension key's default value names the type key, which is how the shell
				// links the extension to its description, icon and verbs.
				newKey.SetValue("", ProperName);

				if (ContentType != null && ContentType != "")
				{
					newKey.SetValue("Content Type", ContentType);
				}
				
				newKey.Close();

				newKey = Registry.ClassesRoot.CreateSubKey(ProperName);
				newKey.SetValue("", FullName);

				newKey.Close();

				//Only add the Icon key if user specifies an icon
				if (IconPath != "")
				{
					newKey = Registry.ClassesRoot.CreateSubKey(ProperName + "\\DefaultIcon");
					// Stored as "path,index", for example "...\Icons\layout.ico,0" with the
					// default IconIndex.
					newKey.SetValue("", IconPath + ',' + IconIndex.ToString());
					newKey.Close();
				}

				// Runs once per AddCommand call; with no commands, no Shell keys are written.
				for (index=0;index<=fileType.Commands.Captions.Count-1;index++)
				{

					// Each caption becomes a key under Shell, for example "Hotkeys.KeyboardLayout
					// File\Shell\Install", and its command line is the default value of the
					// Command subkey. The verb key is disposed once Command is created, while
					// Command stays open until closed below.
					using (RegistryKey verbKey = Registry.ClassesRoot.CreateSubKey(ProperName + "\\Shell\\" + fileType.Commands.Captions[index]))
						newKey = verbKey.CreateSubKey("Command");
					newKey.SetValue("", fileType.Commands.Commands[index]);
					newKey.Close();
				}
			}
			catch (Exception ex)
			{
				throw new SecurityException("Unable to create file association.", ex);
			}
		}


		//Remove all the registry entries
		public void Remove()
		{
			//Possible exceptions
			if ((Extension==null)||(ProperName==null))
				throw new ArgumentNullException();
			if ((Extension=="")||(ProperName==""))
				throw new ArgumentException();

			try
			{
				// DeleteSubKeyTree removes each key together with its subkeys, including
				// DefaultIcon and Shell; exceptions, for example when a key does not exist, are
				// ignored.
				Registry.ClassesRoot.DeleteSubKeyTree(Extension);
				Registry.ClassesRoot.DeleteSubKeyTree(ProperName);
			}
			catch
			{
			}
		}


	}
}
