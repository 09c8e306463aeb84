using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
	/// <summary>
	/// Reaches the private members of the program's own classes, and waits on its message loop.
	/// </summary>
	static class Members
	{
		const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		public static object field(object owner, string name)
		{
			return owner.GetType().GetField(name, any).GetValue(owner);
		}

		public static object call(object owner, string method, params object[] arguments)
		{
			return owner.GetType().GetMethod(method, any).Invoke(owner, arguments);
		}

		/// <summary>
		/// Runs the message loop until the condition holds or ten seconds have passed.
		/// </summary>
		public static bool waitFor(Func<bool> condition)
		{
			for (DateTime end = DateTime.Now.AddSeconds(10); !condition() && DateTime.Now < end; Thread.Sleep(50))
				Application.DoEvents();
			return condition();
		}
	}
}
