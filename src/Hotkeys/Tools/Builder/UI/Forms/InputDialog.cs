/*
 * Single-line text prompt: callers set Label and Input before showing it and read Input
 * afterwards; Enter and Escape close it with OK or Cancel through AcceptButton and CancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hotkeys.Tools.Builder.UI.Forms
{
	/// <summary>
	/// Asks for one line of text.
	/// </summary>
	public class InputDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.TextBox inputTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public InputDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The label has no text until a caller sets this.
		/// </summary>
		public string Label
		{
			get { return label.Text; }
			set { label.Text = value; }
		}

		public string Input
		{
			get { return inputTextBox.Text; }
			set { inputTextBox.Text = value; }
		}

		private void InitializeComponent()
		{
			this.label = new System.Windows.Forms.Label();
			this.inputTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(8, 12);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(64, 16);
			this.label.TabIndex = 0;
			// 
			// inputTextBox
			// 
			this.inputTextBox.Location = new System.Drawing.Point(72, 8);
			this.inputTextBox.Name = "inputTextBox";
			this.inputTextBox.Size = new System.Drawing.Size(232, 21);
			this.inputTextBox.TabIndex = 1;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(148, 40);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(229, 40);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			// 
			// InputDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(312, 72);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label,
																		  this.inputTextBox,
																		  this.okButton,
																		  this.cancelButton});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
