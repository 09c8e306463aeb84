/*
 * Checks LaxSerialization and Window.RestoreAndBringToFront. The serialization facts write under
 * folders from Programs.NewFolder, round-trip a Sample whose fields mix a date, collections,
 * drawing structs and an assembly name, and expect null back for missing or malformed files.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Hotkeys;
using HotKeysLib;
using Xunit;

// The forms share one X display and one Windows Forms driver.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class HotkeysTests
	{
		/// <summary>
		/// Describe joins every field's value, so matching strings before and after a round trip
		/// show each field survived.
		/// </summary>
		[Serializable]
		class Sample
		{
			[Serializable]
			private class Inner
			{
				public DateTime when = new DateTime(2006, 5, 4, 3, 2, 1);
				public ArrayList list = new ArrayList();
				public Stack stack = new Stack();
			}

			private Inner inner = new Inner();
			private Point point = new Point(3, 4);
			private Size size = new Size(5, 6);
			private AssemblyName[] references = { new AssemblyName("System.Xml") };

			public string Describe()
			{
				return string.Join("|", inner.when.ToString("o"), inner.list.Count, inner.stack.Count,
					point, size, references[0].Name);
			}
		}

		[Fact]
		public void LaxSerializationRoundTripsAndGivesNullForMissingOrCorruptFiles()
		{
			string folder = Programs.NewFolder();
			string file = Path.Combine(folder, "sample.xml");
			Sample sample = new Sample();

			LaxSerialization.LaxSerialize(sample, file);

			// The stored form must be text opening with a tag.
			Assert.StartsWith("<", File.ReadAllText(file).TrimStart());
			Assert.Equal(sample.Describe(), ((Sample)LaxSerialization.LaxDeserialize(file)).Describe());
			Assert.Null(LaxSerialization.LaxDeserialize(Path.Combine(folder, "missing.xml")));
			// A truncated tag: LaxDeserialize must return null here rather than throw.
			File.WriteAllText(file, "<not a serialized object");
			Assert.Null(LaxSerialization.LaxDeserialize(file));
		}

		[Fact]
		public void LaxSerializeThrowsOnAFailedWriteUnlessAskedOnlyToReportIt()
		{
			string file = Path.Combine(Programs.NewFolder(), "no such folder", "sample.xml");

			// Passing true, the write into a folder that does not exist must not throw; with false
			// the IOException escapes.
			LaxSerialization.LaxSerialize(new Sample(), file, true);
			Assert.ThrowsAny<IOException>(() => LaxSerialization.LaxSerialize(new Sample(), file, false));
		}

		[Fact]
		public void RestoreAndBringToFrontRestoresAMinimizedForm()
		{
			using (Form form = new Form())
			{
				form.Show();
				form.WindowState = FormWindowState.Minimized;
				// Processes the minimize first so the call starts from a minimized form.
				Application.DoEvents();

				Window.RestoreAndBringToFront(form.Handle.ToInt32());

				Assert.Equal(FormWindowState.Normal, form.WindowState);
			}
		}
	}
}
