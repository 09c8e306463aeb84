using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Tests
{
	/// <summary>
	/// Starts this product's programs the way their users do: under mono, from the output folder.
	/// </summary>
	static class Programs
	{
		public static string Folder
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}

		/// <summary>
		/// Runs the program (mono for a .exe of the output folder) to its end and gives its
		/// standard output; a program that fails throws.
		/// </summary>
		public static string Run(string program, string arguments, IDictionary<string, string> environment = null)
		{
			ProcessStartInfo info = program.EndsWith(".exe")
				? new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, program) + "\" " + arguments)
				: new ProcessStartInfo(program, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			if (environment != null)
				foreach (KeyValuePair<string, string> pair in environment)
					info.EnvironmentVariables[pair.Key] = pair.Value;
			using (Process process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new InvalidOperationException(program + " exited with " + process.ExitCode);
				return output;
			}
		}

		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "hotkeys-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
