/*
 * Starts the Tool Builder, running its main window until that window closes.
 */
using System;
using System.Windows.Forms;
using Hotkeys.Tools.Builder.UI.Forms;

namespace Hotkeys.Tools.Builder
{
	public class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new ToolBuilderForm());
		}
	}
}
