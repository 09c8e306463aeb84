/*
 * Runs the SetupHelper program under Mono, as an installer would, and checks its file-association,
 * process-ending and assembly-cache commands by their effects. Registry writes go to a temp folder
 * through MONO_REGISTRY_PATH and are read back from the values.xml files Mono keeps there. The
 * other tests start real processes and compare what they find with Programs.Run. Programs.Run
 * throws InvalidOperationException whenever a program exits with a non-zero code, which is how a
 * failing command shows.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using Xunit;

namespace Tests
{
	public class SetupHelperTests
	{
		/// <summary>
		/// Mono keeps HKEY_CLASSES_ROOT in files, below the folder MONO_REGISTRY_PATH names, with
		/// lower-case key names.
		/// </summary>
		static string valuesOf(string registry, string key)
		{
			// For example, the key "Hotkeys.KeyboardTool File\Shell\Open\Command" maps to
			// ClassesRoot/hotkeys.keyboardtool file/shell/open/command/values.xml. A key that was
			// never written gives null, so the Assert.Contains that reads it fails.
			string file = Path.Combine(registry, "ClassesRoot", key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
			return File.Exists(file) ? File.ReadAllText(file) : null;
		}

		[Fact]
		public void CreateFileAssociationsWritesTheFourTypesAndRemoveDeletesThem()
		{
			string registry = Programs.NewFolder();
			var environment = new Dictionary<string, string> { { "MONO_REGISTRY_PATH", registry } };
			// The folder name holds a space, so the command lines checked below only keep the
			// program path whole if it is quoted.
			string application = Path.Combine(Programs.NewFolder(), "Hot keys");

			Programs.Run("SetupHelper.exe", "CreateFileAssociations \"" + application + "\"", environment);

			string hotkeys = Path.Combine(application, "hotkeys.exe");
			// Each row gives the extension, its class key, the program that edits it and its icon
			// file.
			foreach (string[] type in new[] {
				new[] { ".KeyboardLayout", "Hotkeys.KeyboardLayout File", "hotkeysdesigner.exe", "layout.ico" },
				new[] { ".KeyboardStyle", "Hotkeys.KeyboardStyle File", "hotkeysdesigner.exe", "style.ico" },
				new[] { ".KeyboardLanguage", "Hotkeys.KeyboardLanguage File", "hotkeysdesigner.exe", "language.ico" },
				new[] { ".KeyboardTool", "Hotkeys.KeyboardTool File", "hotkeysbuilder.exe", "tool.ico" } })
			{
				Assert.Contains(type[1], valuesOf(registry, type[0]));
				// The icon value is the icon's path followed by ",0", the index of the icon
				// resource.
				Assert.Contains(Path.Combine(application, "Icons", type[3]) + ",0", valuesOf(registry, type[1] + "\\DefaultIcon"));
				// Quoted, so that the shell keeps a program path with spaces in one piece.
				Assert.Contains("&quot;" + hotkeys + "&quot; OpenFile filename=&quot;%1&quot;", valuesOf(registry, type[1] + "\\Shell\\Open\\Command"));
				// values.xml is XML, so each quote in a stored command appears as &quot;.
				Assert.Contains("&quot;" + hotkeys + "&quot; InstallFile filename=&quot;%1&quot;", valuesOf(registry, type[1] + "\\Shell\\Install\\Command"));
				Assert.Contains("&quot;" + Path.Combine(application, type[2]) + "&quot; &quot;%1&quot;", valuesOf(registry, type[1] + "\\Shell\\Edit\\Command"));
			}

			Programs.Run("SetupHelper.exe", "RemoveFileAssociations", environment);

			// After removal ClassesRoot must be empty, with no extension key or class key left.
			Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(registry, "ClassesRoot")));

			// A registry that cannot be written: the failure reaches the installer.
			environment["MONO_REGISTRY_PATH"] = Path.Combine(registry, "a file");
			// A plain file where the registry folder should be leaves the registry unwritable, and
			// the non-zero exit surfaces as the exception below.
			File.WriteAllText(environment["MONO_REGISTRY_PATH"], "");
			Assert.Throws<InvalidOperationException>(() => Programs.Run("SetupHelper.exe", "CreateFileAssociations \"" + application + "\"", environment));
		}

		[Fact]
		public void KillHotkeysEndsTheProcessesNamedHotKeys()
		{
			string program = Path.Combine(Programs.NewFolder(), "HotKeys");
			// A copy of sleep named HotKeys gives a process of that name that would otherwise run
			// for 60 seconds.
			File.Copy("/bin/sleep", program);
			Programs.Run("chmod", "+x \"" + program + "\"");
			// Short-lived processes exit while SetupHelper goes through the list.
			Process[] churn = new Process[4];
			for (int i = 0; i < churn.Length; i++)
				churn[i] = Process.Start("sh", "-c \"while true; do /bin/true; done\"");
			using (Process hotkeys = Process.Start(program, "60"))
			{
				Programs.Run("SetupHelper.exe", "KillHotkeys");
				// The busy loops are ended here so that they do not outlive the test.
				foreach (Process process in churn)
					process.Kill();

				// Left alone the copy would sleep 60 seconds, so an exit within 5 seconds shows
				// that KillHotkeys ended it.
				Assert.True(hotkeys.WaitForExit(5000));
			}
		}

		[Fact]
		public void GacInstallThenGacRemove()
		{
			string folder = Programs.NewFolder();
			// A unique name keeps the probe apart from any assembly already in the cache.
			string name = "GacProbe" + Guid.NewGuid().ToString("N");
			string key = Path.Combine(folder, "key.snk");
			// The assembly cache takes only strong-named assemblies, so the probe is signed with a
			// key made by sn.
			Programs.Run("sn", "-k \"" + key + "\"");
			CompilerParameters parameters = new CompilerParameters();
			parameters.OutputAssembly = Path.Combine(folder, name + ".dll");
			parameters.CompilerOptions = "-keyfile:\"" + key + "\"";
			Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(parameters, "public class Probe {}").Errors.HasErrors);

			Programs.Run("SetupHelper.exe", "GacInstall \"" + parameters.OutputAssembly + "\"");
			// gacutil -l lists the matching entries by full name, so "name, Version=" appearing in
			// the list shows that the probe is installed.
			Assert.Contains(name + ", Version=", Programs.Run("gacutil", "-l " + name));

			// GacRemove is given the assembly's name, not its path.
			Programs.Run("SetupHelper.exe", "GacRemove " + name);
			Assert.DoesNotContain(name + ", Version=", Programs.Run("gacutil", "-l " + name));
		}
	}
}
