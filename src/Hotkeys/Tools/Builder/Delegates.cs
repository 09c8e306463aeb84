/*
 * Declares handler signatures: two take a sender and FolderViewEventArgs for folder-view events,
 * and two take only text.
 */
using System;

namespace Hotkeys.Tools.Builder
{
	public delegate void SelectedPathChangedEventHandler(object sender, FolderViewEventArgs e);
	public delegate void BeforeDeleteEventHandler(object sender, FolderViewEventArgs e);
	public delegate void ConsoleWriteEvent(string text);
	public delegate void ConsoleWriteLineEvent(string text);
}
