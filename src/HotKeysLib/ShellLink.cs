using System;
using System.Drawing;

namespace HotKeysLib
{
	/// <summary>
	/// A shell shortcut (.lnk) file.
	/// </summary>
	public class ShellLink
	{
		private string path;

		public ShellLink(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// The shortcut's icon at the small icon size.
		/// </summary>
		public Icon SmallIcon
		{
			get
			{
				using (Icon icon = Icon.ExtractAssociatedIcon(path))
					return new Icon(icon, System.Windows.Forms.SystemInformation.SmallIconSize);
			}
		}
	}
}
