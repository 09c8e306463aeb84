using System;

namespace Examples
{
	/// <summary>
	/// Examples &lt;part&gt; [arguments]: shows one library at work.
	/// </summary>
	class Program
	{
		[STAThread]
		static void Main(string[] arguments)
		{
			switch (arguments.Length > 0 ? arguments[0] : "")
			{
				default:
					Console.WriteLine("Examples <part> [arguments]");
					break;
			}
		}
	}
}
