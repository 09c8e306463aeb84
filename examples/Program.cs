using System;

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
