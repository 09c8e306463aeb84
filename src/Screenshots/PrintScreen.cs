using System;
using System.Runtime.InteropServices;

namespace Screenshots
{
	/// <summary>
	/// Presses Print Screen the Windows way; Windows then puts the picture on the clipboard and
	/// tells the clipboard viewers.
	/// </summary>
	public class PrintScreen
	{
		private const byte VK_MENU = 0x12;
		private const byte VK_SNAPSHOT = 0x2C;
		private const uint KEYEVENTF_KEYUP = 0x2;

		[DllImport("user32.dll")]
		private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

		/// <summary>
		/// Print Screen alone: the whole screen.
		/// </summary>
		public static void FullPrintScreen()
		{
			keybd_event(VK_SNAPSHOT, 0, 0, UIntPtr.Zero);
			keybd_event(VK_SNAPSHOT, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
		}

		/// <summary>
		/// Alt + Print Screen: the active window.
		/// </summary>
		public static void WindowPrintScreen()
		{
			keybd_event(VK_MENU, 0, 0, UIntPtr.Zero);
			FullPrintScreen();
			UpAlt();
		}

		/// <summary>
		/// Releases Alt.
		/// </summary>
		public static void UpAlt()
		{
			keybd_event(VK_MENU, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
		}
	}
}
