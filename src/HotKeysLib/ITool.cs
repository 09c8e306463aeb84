using System;

namespace HotKeysLib
{
	/// <summary>
	/// What a tool's own code implements: one class in the tool's tool.dll. Every call names the
	/// action by the ID from its ActionDescription; caller tells who calls (the Tool Builder passes
	/// "ToolBuilder").
	/// </summary>
	public interface ITool
	{
		void ShowActionConfigDialog(string actionId, string caller);
		void InitializeAction(string actionId, string caller);
		void InvokeAction(string actionId, string caller);
		void CloseAction(string actionId);
	}
}
