/*
 * Tests for the tool model. One helper writes a tool folder holding only a serialized description
 * with one action. Another compiles a small ITool into tool.dll in that folder, with a version
 * string spliced into its output. A third invokes an action and returns what it printed. The main
 * test runs the dll through ToolRemoteHost, checks that failures come back with the tool's
 * exception as InnerException, and recompiles between Start calls to see each new build take
 * effect. The other tests cover OpenTool on a missing or unreadable description, and zipping a
 * folder with CreateToolFile.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using HotKeysLib;
using Microsoft.CSharp;
using Xunit;

namespace Tests
{
	public class ToolModelTests
	{
		/// <summary>
		/// The word VERSION is replaced by compile, so each printed line shows which build ran. The
		/// action IDs Fail and Own throw a framework exception and an exception type that exists
		/// only in the tool assembly.
		/// </summary>
		const string ToolSource = @"
using System;
using HotKeysLib;

public class ToolError : Exception
{
	public ToolError(string message) : base(message) {}
}

public class SampleTool : ITool
{
	public void ShowActionConfigDialog(string actionId, string caller) {}
	public void InitializeAction(string actionId, string caller) {}
	public void InvokeAction(string actionId, string caller)
	{
		if(actionId == ""Fail"")
			throw new InvalidOperationException(""tool failed"");
		if(actionId == ""Own"")
			throw new ToolError(""own type"");
		Console.WriteLine(""VERSION {0} {1}"", actionId, caller);
	}
	public void CloseAction(string actionId) {}
}
";

		/// <summary>
		/// A tool folder as the Tool Builder makes it: a description with one action.
		/// </summary>
		static string makeTool()
		{
			string folder = Programs.NewFolder();
			ToolDescription description = new ToolDescription(true);
			description.Name = "Sample";
			ActionDescription action = new ActionDescription();
			action.Name = "Hello world";
			action.ID = "HelloWorldAction";
			description.ActionDescriptions = new ActionDescription[] { action };
			// The description goes under description.xml, the name that OpenTool reads and that
			// the zip test expects.
			LaxSerialization.LaxSerialize(description, Path.Combine(folder, "description.xml"));
			return folder;
		}

		/// <summary>
		/// Compiles tool.dll as ToolBuilderForm.compileTool does: against the description's
		/// GacReferences and HotKeysLib.
		/// </summary>
		static void compile(string folder, string version)
		{
			List<string> references = new List<string>();
			// GAC references are passed by simple file name, while HotKeysLib is passed by the
			// path it was loaded from.
			foreach (AssemblyName name in Tool.OpenTool(folder).Description.GacReferences)
				references.Add(name.Name + ".dll");
			references.Add(typeof(HotKey).Assembly.Location);
			// The third argument turns off debug information; the stack trace checks below look
			// only for method names.
			CompilerParameters parameters = new CompilerParameters(references.ToArray(), Path.Combine(folder, "tool.dll"), false);
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
				new string[] { ToolSource.Replace("VERSION", version) });
			// When compilation fails, the compiler errors joined one per line become the failure
			// message.
			Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
		}

		/// <summary>
		/// Invokes the action and gives what the tool wrote to the output since the last call.
		/// </summary>
		static string invoke(ITool tool, string actionId, StringWriter output)
		{
			// Clearing the buffer keeps only this call's output, and Trim drops the newline from
			// WriteLine, giving for example "v1 HelloWorldAction ToolBuilder".
			output.GetStringBuilder().Clear();
			tool.InvokeAction(actionId, "ToolBuilder");
			return output.ToString().Trim();
		}

		[Fact]
		public void ToolRemoteHostRunsTheToolInItsOwnDomainAndRestartsWithTheNewToolDll()
		{
			string folder = makeTool();
			compile(folder, "v1");
			// The ID is read back through OpenTool, so it is HelloWorldAction as written by
			// makeTool.
			string id = Tool.OpenTool(folder).Description.ActionDescriptions[0].ID;
			ToolRemoteHost host = new ToolRemoteHost(folder);
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			// The builder's Console.Out, which Start hands to the tool.
			Console.SetOut(output);
			try
			{
				host.Start();
				Assert.Equal("v1 HelloWorldAction ToolBuilder", invoke(host, id, output));

				// ThrowsAny accepts whatever wrapper the host throws; only the InnerException is
				// checked.
				Exception thrown = Assert.ThrowsAny<Exception>(() => invoke(host, "Fail", output));
				Assert.IsType<InvalidOperationException>(thrown.InnerException);
				Assert.Equal("tool failed", thrown.InnerException.Message);
				Assert.Contains("SampleTool.InvokeAction", thrown.InnerException.StackTrace);
				// The tool's own exception type is unknown here; it arrives with its text.
				thrown = Assert.ThrowsAny<Exception>(() => invoke(host, "Own", output));
				// The type cannot be named in this assembly, so its text is matched instead.
				Assert.StartsWith("ToolError: own type", thrown.InnerException.ToString());
				Assert.Contains("SampleTool.InvokeAction", thrown.InnerException.StackTrace);

				// The host is stopped before tool.dll is rewritten, and Start then loads the v2
				// build.
				host.Stop();
				compile(folder, "v2");
				host.Start();
				Assert.Equal("v2 HelloWorldAction ToolBuilder", invoke(host, id, output));

				// Start on a started host starts afresh.
				compile(folder, "v3");
				host.Start();
				Assert.Equal("v3 HelloWorldAction ToolBuilder", invoke(host, id, output));
			}
			finally
			{
				// Stopping in finally also runs after a failed assert, and restoring Console.Out
				// stops later output from going into this StringWriter.
				host.Stop();
				Console.SetOut(console);
			}
		}

		[Fact]
		public void OpenToolGivesNullWithoutAReadableDescription()
		{
			string folder = Programs.NewFolder();
			Assert.Null(Tool.OpenTool(folder));
			// This covers the second case, where the file exists but is not valid XML.
			File.WriteAllText(Path.Combine(folder, "description.xml"), "<not a description");
			Assert.Null(Tool.OpenTool(folder));
		}

		[Fact]
		public void CreateToolFileZipsTheToolFolderReplacingAnOldFile()
		{
			string folder = makeTool();
			Directory.CreateDirectory(Path.Combine(folder, "Sources"));
			File.WriteAllText(Path.Combine(folder, "Sources", "ToolInterface.cs"), ToolSource);
			string file = Path.Combine(Programs.NewFolder(), "Sample.KeyboardTool");
			// The old content is there to show that CreateToolFile replaces the file; a leftover
			// text file would not open as a zip below.
			File.WriteAllText(file, "old");

			Tool.CreateToolFile(folder, file);

			using (ZipArchive zip = ZipFile.OpenRead(file))
			{
				// Names are normalized to forward slashes and sorted ordinally, so the upper-case
				// Sources entry comes first. tool.dll is absent because this folder was never
				// compiled.
				Assert.Equal(new[] { "Sources/ToolInterface.cs", "description.xml" },
					zip.Entries.Select(entry => entry.FullName.Replace('\\', '/')).OrderBy(name => name, StringComparer.Ordinal));
				using (StreamReader reader = new StreamReader(zip.GetEntry("description.xml").Open()))
					Assert.Equal(File.ReadAllText(Path.Combine(folder, "description.xml")), reader.ReadToEnd());
			}
		}
	}
}
