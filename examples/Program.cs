using System;
using System.Reflection;
using System.Windows.Forms;
using Hotkeys.Updater;

namespace Examples
{
	/// <summary>
	/// Examples &lt;part&gt; [arguments]: shows one library at work.
	/// </summary>
	class Program
	{
		[STAThread]
		static void Main(string[] arguments)
		{
			switch (arguments.Length > 0 ? arguments[0] : "")
			{
				case "Shell":
					typeof(ShellTool.Shell).GetMethod(arguments[1], BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
					break;
				case "UpdateOptions":
					// ShowDialog only shows the window; run until it is closed.
					UpdateOptionsForm.ShowDialog();
					Application.Run(Application.OpenForms[0]);
					break;
				case "Screenshots":
					// With an image file: the save dialog for that image; else the selection frame.
					if (arguments.Length > 1)
					{
						Screenshots.SaveForm saveForm = new Screenshots.SaveForm();
						saveForm.Image = System.Drawing.Image.FromFile(arguments[1]);
						saveForm.ShowDialog();
					}
					else
						System.Windows.Forms.Application.Run(new Screenshots.SelectionForm());
					break;
				default:
					Console.WriteLine("Examples <part> [arguments]");
					break;
			}
		}
	}
}
