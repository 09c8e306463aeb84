/*
 * Drives the screenshot save dialog and the selection form in-process, reading their private
 * fields and calling their private handlers through the Members helpers. Each save test first
 * points SaveSettings at a settings file of its own in a temp folder and clears the cached
 * settings, so the dialog starts as on first use. Clearing the cache again later makes the
 * settings be read back from what the save wrote. Forms are shown and the message loop is pumped
 * once before their controls are read. A timer closes any modal box the code raises, so that a
 * test fails instead of hanging.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Screenshots;
using Xunit;
using static Tests.Members;

namespace Tests
{
	public class ScreenshotsTests
	{
		/// <summary>
		/// Needed for the static fields of SaveSettings: Members.field looks the field up on an
		/// instance's type and so cannot reach them.
		/// </summary>
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		/// <summary>
		/// Points SaveSettings at a settings file of its own (none yet) and forgets what it had loaded.
		/// </summary>
		static string UseNewSettingsFile()
		{
			string file = Path.Combine(Programs.NewFolder(), "savesettings.xml");
			typeof(SaveSettings).GetField("settingsFileName", Any).SetValue(null, file);
			// Both fields are static. Clearing currentSettings keeps the next GetSaveSettings from
			// returning settings cached by an earlier test.
			typeof(SaveSettings).GetField("currentSettings", Any).SetValue(null, null);
			return file;
		}

		static SaveForm ShowSaveForm(int width, int height)
		{
			SaveForm form = new SaveForm();
			// The image is set before Show so the form has it when it first appears, and its size
			// fixes the constrained output size.
			form.Image = new Bitmap(width, height);
			form.Show();
			Application.DoEvents();
			return form;
		}

		[Fact]
		public void SaveWritesTheConstrainedImageUnderANewNameAndRemembersTheSettings()
		{
			string settingsFile = UseNewSettingsFile();
			string folder = Programs.NewFolder();
			SaveSettings.GetSaveSettings().Path = folder;
			// An empty Screenshot1.png already takes the first name, so the dialog is expected to
			// offer Screenshot2.
			File.WriteAllText(Path.Combine(folder, "Screenshot1.png"), "");

			using (SaveForm form = ShowSaveForm(40, 20))
			{
				Assert.Equal("Screenshot2", ((TextBox)field(form, "fileNameTextBox")).Text);
				((CheckBox)field(form, "constrainCheckBox")).Checked = true;
				((TextBox)field(form, "constrainTextBox")).Text = "10";

				// The private click handler is invoked directly. Constraining a 40x20 image to a
				// width of 10 keeps the ratio: the height is 20 * 10 / 40 = 5, so the file is
				// 10x5.
				call(form, "saveButton_Click", form, EventArgs.Empty);
			}

			using (Image saved = Image.FromFile(Path.Combine(folder, "Screenshot2.png")))
				Assert.Equal(new Size(10, 5), saved.Size);

			// The cache is dropped so the second form reads what the first save wrote to the
			// settings file. Screenshot2 now exists, so Screenshot3 is the next name offered.
			typeof(SaveSettings).GetField("currentSettings", Any).SetValue(null, null);
			Assert.True(File.Exists(settingsFile));
			using (SaveForm form = ShowSaveForm(40, 20))
			{
				Assert.Equal(folder, ((TextBox)field(form, "folderTextBox")).Text);
				Assert.Equal("Screenshot3", ((TextBox)field(form, "fileNameTextBox")).Text);
				Assert.True(((CheckBox)field(form, "constrainCheckBox")).Checked);
				Assert.Equal("10", ((TextBox)field(form, "constrainTextBox")).Text);
			}
		}

		[Fact]
		public void SaveWithTheConstrainSizeEmptySucceedsAndRemembersTheSettings()
		{
			string settingsFile = UseNewSettingsFile();
			SaveSettings.GetSaveSettings().Path = Programs.NewFolder();

			// Closes the "Failed to save image" message, if the save reports one, so that the test fails.
			using (Timer closer = new Timer())
			using (SaveForm form = ShowSaveForm(40, 20))
			{
				whenShown(closer, box => box.Close());
				((CheckBox)field(form, "constrainCheckBox")).Checked = true;
				((TextBox)field(form, "constrainTextBox")).Text = "";

				call(form, "saveButton_Click", form, EventArgs.Empty);
				// An empty constrain size must still count as a successful save, leaving
				// cancelSave false.
				Assert.False((bool)field(form, "cancelSave"));
			}
			Assert.True(File.Exists(settingsFile));
		}

		[Fact]
		public void OnFirstUseTheDialogOffersThePicturesFolderAPngAndItsOptionsMenu()
		{
			UseNewSettingsFile();

			using (SaveForm form = ShowSaveForm(40, 20))
			{
				// With a settings file that does not exist yet, the defaults apply: the pictures
				// folder, a png type and a width constraint.
				Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
					((TextBox)field(form, "folderTextBox")).Text);
				Assert.StartsWith("Screenshot", ((TextBox)field(form, "fileNameTextBox")).Text);
				Assert.Equal(".png", ((ComboBox)field(form, "fileTypeComboBox")).Text);
				Assert.Equal("Width", ((ComboBox)field(form, "constrainComboBox")).Text);

				// No editor chosen yet: the menu holds Paint, the separator and Browse...
				call(form, "optionsContextMenu_Popup", form, EventArgs.Empty);
				Assert.Equal(3, ((MenuItem)field(form, "saveAndOpenWithMenuItem")).MenuItems.Count);
			}
		}

		[Fact]
		public void SaveAndOpenWithPaintSavesThePictureAndStartsPaintWithIt()
		{
			UseNewSettingsFile();
			// The working folder is kept so it can be put back after Paint is looked for.
			string folder = Programs.NewFolder(), working = Environment.CurrentDirectory;
			SaveSettings.GetSaveSettings().Path = folder;
			// Paint is looked up in the system folder, which Mono gives as "": the working folder.
			string paint = Path.Combine(Programs.NewFolder(), "MSPaint.exe"), arguments = paint + ".txt";
			// The script writes its arguments, as one line ending in a newline, to a file named
			// after itself plus .txt, so the test can see what the form passed.
			File.WriteAllText(paint, "#!/bin/sh\necho \"$@\" > \"$0.txt\"\n");
			Programs.Run("chmod", "+x \"" + paint + "\"");
			// Closes the "could not be found" message, if Paint is not started, so that the test fails.
			using (Timer closer = new Timer())
			{
				whenShown(closer, box => box.Close());
				// The current directory belongs to the whole test process, so it is changed only
				// around the call and is always restored in finally.
				Environment.CurrentDirectory = Path.GetDirectoryName(paint);
				try
				{
					using (SaveForm form = ShowSaveForm(40, 20))
						call(form, "openWithPaintMenuItem_Click", form, EventArgs.Empty);
				}
				finally
				{
					Environment.CurrentDirectory = working;
				}
			}

			string saved = Path.Combine(folder, "Screenshot1.png");
			// The script runs in its own process, so the test polls until the arguments file holds
			// a full line. waitFor gives up after ten seconds.
			Assert.True(waitFor(() => File.Exists(arguments) && File.ReadAllText(arguments).EndsWith("\n")));
			Assert.Equal(saved + "\n", File.ReadAllText(arguments));
			Assert.True(File.Exists(saved));
		}

		[Fact]
		public void FitActiveWindowFitsTheAreaToTheWindowOnTheScreen()
		{
			using (SelectionForm selection = new SelectionForm())
			using (Form target = new Form())
			{
				selection.Show();
				target.StartPosition = FormStartPosition.Manual;
				target.Bounds = new Rectangle(300, 200, 250, 150);
				target.Show();
				Application.DoEvents();

				// FitActiveWindow takes the window handle as an int, so the handle is narrowed
				// with ToInt32.
				selection.FitActiveWindow(target.Handle.ToInt32());
				Application.DoEvents();

				// With no window manager (xvfb-run) a form shows on the X server as its client area.
				Assert.Equal(target.PointToScreen(Point.Empty), call(selection, "getScreenPoint"));
				// The panel must match the target's client size, which here follows from the
				// bounds of 250x150.
				Assert.Equal(target.ClientSize, ((Panel)field(selection, "panel")).ClientRectangle.Size);
			}
		}
	}
}
