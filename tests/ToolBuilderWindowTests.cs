/*
 * Drives the Tool Builder's main window in-process: it calls the window's private handlers, reads
 * its private fields and answers its modal dialogs with one shared timer. The constructor gives
 * each test a new XDG_CONFIG_HOME. restart clears the static settings caches, so the next access
 * reads the settings from their files. Dispose closes the window, stops its tool host and restores
 * the environment and Console.Out. Tools are made in temp folders by the form's own createTool and
 * opened with setCurrentTool, which compiles each tool and starts it in a host whose console
 * output shows in the window's console view. Tests that check persistence follow a user's session:
 * start or open, act, close, restart, start again.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Hotkeys.Tools.Builder;
using Hotkeys.Tools.Builder.UI.Forms;
using HotKeysLib;
using Scintilla;
using Xunit;
using static Tests.Members;

namespace Tests
{
	/// <summary>
	/// The Tool Builder's main window, driven through its own handlers. Its settings go to a folder
	/// of the test's own (XDG_CONFIG_HOME).
	/// </summary>
	public class ToolBuilderWindowTests : IDisposable
	{
		/// <summary>
		/// These flags reach the static caches and the private members used through reflection
		/// here.
		/// </summary>
		const BindingFlags all = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
		/// <summary>
		/// The writer is captured before any console view takes the console over, so Dispose can
		/// put it back.
		/// </summary>
		readonly TextWriter console = Console.Out;
		ToolBuilderForm form;
		/// <summary>
		/// Every whenShown call uses this one timer. Members.whenShown takes its handler off after
		/// the first dialog, so each call answers only the next dialog.
		/// </summary>
		readonly System.Windows.Forms.Timer dialogTimer = new System.Windows.Forms.Timer();

		/// <summary>
		/// Each ITool method prints its own name with its arguments, so the console view shows
		/// which method ran and for which action. InvokeAction throws for FailAction.
		/// </summary>
		const string echoTool = @"using System;
public class EchoTool : HotKeysLib.ITool
{
	public void ShowActionConfigDialog(string id, string caller) { Console.WriteLine(""ShowActionConfigDialog "" + id + "" "" + caller); }
	public void InitializeAction(string id, string caller) { Console.WriteLine(""InitializeAction "" + id + "" "" + caller); }
	public void InvokeAction(string id, string caller) { if(id == ""FailAction"") throw new InvalidOperationException(""The tool failed.""); Console.WriteLine(""InvokeAction "" + id + "" "" + caller); }
	public void CloseAction(string id) { Console.WriteLine(""CloseAction "" + id); }
}
";

		public ToolBuilderWindowTests()
		{
			// xUnit builds a new instance for each test, so each test writes its settings to a
			// folder of its own.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Programs.NewFolder());
			restart();
		}

		public void Dispose()
		{
			dialogTimer.Dispose();
			close();
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
			Console.SetOut(console);
		}

		/// <summary>
		/// The settings are read again from their files, as after a restart of the program.
		/// </summary>
		static void restart()
		{
			typeof(Settings).GetField("settings", all).SetValue(null, null);
			typeof(ProjectSettings).GetField("settings", all).SetValue(null, null);
			typeof(ProjectSettings).GetField("toolpath", all).SetValue(null, "");
		}

		void close()
		{
			if (form == null)
				return;
			// The host is taken before the form is closed and disposed, and is stopped after that,
			// so it does not outlive the test.
			ToolRemoteHost host = (ToolRemoteHost)field(form, "remoteToolHost");
			form.Close();
			form.Dispose();
			if (host != null)
				host.Stop();
			// Clearing form makes a second close, as Dispose does after a test's own close, do
			// nothing.
			form = null;
		}

		/// <summary>
		/// Starts the main window as Program does; it loads its settings as it is shown.
		/// </summary>
		void start()
		{
			form = new ToolBuilderForm();
			form.Show();
			Application.DoEvents();
		}

		/// <summary>
		/// A tool folder as New Tool makes it, with the actions given as name=ID and, if given, other
		/// code in place of the default script.
		/// </summary>
		static string newTool(string code, params string[] actions)
		{
			string path = Path.Combine(Programs.NewFolder(), "MyTool");
			// createTool is static, so it is invoked with a null target.
			typeof(ToolBuilderForm).GetMethod("createTool", all).Invoke(null, new object[] { "MyTool", path });
			string file = Path.Combine(path, "description.xml");
			ToolDescription description = (ToolDescription)LaxSerialization.LaxDeserialize(file);
			// For example, "Echo=EchoAction" becomes the name Echo with the ID EchoAction. An
			// entry without "=" throws IndexOutOfRangeException.
			description.ActionDescriptions = actions.Select(action => new ActionDescription { Name = action.Split('=')[0], ID = action.Split('=')[1] }).ToArray();
			LaxSerialization.LaxSerialize(description, file);
			if (code != null)
				File.WriteAllText(Path.Combine(path, "ToolInterface.cs"), code);
			return path;
		}

		void open(string tool)
		{
			start();
			call(form, "setCurrentTool", tool);
		}

		void whenShown(Action<Form> answer)
		{
			Members.whenShown(dialogTimer, answer);
		}

		static string messageBoxText(Form box)
		{
			// msgbox_text is a private field of Mono's message box form. The result reads
			// "caption: text".
			return box.Text + ": " + box.GetType().GetField("msgbox_text", all).GetValue(box);
		}

		static void setText(Form dialog, string textBox, string text)
		{
			((Control)field(dialog, textBox)).Text = text;
		}

		string output
		{
			get { return ((TextBox)field(field(form, "consoleView"), "outputTextBox")).Text; }
		}

		ListView tasks
		{
			get { return (ListView)field(form, "tasksListView"); }
		}

		/// <summary>
		/// Presses the arrow of a test button as the user does and chooses the action of that name
		/// from the drop-down.
		/// </summary>
		void test(string button, string action)
		{
			ToolBarButton toolBarButton = (ToolBarButton)field(form, button);
			Control toolBar = (Control)field(form, "toolBar");
			// The press lands 3 pixels in from the button's right edge and 5 down from its top, on
			// the drop-down arrow.
			MouseEventArgs arrow = new MouseEventArgs(MouseButtons.Left, 1, toolBarButton.Rectangle.Right - 3, toolBarButton.Rectangle.Top + 5, 0);
			bool chosen = false;
			// Mono's menu loop runs no timers, but it runs what is posted to the window.
			using (new System.Threading.Timer(state => form.BeginInvoke((MethodInvoker)delegate
			{
				Menu menu = toolBarButton.DropDownMenu;
				object tracker = typeof(Menu).GetProperty("Tracker", all).GetValue(menu);
				tracker.GetType().GetMethod("Deactivate", all).Invoke(tracker, null);
				chosen = true;
				// Single throws if no item, or more than one, has that text.
				menu.MenuItems.Cast<MenuItem>().Single(item => item.Text == action).PerformClick();
			}), null, 300, Timeout.Infinite))
			{
				typeof(Control).GetMethod("OnMouseDown", all).Invoke(toolBar, new object[] { arrow });
				typeof(Control).GetMethod("OnMouseUp", all).Invoke(toolBar, new object[] { arrow });
			}
			// chosen stays false if the posted code never ran while the mouse calls were under
			// way.
			Assert.True(chosen);
		}

		/// <summary>
		/// Selects the file tree's node of the path once the tree shows it.
		/// </summary>
		void select(string path)
		{
			FolderView view = (FolderView)field(form, "folderView");
			TreeView tree = (TreeView)field(view, "treeView");
			// getNodeWithPath is called afresh on every try, so the node is found once the tree
			// has caught up with the disk.
			Func<TreeNode> node = () => (TreeNode)typeof(FolderView).GetMethod("getNodeWithPath", all).Invoke(view, new object[] { path, tree.Nodes });
			// The result is not checked: if no node appears within ten seconds, the selection is
			// set to null.
			waitFor(() => node() != null);
			tree.SelectedNode = node();
		}

		void click(string button)
		{
			// The call reproduces a click on that toolbar button, with the toolbar as sender.
			call(form, "toolBar_ButtonClick", field(form, "toolBar"), new ToolBarButtonClickEventArgs((ToolBarButton)field(form, button)));
		}

		[Fact]
		public void StartOpensTheLastToolAndPutsTheWindowAndItsPanelsBackAsTheyWereAtClose()
		{
			string tool = newTool(null);
			Settings settings = Settings.GetSettings();
			settings.LastToolPath = tool;
			settings.LastMainWindowLocation = new Point(40, 30);
			settings.LastMainWindowSize = new Size(700, 500);
			settings.LastLeftPanelWidth = 200;
			settings.LastFilesTabControlHeight = 150;
			settings.LastTabControlHeight = 120;
			// The values are written to disk and then dropped from the cache, so start reads them
			// as after a real restart.
			Settings.PersistSettings();
			restart();

			start();
			Assert.Equal("MyTool - altator hotkeys tool builder", form.Text);
			// No editor is open yet, so the Select All shortcut finds its command disabled.
			Assert.False((bool)typeof(Form).GetMethod("ProcessCmdKey", all).Invoke(form, new object[] { new Message(), Keys.Control | Keys.A }));
			Assert.Equal(new Rectangle(40, 30, 700, 500), form.Bounds);
			Assert.Equal(200, ((Control)field(form, "leftPanel")).Width);
			Assert.Equal(150, ((Control)field(form, "filesTabControl")).Height);
			Assert.Equal(120, ((Control)field(form, "tabControl")).Height);

			((Control)field(form, "leftPanel")).Width = 230;
			form.Location = new Point(50, 60);
			close();
			restart();
			Assert.Equal(230, Settings.GetSettings().LastLeftPanelWidth);
			Assert.Equal(new Point(50, 60), Settings.GetSettings().LastMainWindowLocation);
			Assert.Equal(tool, Settings.GetSettings().LastToolPath);
		}

		[Fact]
		public void NewToolWritesTheDescriptionAndTheDefaultScriptAndStartsTheCompiledTool()
		{
			string location = Programs.NewFolder();
			start();
			// The answer is set up before the handler is called, since the handler's dialog is
			// modal. The timer fills in the name and the location, then closes the dialog with OK.
			whenShown(dialog =>
			{
				setText(dialog, "nameTextBox", "Hello");
				setText(dialog, "locationTextBox", location);
				dialog.DialogResult = DialogResult.OK;
			});
			call(form, "newToolMenuItem_Click", null, EventArgs.Empty);

			string tool = Path.Combine(location, "Hello");
			// OpenTool reads the tool's description from its folder.
			ToolDescription description = Tool.OpenTool(tool).Description;
			Assert.Equal(new[] { "Hello", "New tool" }, new[] { description.Name, description.FriendlyName });
			Assert.StartsWith("Default description provided by the tool builder", description.Description);
			Assert.Equal("Hello world=HelloWorldAction", string.Join(";", description.ActionDescriptions.Select(action => action.Name + "=" + action.ID)));
			Assert.True(File.Exists(Path.Combine(tool, "ToolInterface.cs")) && File.Exists(Path.Combine(tool, "tool.dll")));
			Assert.Equal("Hello - altator hotkeys tool builder", form.Text);
			// An empty task list shows that the default script compiled without errors.
			Assert.Equal(0, tasks.Items.Count);

			test("invokeToolBarButton", "Hello world");
			// The default script's "Hello world" action prints through the tool host into the
			// console view.
			Assert.Contains("Hello world" + Environment.NewLine, output);
		}

		[Fact]
		public void OpenToolCompilesAndStartsEachToolItOpens()
		{
			string first = newTool(echoTool, "Echo=EchoAction"), second = newTool(echoTool, "Echo=EchoAction");
			open(first);
			// Back to the script editor after the object editor: the editor that the next tool
			// shows its script in is a live one.
			foreach (string file in new[] { "ToolInterface.cs", "description.xml", "ToolInterface.cs" })
				select(Path.Combine(first, file));
			call(form, "setCurrentTool", second);
			select(Path.Combine(second, "ToolInterface.cs"));
			// currentEditor must not be the first tool's disposed editor.
			Assert.False(((Control)field(form, "currentEditor")).IsDisposed);
			// A folder that holds no tool is not opened, and the tool stays.
			string shown = null;
			whenShown(box => { shown = messageBoxText(box); box.DialogResult = DialogResult.OK; });
			// A new empty folder has no tool, so a message box reports it and the window keeps the
			// second tool.
			call(form, "setCurrentTool", Programs.NewFolder());
			Assert.EndsWith(" holds no tool.", shown);

			Assert.True(File.Exists(Path.Combine(second, "tool.dll")));
			Assert.Equal(second, ((FolderView)field(form, "folderView")).Path);
			Assert.Equal(second, Settings.GetSettings().LastToolPath);
			test("invokeToolBarButton", "Echo");
			Assert.Contains("InvokeAction EchoAction ToolBuilder", output);
		}

		[Fact]
		public void ATaskListsTheCompilerErrorsOrWhyTheToolCouldNotStart()
		{
			// A tool that never compiled lists its errors, not its missing tool.dll.
			open(newTool("class Broken {"));
			Assert.NotEmpty(tasks.Items);
			// Every task row is tagged with a CompilerError, and none reports a failure to load
			// the tool.
			Assert.All(tasks.Items.Cast<ListViewItem>(), item => Assert.IsType<CompilerError>(item.Tag));
			Assert.False(File.Exists(Path.Combine(((FolderView)field(form, "folderView")).Path, "tool.dll")));

			// An exception from the tool's domain carries no TargetSite.
			call(form, "setCurrentTool", newTool("public class NoTool {}"));
			// The task's second column gives why the tool could not start.
			Assert.Contains("holds no class that implements ITool", tasks.Items[0].SubItems[1].Text);
		}

		[Fact]
		public void CompileListsASavedSyntaxErrorSelectsItInTheEditorAndClearsTheListAfterTheFix()
		{
			string tool = newTool(null);
			// Compiled against its own last tool.dll, this class would be warned about.
			File.WriteAllText(Path.Combine(tool, "Helper.cs"), "namespace HotkeysTool { class Helper : ToolInterface {} }");
			open(tool);
			((FolderView)field(form, "folderView")).SelectedPath = Path.Combine(tool, "ToolInterface.cs");
			IEditor editor = (IEditor)field(form, "currentEditor");
			ScintillaControl box = (ScintillaControl)field(editor, "syntaxHighlightingTextBox");
			// Finds the index of the line with switch(actionId). Splitting on "\n" leaves each
			// "\r" at its line's end.
			int line = box.Text.Split('\n').ToList().FindIndex(text => text.Contains("switch(actionId)"));
			MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", all), keyPress = typeof(Control).GetMethod("OnKeyPress", all);

			box.GotoPos(box.LineEndPosition(line));
			// Backspace removes the line's last character. Typing ")" there later is what fixes
			// the code again.
			keyDown.Invoke(box, new object[] { new KeyEventArgs(Keys.Back) });
			// Saving compiles the tool and fills the task list.
			editor.Persist();
			CompilerError error = (CompilerError)tasks.Items[0].Tag;
			Assert.Contains("Unexpected symbol", tasks.Items[0].SubItems[1].Text);
			Assert.Equal(error.Line.ToString(), tasks.Items[0].SubItems[3].Text);
			Assert.Equal(line + 2, error.Line);

			box.GotoPos(0);
			tasks.Items[0].Selected = true;
			// Selecting the task moves the editor's selection to the error's line, which is
			// error.Line - 1 in the editor's zero-based numbering.
			Assert.Equal(error.Line - 1, box.LineFromPosition(box.SelectionStart));

			box.GotoPos(box.LineEndPosition(line));
			keyPress.Invoke(box, new object[] { new KeyPressEventArgs(')') });
			editor.Persist();
			// Once the fix is saved, the list is empty.
			Assert.Equal(0, tasks.Items.Count);
		}

		[Fact]
		public void TheTestButtonsListTheActionsAndCallTheirMethodInTheToolsHost()
		{
			open(newTool(echoTool, "First=FirstAction", "Second=SecondAction"));
			test("configureToolBarButton", "Second");
			test("initializeToolBarButton", "First");
			test("invokeToolBarButton", "Second");
			test("closeToolBarButton", "First");
			// Only the echo tool's own lines contain "Action ". Their order shows that each button
			// called its own method with the chosen action and with ToolBuilder as the caller.
			Assert.Equal(new[] { "ShowActionConfigDialog SecondAction ToolBuilder", "InitializeAction FirstAction ToolBuilder", "InvokeAction SecondAction ToolBuilder", "CloseAction FirstAction" },
				output.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Where(text => text.Contains("Action ")));
			// The drop-down lists the actions in the order of the description.
			Assert.Equal(new[] { "First", "Second" }, ((ToolBarButton)field(form, "closeToolBarButton")).DropDownMenu.MenuItems.Cast<MenuItem>().Select(item => item.Text));
		}

		[Fact]
		public void TestingAToolThatFailsShowsWhy()
		{
			string tool = newTool(echoTool, "Fail=FailAction", "Echo=EchoAction");
			open(tool);
			string shown = null;
			whenShown(box => { shown = messageBoxText(box); box.DialogResult = DialogResult.OK; });
			test("invokeToolBarButton", "Fail");
			// The exception thrown inside the tool reaches the window as a message box that
			// carries its message.
			Assert.Equal("Unhandled exception: The tool failed.", shown);

			// An edit that breaks the code: the old tool.dll is not run.
			File.WriteAllText(Path.Combine(tool, "ToolInterface.cs"), echoTool + "}");
			// The file was written outside the editor, so the flag is set by hand to make the next
			// test run compile again.
			typeof(ToolBuilderForm).GetField("changeSinceLastCompile", all).SetValue(form, true);
			whenShown(box => { shown = messageBoxText(box); box.DialogResult = DialogResult.OK; });
			test("invokeToolBarButton", "Echo");
			Assert.StartsWith("Compilation failed: The tool failed to compile.", shown);
			// The failed compile stops the run, so no InvokeAction line is printed.
			Assert.DoesNotContain("InvokeAction", output);
		}

		[Fact]
		public void BuildWritesTheToolFileToTheProjectsPathAndReportsIt()
		{
			string tool = newTool(null), file = Path.Combine(Programs.NewFolder(), "my.KeyboardTool");
			open(tool);
			ProjectSettings.GetSettings(tool).LastToolFilePath = file;

			click("buildToolFileToolBarButton");
			// The tool file is a zip archive whose entries include the script.
			Assert.Contains("ToolInterface.cs", System.IO.Compression.ZipFile.OpenRead(file).Entries.Select(entry => entry.FullName));
			Assert.Contains("Successfully created tool file: " + file, output);
		}

		[Fact]
		public void InstallBuildsTheToolFileAndHandsItToHotkeys()
		{
			string tool = newTool(null), file = Path.Combine(Programs.NewFolder(), "my.KeyboardTool");
			string hotkeys = Path.Combine(Programs.NewFolder(), "hotkeys.exe"), arguments = hotkeys + ".txt";
			File.WriteAllText(hotkeys, "#!/bin/sh\necho \"$@\" > \"$0.txt\"\n");
			Process.Start("chmod", "+x " + hotkeys).WaitForExit();
			open(tool);
			ProjectSettings.GetSettings(tool).LastToolFilePath = file;
			ProjectSettings.GetSettings(tool).LastTargetHotkeysExe = hotkeys;

			click("installToolInHotkeysToolBarButton");
			// Polls without pumping messages, for up to ten seconds, for the script's file. The
			// extra 200 ms give the script time to finish writing its line.
			for (DateTime end = DateTime.Now.AddSeconds(10); !File.Exists(arguments) && DateTime.Now < end; Thread.Sleep(100)) { }
			Thread.Sleep(200);
			Assert.True(File.Exists(file));
			// Mono splits the argument string by shell rules, so the quotes do not arrive.
			Assert.Equal("InstallFile filename=" + file + "\n", File.ReadAllText(arguments));
		}

		[Fact]
		public void AddMakesObjectsClassesFoldersAndTheDefaultScriptInTheSelectedFolder()
		{
			string tool = newTool(null), sub = Path.Combine(tool, "sub");
			open(tool);
			// With nothing selected in the file tree, the tool's folder.
			whenShown(dialog => { ((InputDialog)dialog).Input = "sub"; dialog.DialogResult = DialogResult.OK; });
			call(form, "addNewFolderMenuItem_Click", null, EventArgs.Empty);
			Assert.True(Directory.Exists(sub));

			select(sub);
			whenShown(dialog =>
			{
				((ListBox)field(dialog, "typeListBox")).SelectedItem = typeof(ActionDescription);
				setText(dialog, "nameTextBox", "Extra");
				dialog.DialogResult = DialogResult.OK;
			});
			call(form, "addNewObjectMenuItem_Click", null, EventArgs.Empty);
			// The chosen type decides what is serialized: Extra.xml reads back as an
			// ActionDescription.
			Assert.IsType<ActionDescription>(LaxSerialization.LaxDeserialize(Path.Combine(sub, "Extra.xml")));

			whenShown(dialog => { ((InputDialog)dialog).Input = "Helper"; dialog.DialogResult = DialogResult.OK; });
			call(form, "addNewClassMenuItem_Click", null, EventArgs.Empty);
			Assert.Contains("public class Helper", File.ReadAllText(Path.Combine(sub, "Helper.cs")));

			string shown = null, rooted = Path.Combine(Programs.NewFolder(), "Rooted");
			// The inner whenShown arms the timer again from within the first answer, so the error
			// box that follows the dialog is answered too.
			whenShown(dialog => { ((InputDialog)dialog).Input = rooted; dialog.DialogResult = DialogResult.OK; whenShown(box => { shown = messageBoxText(box); box.DialogResult = DialogResult.OK; }); });
			call(form, "addNewClassMenuItem_Click", null, EventArgs.Empty);
			Assert.Contains(rooted + " is not a valid name for a class.", shown);
			// A rooted path is refused as a class name, and no file is written at that path.
			Assert.False(File.Exists(rooted + ".cs"));

			call(form, "addDefaultScriptMenuItem_Click", null, EventArgs.Empty);
			// The added script matches the tool's own ToolInterface.cs, which newTool(null) left
			// as createTool made it.
			Assert.Equal(File.ReadAllText(Path.Combine(tool, "ToolInterface.cs")), File.ReadAllText(Path.Combine(sub, "ToolInterface.cs")));
		}

		[Fact]
		public void PreferencesEditTheLiveSettingsWhichTheNextStartUses()
		{
			string tool = newTool(null), other = newTool(null);
			open(tool);
			call(form, "currentProjectSettingsMenuItem_Click", null, EventArgs.Empty);
			call(form, "EnvironmentSettingsMenuItem_Click", null, EventArgs.Empty);
			// The two handlers open non-modal property windows, listed here in the order they were
			// opened.
			PropertiesForm[] grids = Application.OpenForms.OfType<PropertiesForm>().ToArray();
			Assert.Same(ProjectSettings.GetSettings(tool), grids[0].SelectedObject);
			Assert.Same(Settings.GetSettings(), grids[1].SelectedObject);
			// TypeDescriptor sets the values the way a PropertyGrid edits them, on the very
			// objects the settings caches hold.
			TypeDescriptor.GetProperties(grids[0].SelectedObject)["AskForToolFilePath"].SetValue(grids[0].SelectedObject, SettingsPathOption.AlwaysAsk);
			TypeDescriptor.GetProperties(grids[1].SelectedObject)["LastToolPath"].SetValue(grids[1].SelectedObject, other);
			foreach (PropertiesForm grid in grids)
				grid.Close();
			// Closing the window saves the settings. After restart the project setting is read
			// from disk, and the next start opens "other", the last tool path just set.
			close();
			restart();

			Assert.Equal(SettingsPathOption.AlwaysAsk, ProjectSettings.GetSettings(tool).AskForToolFilePath);
			start();
			Assert.Equal(other, ((FolderView)field(form, "folderView")).Path);
		}
	}
}
