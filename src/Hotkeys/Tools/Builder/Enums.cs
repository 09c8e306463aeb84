using System;

namespace Hotkeys.Tools.Builder
{
	/// <summary>
	/// Whether a path that the project settings remember is asked for again each time.
	/// </summary>
	public enum SettingsPathOption
	{
		UseLastPath,
		AlwaysAsk
	}

	/// <summary>
	/// What the folder view's last Cut or Copy put on the clipboard.
	/// </summary>
	public enum ClipboardMode
	{
		None,
		Cut,
		Copy
	}
}
