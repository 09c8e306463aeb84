namespace Hotkeys
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Window helpers for the forms of this program.
	/// </summary>
	public class Window
	{
		/// <summary>
		/// The private constructor means no instance can be created. Only the static members are
		/// used.
		/// </summary>
		private Window()
		{
		}

		/// <summary>
		/// Restores the form with this handle if it is minimized and brings it to the front. A
		/// handle that belongs to no form of this program is ignored.
		/// </summary>
		public static void RestoreAndBringToFront(int handle)
		{
			Form form = Control.FromHandle(new IntPtr(handle)) as Form;
			if (form == null)
				return;

			if (form.WindowState == FormWindowState.Minimized)
				form.WindowState = FormWindowState.Normal;

			form.BringToFront();
			form.Activate();
		}
	}
}
