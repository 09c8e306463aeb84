/*
 * Tests the Tool Builder's parts one at a time: the program's start, the script editor, the file
 * tree, directory copying, the object editor and the console view. Controls are built in-process,
 * often without a shown form. They are driven through their private fields and handlers and
 * through Control's protected key methods. wait and waitFor pump the message loop while timers and
 * file-system events catch up. Every file lives in a fresh temp folder from Programs.NewFolder, so
 * one test never sees another's files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Hotkeys.Tools.Builder;
using HotKeysLib;
using Scintilla;
using Xunit;
using static Tests.Members;

namespace Tests
{
	public class ToolBuilderTests
	{
		/// <summary>
		/// Unlike waitFor, this pumps for the whole time given, so a test can check that something
		/// has not happened yet, such as a save before its delay.
		/// </summary>
		static void wait(int milliseconds)
		{
			for (DateTime end = DateTime.Now.AddMilliseconds(milliseconds); DateTime.Now < end; Thread.Sleep(20))
				Application.DoEvents();
		}

		static ScintillaControl textBox(ScriptEditor editor)
		{
			return (ScintillaControl)field(editor, "syntaxHighlightingTextBox");
		}

		/// <summary>
		/// The keyboard as the control receives it.
		/// </summary>
		static void type(Control control, string keys)
		{
			// Enter goes through OnKeyDown and every other character through OnKeyPress, so a "\n"
			// in keys stands for the Enter key. Calling the protected methods by reflection
			// delivers the keys without the real input queue.
			foreach (char c in keys)
				if (c == '\n')
					typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(Keys.Enter) });
				else
					typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyPressEventArgs(c) });
		}

		static string newFile(string name, string text)
		{
			string file = Path.Combine(Programs.NewFolder(), name);
			File.WriteAllText(file, text);
			return file;
		}

		[Fact]
		public void TheProgramStartsWithItsWindowAndReadsTheUsersSettings()
		{
			string home = Programs.NewFolder();
			// The program is started much as Programs.Run does it, but without waiting for its
			// end, since the window keeps running. HOME points its settings at a temp folder.
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Programs.Folder, "hotkeysbuilder.exe") + "\"");
			info.UseShellExecute = false;
			info.EnvironmentVariables["HOME"] = home;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process process = Process.Start(info))
			{
				try
				{
					// The settings folder is made when the main window loads them.
					Assert.True(waitFor(() => Directory.Exists(Path.Combine(home, ".config", "hotkeysbuilder"))));
					// One more second alive shows that the program did not fail right after making
					// its settings folder.
					Thread.Sleep(1000);
					Assert.False(process.HasExited);
				}
				finally
				{
					// The process is killed in every case, so a failed assertion does not leave
					// the window running.
					if (!process.HasExited)
						process.Kill();
				}
			}
		}

		[Fact]
		public void TypingSavesAfterTwoSecondsOrWhenTheEditorIsLeftAndANewLineKeepsTheIndentation()
		{
			string file = newFile("a.cs", "class A\r\n{\r\n\tint x;\r\n}\r\n");
			using (Form form = new Form())
			{
				ScriptEditor editor = new ScriptEditor();
				TextBox other = new TextBox();
				form.Controls.Add(editor);
				form.Controls.Add(other);
				form.Show();
				editor.Filename = file;
				ScintillaControl box = textBox(editor);
				box.Focus();
				box.GotoPos(box.LineEndPosition(2));

				type(box, "\ny");
				// The new line takes the tab of the line above, and y follows it.
				Assert.Equal("class A\r\n{\r\n\tint x;\r\n\ty\r\n}\r\n", box.Text);
				// At one second the file still holds the original text. By 2.5 seconds the
				// two-second delay has passed and the text has been saved.
				wait(1000);
				Assert.Equal("class A\r\n{\r\n\tint x;\r\n}\r\n", File.ReadAllText(file));
				wait(1500);
				Assert.Equal(box.Text, File.ReadAllText(file));

				type(box, "z");
				// Moving the focus to the other box saves at once, well before the two-second
				// delay.
				other.Focus();
				wait(200);
				Assert.Equal(box.Text, File.ReadAllText(file));
			}
		}

		[Fact]
		public void TheEditVerbsAndTheToolbarVerbsActOnTheSelectionAndTheSelectedLines()
		{
			string file = newFile("b.cs", "a\r\nb\r\n\tc\r\n");
			ScriptEditor editor = new ScriptEditor();
			editor.Filename = file;
			ScintillaControl box = textBox(editor);
			// A selection that ends at a line's start takes that line in.
			box.SetSel(0, box.PositionFromLine(1));

			editor.ExecuteVerb(ScriptEditor.CommentSelection);
			Assert.Equal("//a\r\n//b\r\n\tc\r\n", box.Text);
			editor.ExecuteVerb(ScriptEditor.IncreaseLineIndent);
			// The indent added is one space, placed before the comment marks.
			Assert.Equal(" //a\r\n //b\r\n\tc\r\n", box.Text);
			// Only a "//" at the very start of a line is taken away.
			editor.ExecuteVerb(ScriptEditor.UncommentSelection);
			Assert.Equal(" //a\r\n //b\r\n\tc\r\n", box.Text);
			// Lines without indentation stay as they are.
			editor.ExecuteVerb(ScriptEditor.DecreaseLineIndent);
			// The first decrease removes the space and the second finds nothing to remove. Each
			// line then starts with // again, so uncommenting works.
			editor.ExecuteVerb(ScriptEditor.DecreaseLineIndent);
			editor.ExecuteVerb(ScriptEditor.UncommentSelection);
			Assert.Equal("a\r\nb\r\n\tc\r\n", box.Text);
			// One Undo takes back the whole uncomment of both lines, so the verb is a single undo
			// step.
			editor.ExecuteVerb(EditorVerb.Undo);
			Assert.Equal("//a\r\n//b\r\n\tc\r\n", box.Text);
			editor.ExecuteVerb(EditorVerb.Redo);
			Assert.Equal("a\r\nb\r\n\tc\r\n", box.Text);

			// Copy, Cut and Delete need a selection.
			box.GotoPos(0);
			// With the caret at 0 nothing is selected.
			Assert.False(editor.CanExecuteVerb(EditorVerb.Copy) || editor.CanExecuteVerb(EditorVerb.Cut) || editor.CanExecuteVerb(EditorVerb.Delete));
			editor.ExecuteVerb(EditorVerb.SelectAll);
			editor.ExecuteVerb(EditorVerb.Cut);
			Assert.Equal("", box.Text);
			editor.ExecuteVerb(EditorVerb.Paste);
			// Cut put the whole text on the clipboard, so two pastes give it twice.
			editor.ExecuteVerb(EditorVerb.Paste);
			Assert.Equal("a\r\nb\r\n\tc\r\na\r\nb\r\n\tc\r\n", box.Text);
			// Positions 0 to 3 cover "a\r\n".
			box.SetSel(0, 3);
			editor.ExecuteVerb(EditorVerb.Delete);
			// Persist writes the text at once instead of waiting for the save delay.
			editor.Persist();
			Assert.Equal("b\r\n\tc\r\na\r\nb\r\n\tc\r\n", File.ReadAllText(file));
		}

		[Fact]
		public void TheCaretComesBackOnlyWhileTheFileIsUnchanged()
		{
			string file = newFile("c.cs", "class C\r\n{\r\n}\r\n");
			ScriptEditor editor = new ScriptEditor();
			editor.Filename = file;
			// "class C\r\n" takes nine characters, so position 10 lies on the second line.
			textBox(editor).GotoPos(10);
			// The freshly loaded text counts as a change, so this writes the file and its settings.
			editor.Persist();

			ScriptEditor again = new ScriptEditor();
			again.Filename = file;
			// The same file, unchanged since Persist, gets its saved caret position back.
			Assert.Equal(10, textBox(again).CurrentPos);

			// Moving the file's write time makes the file look changed since the caret was saved,
			// so the caret starts at 0.
			File.SetLastWriteTime(file, DateTime.Now.AddMinutes(-5));
			ScriptEditor afterChange = new ScriptEditor();
			afterChange.Filename = file;
			Assert.Equal(0, textBox(afterChange).CurrentPos);

			// A file that is not there yet starts empty.
			afterChange.Filename = file + ".new.cs";
			Assert.Equal("", textBox(afterChange).Text);
		}

		static string[] names(TreeNodeCollection nodes)
		{
			return nodes.Cast<TreeNode>().Select(node => node.Text).ToArray();
		}

		static TreeNode node(TreeNodeCollection nodes, string path)
		{
			// The search is depth first and compares the full path each node keeps in its Tag. A
			// match found in a subtree is searched for again to return that node. null means that
			// no node has the path.
			foreach (TreeNode child in nodes)
				if ((string)child.Tag == path || node(child.Nodes, path) != null)
					return (string)child.Tag == path ? child : node(child.Nodes, path);
			return null;
		}

		[Fact]
		public void TheFileTreeFollowsTheDiskAndCopiesCutsAndPastesFromItsMenu()
		{
			string folder = Programs.NewFolder();
			string sub = Path.Combine(folder, "sub");
			Directory.CreateDirectory(sub);
			File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
			File.WriteAllText(Path.Combine(folder, "d.txt"), "d");
			using (Form form = new Form())
			{
				FolderView view = new FolderView();
				form.Controls.Add(view);
				form.Show();
				view.Path = folder;
				TreeView tree = (TreeView)field(view, "treeView");
				// The tree's single top node is the folder itself, and its children are the
				// folder's items.
				TreeNodeCollection top = tree.Nodes[0].Nodes;
				Assert.Equal(new[] { "a.txt", "d.txt", "sub" }, names(top).OrderBy(name => name));

				File.WriteAllText(Path.Combine(folder, "b.txt"), "b");
				// The watcher's changes reach the tree through the message loop, so each check
				// waits for the tree instead of reading it at once.
				Assert.True(waitFor(() => names(top).Contains("b.txt")));
				File.Move(Path.Combine(folder, "b.txt"), Path.Combine(folder, "c.txt"));
				Assert.True(waitFor(() => names(top).Contains("c.txt") && !names(top).Contains("b.txt")));
				File.Delete(Path.Combine(folder, "c.txt"));
				Assert.True(waitFor(() => !names(top).Contains("c.txt")));

				view.SelectedPath = Path.Combine(folder, "a.txt");
				// The handlers are called with a null sender, so they take their item from
				// SelectedPath or from the selected node.
				call(view, "copyMenuItem_Click", null, EventArgs.Empty);
				tree.SelectedNode = node(tree.Nodes, sub);
				call(view, "pasteMenuItem_Click", null, EventArgs.Empty);
				view.SelectedPath = Path.Combine(folder, "d.txt");
				call(view, "cutMenuItem_Click", null, EventArgs.Empty);
				tree.SelectedNode = node(tree.Nodes, sub);
				call(view, "pasteMenuItem_Click", null, EventArgs.Empty);

				Assert.True(File.Exists(Path.Combine(folder, "a.txt")) && File.Exists(Path.Combine(sub, "a.txt")));
				Assert.True(!File.Exists(Path.Combine(folder, "d.txt")) && File.Exists(Path.Combine(sub, "d.txt")));
				// Cutting left d.txt only in sub. The top level therefore holds a.txt and sub, and
				// sub holds both files.
				Assert.True(waitFor(() => names(top).OrderBy(name => name).SequenceEqual(new[] { "a.txt", "sub" }) &&
					names(node(tree.Nodes, sub).Nodes).Length == 2));

				// A folder pasted into itself is refused, not copied into its own copy without end.
				view.SelectedPath = Path.Combine(sub, "a.txt");
				call(view, "copyMenuItem_Click", null, EventArgs.Empty);
				tree.SelectedNode = node(tree.Nodes, sub);
				// The second copy, made with sub selected, replaces the first one. The paste
				// below, aimed at a file inside sub, therefore targets a place inside the copied
				// folder.
				call(view, "copyMenuItem_Click", null, EventArgs.Empty);
				view.SelectedPath = Path.Combine(sub, "a.txt");
				string shown = null;
				using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
				{
					// The answer records the message's caption and closes it with OK, so the modal
					// box does not block the test.
					whenShown(timer, box => { shown = box.Text; box.DialogResult = DialogResult.OK; });
					call(view, "pasteMenuItem_Click", null, EventArgs.Empty);
				}
				Assert.Equal("Paste failure", shown);
				Assert.False(Directory.Exists(Path.Combine(sub, "sub")));

				// A name edited in the tree renames the file.
				TreeNode a = node(tree.Nodes, Path.Combine(sub, "a.txt"));
				a.BeginEdit();
				// BeginEdit puts a TextBox into the tree. EndEdit(false) commits the text set in
				// it as the new name.
				tree.Controls.OfType<TextBox>().Single().Text = "e.txt";
				a.EndEdit(false);
				Assert.True(File.Exists(Path.Combine(sub, "e.txt")) && !File.Exists(Path.Combine(sub, "a.txt")));

				// After a folder's rename its items are found under the new path.
				string renamed = Path.Combine(folder, "renamed");
				Directory.Move(sub, renamed);
				Assert.True(waitFor(() => names(top).Contains("renamed")));
				File.Delete(Path.Combine(renamed, "e.txt"));
				// An item renamed and deleted at once: the watcher's events come after both.
				File.Delete(Path.Combine(renamed, "d.txt"));
				// The handlers get the events that renaming d.txt to f.txt and then deleting f.txt
				// would raise, after both files are already gone.
				call(view, "fileSystemWatcher_Renamed", null, new RenamedEventArgs(WatcherChangeTypes.Renamed, renamed, "f.txt", "d.txt"));
				call(view, "fileSystemWatcher_Deleted", null, new FileSystemEventArgs(WatcherChangeTypes.Deleted, renamed, "f.txt"));
				Assert.True(waitFor(() => node(tree.Nodes, renamed).Nodes.Count == 0));
			}
		}

		[Fact]
		public void CopyDirectoryMergesIntoAnExistingFolderAndOverwritesItsFiles()
		{
			string source = Programs.NewFolder(), destination = Programs.NewFolder();
			Directory.CreateDirectory(Path.Combine(source, "inner"));
			File.WriteAllText(Path.Combine(source, "inner", "x.txt"), "new");
			Directory.CreateDirectory(Path.Combine(destination, "inner"));
			File.WriteAllText(Path.Combine(destination, "inner", "x.txt"), "old");
			File.WriteAllText(Path.Combine(destination, "kept.txt"), "kept");

			// inner already exists at the destination, so its x.txt is overwritten. kept.txt,
			// which the source lacks, stays.
			FolderView.CopyDirectory(source, destination);

			Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "inner", "x.txt")));
			Assert.True(File.Exists(Path.Combine(destination, "kept.txt")));
		}

		[Fact]
		public void TheObjectEditorWritesItsOwnObjectsChangesBackToTheFileAndShowsIt()
		{
			string file = Path.Combine(Programs.NewFolder(), "o.xml");
			ActionDescription action = new ActionDescription();
			action.Name = "one";
			// The assertions below show that the saved XML holds the name as element text, as in
			// ">one<".
			LaxSerialization.LaxSerialize(action, file);
			ObjectEditor editor = new ObjectEditor();
			PropertyGrid grid = new PropertyGrid();
			editor.PropertyGrid = grid;
			editor.Filename = file;
			// The field named webBrowser holds a TextBox that shows the file's text.
			TextBox source = (TextBox)field(editor, "webBrowser");

			ActionDescription shown = (ActionDescription)grid.SelectedObject;
			Assert.Equal("one", shown.Name);
			Assert.Contains(">one<", source.Text);
			shown.Name = "two";
			// The handler is called with null event arguments, as if the grid had reported an
			// edit.
			call(editor, "propertyGrid_PropertyValueChanged", grid, null);
			Assert.Equal("two", ((ActionDescription)LaxSerialization.LaxDeserialize(file)).Name);
			Assert.Contains(">two<", source.Text);

			// The shared grid showing another object writes nothing to this file.
			grid.SelectedObject = new ActionDescription();
			shown.Name = "three";
			call(editor, "propertyGrid_PropertyValueChanged", grid, null);
			// The file still holds "two", because the grid's selected object is no longer the
			// editor's.
			Assert.Equal("two", ((ActionDescription)LaxSerialization.LaxDeserialize(file)).Name);
		}

		[Fact]
		public void TheOutputViewShowsTheConsoleAndKeepsItsLastLines()
		{
			// The view takes Console.Out over, so the original writer is kept here and put back in
			// finally.
			TextWriter console = Console.Out;
			try
			{
				ConsoleView view = new ConsoleView();
				TextBox output = (TextBox)field(view, "outputTextBox");
				Console.Write("a");
				Console.Write((object)null);
				Console.WriteLine("b {0}", 1);
				Console.WriteLine((string)null);
				// Writing a null object writes nothing and WriteLine(null) writes only a line end,
				// which gives "ab 1" and two line ends.
				Assert.Equal("ab 1" + Environment.NewLine + Environment.NewLine, output.Text);

				for (int i = 3; i <= 100; i++)
					Console.WriteLine(i);
				// Past 100 lines the view is cut back to its last 80.
				Assert.Equal("22", output.Lines[0]);
				Assert.Equal("100", output.Lines.Last(line => line != ""));
				Assert.True(output.Lines.Length <= 80);
			}
			finally
			{
				Console.SetOut(console);
			}
		}
	}
}
