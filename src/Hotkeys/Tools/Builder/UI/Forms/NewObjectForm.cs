/*
 * Collects the offered types from three assemblies, sorts them by full name and lists them,
 * selecting the first. Callers read SelectedType and ObjectName after the dialog closes; nothing
 * here checks the name or creates the object.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Hotkeys.Tools.Builder.UI.Forms
{
	/// <summary>
	/// Asks for the type and the name of a new object file. The types offered are the product's
	/// own public [Serializable] classes that have a parameterless constructor.
	/// </summary>
	public class NewObjectForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label typeLabel;
		private System.Windows.Forms.ListBox typeListBox;
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public NewObjectForm()
		{
			InitializeComponent();

			ArrayList types = new ArrayList();
			Assembly[] assemblies = { typeof(NewObjectForm).Assembly, typeof(HotKeysLib.LaxSerialization).Assembly, typeof(Hotkeys.Globals).Assembly };
			// Nested types fail the IsPublic test even when public, because they report
			// IsNestedPublic instead; the EmptyTypes check keeps only types creatable without
			// arguments.
			foreach(Assembly assembly in assemblies)
				foreach(Type type in assembly.GetTypes())
					if(type.IsClass && type.IsPublic && !type.IsAbstract && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null)
						types.Add(type);
			// Full names are compared as strings, so HotKeysLib.Tool sorts before
			// HotKeysLib.ToolDescription because a prefix comes first.
			types.Sort(new TypeNameComparer());
			typeListBox.Items.AddRange(types.ToArray());
			// With no matching type the list stays empty, nothing is selected and SelectedType
			// returns null.
			if(typeListBox.Items.Count > 0)
				typeListBox.SelectedIndex = 0;
		}

		public Type SelectedType
		{
			get { return (Type)typeListBox.SelectedItem; }
		}

		public string ObjectName
		{
			get { return nameTextBox.Text; }
		}

		private class TypeNameComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return String.Compare(((Type)x).FullName, ((Type)y).FullName);
			}
		}

		private void InitializeComponent()
		{
			this.typeLabel = new System.Windows.Forms.Label();
			this.typeListBox = new System.Windows.Forms.ListBox();
			this.nameLabel = new System.Windows.Forms.Label();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// typeLabel
			// 
			this.typeLabel.Location = new System.Drawing.Point(8, 8);
			this.typeLabel.Name = "typeLabel";
			this.typeLabel.Size = new System.Drawing.Size(64, 16);
			this.typeLabel.TabIndex = 0;
			this.typeLabel.Text = "&Type:";
			// 
			// typeListBox
			// 
			this.typeListBox.Location = new System.Drawing.Point(72, 8);
			this.typeListBox.Name = "typeListBox";
			this.typeListBox.Size = new System.Drawing.Size(312, 160);
			this.typeListBox.TabIndex = 1;
			// 
			// nameLabel
			// 
			this.nameLabel.Location = new System.Drawing.Point(8, 184);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(64, 16);
			this.nameLabel.TabIndex = 2;
			this.nameLabel.Text = "&Name:";
			// 
			// nameTextBox
			// 
			this.nameTextBox.Location = new System.Drawing.Point(72, 180);
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.Size = new System.Drawing.Size(312, 21);
			this.nameTextBox.TabIndex = 3;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(228, 212);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 4;
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(309, 212);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			// 
			// NewObjectForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(392, 244);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.typeLabel,
																		  this.typeListBox,
																		  this.nameLabel,
																		  this.nameTextBox,
																		  this.okButton,
																		  this.cancelButton});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewObjectForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Object";
			this.ResumeLayout(false);
		}
	}
}
