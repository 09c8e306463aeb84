using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Screenshots;
using Xunit;

namespace Tests
{
	public class ScreenshotsTests
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		static object Get(object target, string name)
		{
			return target.GetType().GetField(name, Any).GetValue(target);
		}

		static object Call(object target, string name, params object[] arguments)
		{
			return target.GetType().GetMethod(name, Any).Invoke(target, arguments);
		}

		/// <summary>
		/// Points SaveSettings at a settings file of its own (none yet) and forgets what it had loaded.
		/// </summary>
		static string UseNewSettingsFile()
		{
			string file = Path.Combine(Programs.NewFolder(), "savesettings.xml");
			typeof(SaveSettings).GetField("settingsFileName", Any).SetValue(null, file);
			typeof(SaveSettings).GetField("currentSettings", Any).SetValue(null, null);
			return file;
		}

		static SaveForm ShowSaveForm(int width, int height)
		{
			SaveForm form = new SaveForm();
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
			File.WriteAllText(Path.Combine(folder, "Screenshot1.png"), "");

			using (SaveForm form = ShowSaveForm(40, 20))
			{
				Assert.Equal("Screenshot2", ((TextBox)Get(form, "fileNameTextBox")).Text);
				((CheckBox)Get(form, "constrainCheckBox")).Checked = true;
				((TextBox)Get(form, "constrainTextBox")).Text = "10";

				Call(form, "saveButton_Click", form, EventArgs.Empty);
			}

			using (Image saved = Image.FromFile(Path.Combine(folder, "Screenshot2.png")))
				Assert.Equal(new Size(10, 5), saved.Size);

			typeof(SaveSettings).GetField("currentSettings", Any).SetValue(null, null);
			Assert.True(File.Exists(settingsFile));
			using (SaveForm form = ShowSaveForm(40, 20))
			{
				Assert.Equal(folder, ((TextBox)Get(form, "folderTextBox")).Text);
				Assert.Equal("Screenshot3", ((TextBox)Get(form, "fileNameTextBox")).Text);
				Assert.True(((CheckBox)Get(form, "constrainCheckBox")).Checked);
				Assert.Equal("10", ((TextBox)Get(form, "constrainTextBox")).Text);
			}
		}

		[Fact]
		public void OnFirstUseTheDialogOffersThePicturesFolderAPngAndItsOptionsMenu()
		{
			UseNewSettingsFile();

			using (SaveForm form = ShowSaveForm(40, 20))
			{
				Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
					((TextBox)Get(form, "folderTextBox")).Text);
				Assert.StartsWith("Screenshot", ((TextBox)Get(form, "fileNameTextBox")).Text);
				Assert.Equal(".png", ((ComboBox)Get(form, "fileTypeComboBox")).Text);
				Assert.Equal("Width", ((ComboBox)Get(form, "constrainComboBox")).Text);

				// No editor chosen yet: the menu holds Paint, the separator and Browse...
				Call(form, "optionsContextMenu_Popup", form, EventArgs.Empty);
				Assert.Equal(3, ((MenuItem)Get(form, "saveAndOpenWithMenuItem")).MenuItems.Count);
			}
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

				selection.FitActiveWindow(target.Handle.ToInt32());
				Application.DoEvents();

				// With no window manager (xvfb-run) a form shows on the X server as its client area.
				Assert.Equal(target.PointToScreen(Point.Empty), Call(selection, "getScreenPoint"));
				Assert.Equal(target.ClientSize, ((Panel)Get(selection, "panel")).ClientRectangle.Size);
			}
		}
	}
}
