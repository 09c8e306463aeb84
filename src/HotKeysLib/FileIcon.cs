using System;
using System.Drawing;

namespace HotKeysLib
{
	/// <summary>
	/// The icon that the shell shows for a file.
	/// </summary>
	public class FileIcon
	{
		private string path;

		public FileIcon(string path)
		{
			this.path = path;
		}

		public Icon ShellIcon
		{
			get { return Icon.ExtractAssociatedIcon(path); }
		}
	}
}
