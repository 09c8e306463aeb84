/*
 * Keeps the user's screenshot save preferences (folder, file name, file type, size constraint,
 * window placement, selected editors) in one cached instance that all callers share.
 * GetSaveSettings loads it from an XML file under the application data folder on first use, and
 * falls back to a new default instance when that load yields null or throws. Callers change
 * properties on that instance and then call Save to write it back.
 */
using System;
using System.IO;
using System.Drawing;
using HotKeysLib;


namespace Screenshots
{
	[Serializable]
	public class SaveSettings
	{
		/// <summary>
		/// Once set, this cache is returned by every later call without rereading the file.
		/// </summary>
		private static SaveSettings currentSettings = null;
		private string path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
		private string filename = "Screenshot";
		private string filetype = ".png";
		private bool constrain;
		private string constrainType = "Width";
		private int constrainSize;
		private Point formLocation;
		private Size formSize;
		private string[] selectedEditors;

		private static string settingsFileName =
			 Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
			 "\\altator\\screenshots\\savesettings.xml";

		public static SaveSettings GetSaveSettings()
		{
			try
			{
				if (currentSettings == null)
				{
					currentSettings = (SaveSettings)LaxSerialization.LaxDeserialize(settingsFileName);
				}
				// A load that returns null, rather than throwing, also falls back to defaults.
				if (currentSettings == null)
				{
					currentSettings = new SaveSettings();
				}
				return currentSettings;
			}
			catch
			{
				// After any failure the defaults are cached, so the file is not tried again in
				// this process.
				currentSettings = new SaveSettings();
				return currentSettings;
			}
		}

		public void Save()
		{
			try
			{
				string dir = System.IO.Path.GetDirectoryName(settingsFileName);

				// The folder is created before writing when it doesn't exist yet.
				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}

				LaxSerialization.LaxSerialize(this, settingsFileName);
			}
			catch (Exception e)
			{
				// Errors are only printed to the console, so the caller is not told that saving
				// failed.
				Console.WriteLine(e.ToString());
			}
		}

		public string[] SelectedEditors
		{
			get { return this.selectedEditors; }
			set { this.selectedEditors = value; }
		}
		public string Path
		{
			get { return this.path; }
			set { this.path = value; }
		}
		public string Filename
		{
			get { return this.filename; }
			set { this.filename = value; }
		}
		public string Filetype
		{
			get { return this.filetype; }
			set { this.filetype = value; }
		}
		public string ConstrainType
		{
			get { return this.constrainType; }
			set { this.constrainType = value; }
		}
		public bool Constrain
		{
			get { return this.constrain; }
			set { this.constrain = value; }
		}
		public int ConstrainSize
		{
			get { return this.constrainSize; }
			set { this.constrainSize = value; }
		}
		public Point FormLocation
		{
			get { return this.formLocation; }
			set { this.formLocation = value; }
		}
		public Size FormSize
		{
			get { return this.formSize; }
			set { this.formSize = value; }
		}
	}
}
