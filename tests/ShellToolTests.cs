/*
 * Checks the Examples program's Shell commands by running it under Mono and comparing the one line
 * it prints, trimmed, with the expected shell request or started command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Tests
{
	public class ShellToolTests
	{
		/// <summary>
		/// Runs `Examples Shell method` with stubs/bin (explorer.exe, control.exe) first on PATH;
		/// with uname26 the program sees a 2.6 kernel, so the OS major version is 2.
		/// </summary>
		static string shell(string method, bool uname26 = false)
		{
			// The folder lies beside the output folder, at ../stubs/bin.
			string stubs = Path.GetFullPath(Path.Combine(Programs.Folder, "..", "stubs", "bin"));
			var environment = new Dictionary<string, string> {
				{ "PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH") } };
			string arguments = "Shell " + method;
			// setarch --uname-2.6 makes uname report a 2.6 kernel to mono and to the program it
			// runs.
			return (uname26
				? Programs.Run("setarch", "--uname-2.6 mono \"" + Path.Combine(Programs.Folder, "Examples.exe") + "\" " + arguments, environment)
				: Programs.Run("Examples.exe", arguments, environment)).Trim();
		}

		[Fact]
		public void ShellCommandsAskTheShell()
		{
			Assert.Equal("ControlPanelItem(\"sysdm.cpl\")", shell("ShowSystemProperties"));
		}

		[Fact]
		public void ExplorerCommandsStartExplorerWithTheirArguments()
		{
			Assert.Equal("explorer.exe /E,::{20D04FE0-3AEA-1069-A2D8-08002B30309D}", shell("ShowMyComputer"));
		}

		[Fact]
		public void ShowControlPanelStartsControlFromMajorVersion6AndAsksTheShellBelow()
		{
			// The expected result follows the test host's own major version. The run under setarch
			// always takes the branch below 6.
			Assert.Equal(Environment.OSVersion.Version.Major >= 6 ? "control.exe" : "ControlPanelItem(\"\")", shell("ShowControlPanel"));
			Assert.Equal("ControlPanelItem(\"\")", shell("ShowControlPanel", true));
		}
	}
}
