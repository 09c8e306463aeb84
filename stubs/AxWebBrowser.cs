// Stand-in for AxSHDocVw.AxWebBrowser, Internet Explorer's browser control, which is not on this
// machine. It renders nothing: it shows the text of the file it was navigated to.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class AxWebBrowser : TextBox, ISupportInitialize
	{
		private string location = "";

		public AxWebBrowser()
		{
			Multiline = true;
			ReadOnly = true;
			WordWrap = false;
			ScrollBars = ScrollBars.Both;
			BackColor = System.Drawing.SystemColors.Window;
		}

		public ContainerControl ContainingControl { get; set; }
		public AxHost.State OcxState { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// Shows the text of the file; a file that cannot be read shows why.
		/// </summary>
		public void Navigate(string url)
		{
			location = url;
			try
			{
				Text = File.ReadAllText(url);
			}
			catch (Exception e)
			{
				Text = "Cannot show " + url + ": " + e.Message;
			}
		}

		/// <summary>
		/// Reads the file again.
		/// </summary>
		public void Refresh2()
		{
			if (location != "")
				Navigate(location);
		}
	}
}
