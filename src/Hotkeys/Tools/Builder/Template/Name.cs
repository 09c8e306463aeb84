/*
 * Template for an empty public class in the HotkeysTool namespace.
 */
using System;

namespace HotkeysTool
{
	public class <Name>
	{
		public <Name>()
		{
		}
	}
}
