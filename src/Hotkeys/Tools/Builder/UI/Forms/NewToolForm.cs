/*
 * Collects a tool name and a parent folder, which defaults to the user's documents folder and can
 * be picked with Browse. ToolPath joins the two; nothing here creates or checks the folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Hotkeys.Tools.Builder.UI.Forms
{
	/// <summary>
	/// Asks for a new tool's name and the folder to create its own folder in.
	/// </summary>
	public class NewToolForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.Label locationLabel;
		private System.Windows.Forms.TextBox locationTextBox;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public NewToolForm()
		{
			InitializeComponent();
			locationTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}

		public string ToolName
		{
			get { return nameTextBox.Text; }
		}

		/// <summary>
		/// The tool's folder: a folder named after the tool inside the location.
		/// </summary>
		public string ToolPath
		{
			// For example, location D:\Work and name Clock give D:\Work\Clock; a rooted name such
			// as D:\X makes Combine return the name alone.
			get { return Path.Combine(locationTextBox.Text, nameTextBox.Text); }
		}

		private void InitializeComponent()
		{
			this.nameLabel = new System.Windows.Forms.Label();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.locationLabel = new System.Windows.Forms.Label();
			this.locationTextBox = new System.Windows.Forms.TextBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// nameLabel
			// 
			this.nameLabel.Location = new System.Drawing.Point(8, 12);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(64, 16);
			this.nameLabel.TabIndex = 0;
			this.nameLabel.Text = "&Name:";
			// 
			// nameTextBox
			// 
			this.nameTextBox.Location = new System.Drawing.Point(72, 8);
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.Size = new System.Drawing.Size(312, 21);
			this.nameTextBox.TabIndex = 1;
			// 
			// locationLabel
			// 
			this.locationLabel.Location = new System.Drawing.Point(8, 40);
			this.locationLabel.Name = "locationLabel";
			this.locationLabel.Size = new System.Drawing.Size(64, 16);
			this.locationLabel.TabIndex = 2;
			this.locationLabel.Text = "&Location:";
			// 
			// locationTextBox
			// 
			this.locationTextBox.Location = new System.Drawing.Point(72, 36);
			this.locationTextBox.Name = "locationTextBox";
			this.locationTextBox.Size = new System.Drawing.Size(232, 21);
			this.locationTextBox.TabIndex = 3;
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(309, 35);
			this.browseButton.Name = "browseButton";
			this.browseButton.TabIndex = 4;
			this.browseButton.Text = "&Browse...";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(228, 72);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(309, 72);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			// 
			// NewToolForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(392, 104);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.nameLabel,
																		  this.nameTextBox,
																		  this.locationLabel,
																		  this.locationTextBox,
																		  this.browseButton,
																		  this.okButton,
																		  this.cancelButton});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewToolForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Tool";
			this.ResumeLayout(false);
		}

		private void browseButton_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.Description = "Select the folder to create the tool in.";
			// The browser opens at the typed location; on Cancel the text is left as it was.
			dialog.SelectedPath = locationTextBox.Text;
			if(dialog.ShowDialog(this) == DialogResult.OK)
				locationTextBox.Text = dialog.SelectedPath;
		}
	}
}
