/*
 * Tests for UpdateOptionsForm, driven through reflection. The constructor points XDG_CONFIG_HOME
 * at a fresh folder, and Dispose closes any form still open and restores the variable. Helpers
 * read the form's static single instance and its private control fields by name. They click
 * controls with PerformClick and pump messages with Application.DoEvents so the handlers run. The
 * tests cover saving through Apply and OK, Cancel writing nothing, the no-check choice disabling
 * the release types, and a second ShowDialog restoring the same window.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Hotkeys.Updater;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The options are kept below ApplicationData, which Mono takes from XDG_CONFIG_HOME: each
	/// test gets its own empty folder there.
	/// </summary>
	public class UpdateOptionsTests : IDisposable
	{
		/// <summary>
		/// This keeps the caller's value, possibly null, so Dispose can put it back.
		/// </summary>
		readonly string userConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		readonly string config = Programs.NewFolder();

		public UpdateOptionsTests()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
		}

		public void Dispose()
		{
			// Closing a form left open makes the next test's show create a new instance.
			if (open() != null)
				open().Close();
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", userConfig);
		}

		static UpdateOptionsForm open()
		{
			// This field is null when no form is open, which the tests assert after OK and Cancel.
			return (UpdateOptionsForm)typeof(UpdateOptionsForm).GetField("formSingleInstance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		static UpdateOptionsForm show()
		{
			// The tests continue past this call, so this static ShowDialog does not block.
			// DoEvents lets the window come up before the instance is read.
			UpdateOptionsForm.ShowDialog();
			Application.DoEvents();
			return open();
		}

		static T control<T>(string name)
		{
			return (T)typeof(UpdateOptionsForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open());
		}

		static void click(params string[] names)
		{
			foreach (string name in names)
			{
				Control c = control<Control>(name);
				// Only radio buttons and buttons are expected; any other control fails the cast to
				// Button.
				if (c is RadioButton)
					((RadioButton)c).PerformClick();
				else
					((Button)c).PerformClick();
			}
			// One DoEvents after all the clicks lets their handlers and any closing finish before
			// the next check.
			Application.DoEvents();
		}

		static bool isChecked(string name)
		{
			return control<RadioButton>(name).Checked;
		}

		[Fact]
		public void ApplyAndOkSaveTheChoiceAndTheFormShowsItAgain()
		{
			show();
			// With an empty config folder, the form shows the defaults: check only, and stable.
			Assert.True(isChecked("checkOnlyRadioButton") && isChecked("stableRadioButton"));

			click("automaticRadioButton", "developerRadioButton");
			Assert.True(control<Button>("applyButton").Enabled);
			click("applyButton");

			// Apply saves the options and then disables itself until the next change.
			Assert.False(control<Button>("applyButton").Enabled);
			Options o = Options.GetOptions();
			Assert.Equal(new object[] { true, true, ReleaseType.Developer }, new object[] { o.CheckForUpdates, o.AutoUpdate, o.UpdateReleaseType });

			click("checkOnlyRadioButton", "betaRadioButton", "okButton");

			Assert.Null(open());
			o = Options.GetOptions();
			// The beta button maps to ReleaseType.Experimental, and check only gives
			// CheckForUpdates true with AutoUpdate false.
			Assert.Equal(new object[] { true, false, ReleaseType.Experimental }, new object[] { o.CheckForUpdates, o.AutoUpdate, o.UpdateReleaseType });
			show();
			Assert.True(isChecked("checkOnlyRadioButton") && isChecked("betaRadioButton"));
			Assert.False(control<Button>("applyButton").Enabled);
		}

		[Fact]
		public void CancelClosesWithoutSaving()
		{
			show();
			click("noCheckRadioButton", "developerRadioButton", "cancelButton");

			Assert.Null(open());
			// No file at all is written anywhere under the test's config folder.
			Assert.Empty(Directory.GetFiles(config, "*", SearchOption.AllDirectories));
		}

		[Fact]
		public void DoNotCheckDisablesTheReleaseTypesAndOtherChoicesEnableThem()
		{
			show();
			click("noCheckRadioButton");
			Assert.False(control<GroupBox>("whatGroupBox").Enabled);
			click("automaticRadioButton");
			Assert.True(control<GroupBox>("whatGroupBox").Enabled);

			click("noCheckRadioButton", "okButton");
			Assert.False(Options.GetOptions().CheckForUpdates);
			show();
			Assert.True(isChecked("noCheckRadioButton"));
			Assert.False(control<GroupBox>("whatGroupBox").Enabled);
		}

		[Fact]
		public void ASecondShowDialogRaisesTheOpenWindow()
		{
			UpdateOptionsForm form = show();
			// Minimizing first makes the restore by the second show observable.
			form.WindowState = FormWindowState.Minimized;

			Assert.Same(form, show());
			Assert.Single(Application.OpenForms.OfType<UpdateOptionsForm>());
			Assert.Equal(FormWindowState.Normal, form.WindowState);
		}
	}
}
