using System;
using System.Linq;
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

		/// <summary>
		/// Answers the next modal dialog (a form of the program or a message box) as it shows, watching
		/// for it with the timer.
		/// </summary>
		public static void whenShown(System.Windows.Forms.Timer dialogTimer, Action<Form> answer)
		{
			EventHandler tick = null;
			tick = delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
				if (dialog != null)
				{
					dialogTimer.Stop();
					dialogTimer.Tick -= tick;
					answer(dialog);
				}
			};
			dialogTimer.Interval = 100;
			dialogTimer.Tick += tick;
			dialogTimer.Start();
		}
	}
}
