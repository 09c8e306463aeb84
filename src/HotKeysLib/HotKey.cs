using System;

namespace HotKeysLib
{
	/// <summary>
	/// A hot key of Hotkeys. Tools are compiled against the assembly that holds this type.
	/// </summary>
	public class HotKey
	{
	}
}
