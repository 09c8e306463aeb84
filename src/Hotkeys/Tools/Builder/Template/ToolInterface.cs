using System;
using HotKeysLib;

namespace HotkeysTool
{
	/// <summary>
	/// The tool's entry point. Hotkeys calls these methods with the ID of one of the actions listed
	/// in description.xml.
	/// </summary>
	public class ToolInterface : ITool
	{
		public void ShowActionConfigDialog(string actionId, string caller)
		{
		}

		public void InitializeAction(string actionId, string caller)
		{
		}

		public void InvokeAction(string actionId, string caller)
		{
			switch(actionId)
			{
				case "HelloWorldAction":
					Console.WriteLine("Hello world");
					break;
			}
		}

		public void CloseAction(string actionId)
		{
		}
	}
}
