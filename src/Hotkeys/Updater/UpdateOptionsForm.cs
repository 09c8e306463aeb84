/*
 * A single-instance dialog for choosing whether updates are checked, whether they install
 * automatically, and which release type to follow. Loading copies the stored options into two
 * radio groups while change events are ignored. After that, each user change enables Apply and
 * greys out the release group when checks are off. OK and Apply write the radio state back and
 * save it, and closing the window clears the shared instance.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Hotkeys.Updater {
  public class UpdateOptionsForm : Form {
    private IContainer components;
    /// <summary>
    /// The one open window shared by all ShowDialog calls; it is null when no window is open, and
    /// FormClosed resets it to null.
    /// </summary>
    private static UpdateOptionsForm formSingleInstance;

    /// <summary>
    /// Set while populateForm sets Checked values, so those changes made in code do not enable
    /// Apply.
    /// </summary>
    private bool ignoreEvents = false;
    private Button cancelButton;
    private Button applyButton;
    private Button okButton;
    private RadioButton automaticRadioButton;
    private RadioButton checkOnlyRadioButton;
    private RadioButton noCheckRadioButton;
    private GroupBox howGroupBox;
    private GroupBox whatGroupBox;
    private RadioButton developerRadioButton;
    private RadioButton betaRadioButton;
    private RadioButton stableRadioButton;
    private Label descriptionLabel;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateOptionsForm));
      this.cancelButton = new System.Windows.Forms.Button();
      this.applyButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.automaticRadioButton = new System.Windows.Forms.RadioButton();
      this.checkOnlyRadioButton = new System.Windows.Forms.RadioButton();
      this.noCheckRadioButton = new System.Windows.Forms.RadioButton();
      this.howGroupBox = new System.Windows.Forms.GroupBox();
      this.whatGroupBox = new System.Windows.Forms.GroupBox();
      this.developerRadioButton = new System.Windows.Forms.RadioButton();
      this.betaRadioButton = new System.Windows.Forms.RadioButton();
      this.stableRadioButton = new System.Windows.Forms.RadioButton();
      this.descriptionLabel = new System.Windows.Forms.Label();
      this.howGroupBox.SuspendLayout();
      this.whatGroupBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cancelButton.Location = new System.Drawing.Point(272, 297);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 7;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
      // 
      // applyButton
      // 
      this.applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.applyButton.Enabled = false;
      this.applyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.applyButton.Location = new System.Drawing.Point(352, 297);
      this.applyButton.Name = "applyButton";
      this.applyButton.Size = new System.Drawing.Size(75, 23);
      this.applyButton.TabIndex = 8;
      this.applyButton.Text = "&Apply";
      this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
      // 
      // okButton
      // 
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.okButton.Location = new System.Drawing.Point(190, 297);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 6;
      this.okButton.Text = "OK";
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // automaticRadioButton
      // 
      this.automaticRadioButton.AutoSize = true;
      this.automaticRadioButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.automaticRadioButton.Location = new System.Drawing.Point(14, 23);
      this.automaticRadioButton.Name = "automaticRadioButton";
      this.automaticRadioButton.Size = new System.Drawing.Size(286, 17);
      this.automaticRadioButton.TabIndex = 0;
      this.automaticRadioButton.Text = "&Install updates automatically (recommended)";
      this.automaticRadioButton.UseVisualStyleBackColor = true;
      this.automaticRadioButton.CheckedChanged += new System.EventHandler(this.userChange);
      // 
      // checkOnlyRadioButton
      // 
      this.checkOnlyRadioButton.AutoSize = true;
      this.checkOnlyRadioButton.Checked = true;
      this.checkOnlyRadioButton.Location = new System.Drawing.Point(14, 46);
      this.checkOnlyRadioButton.Name = "checkOnlyRadioButton";
      this.checkOnlyRadioButton.Size = new System.Drawing.Size(378, 17);
      this.checkOnlyRadioButton.TabIndex = 1;
      this.checkOnlyRadioButton.TabStop = true;
      this.checkOnlyRadioButton.Text = "&Check for updates but let me choose wether to download and install them";
      this.checkOnlyRadioButton.UseVisualStyleBackColor = true;
      this.checkOnlyRadioButton.CheckedChanged += new System.EventHandler(this.userChange);
      // 
      // noCheckRadioButton
      // 
      this.noCheckRadioButton.AutoSize = true;
      this.noCheckRadioButton.Location = new System.Drawing.Point(14, 69);
      this.noCheckRadioButton.Name = "noCheckRadioButton";
      this.noCheckRadioButton.Size = new System.Drawing.Size(243, 17);
      this.noCheckRadioButton.TabIndex = 2;
      this.noCheckRadioButton.Text = "Do &not check for updates (not recommended)";
      this.noCheckRadioButton.UseVisualStyleBackColor = true;
      this.noCheckRadioButton.CheckedChanged += new System.EventHandler(this.userChange);
      // 
      // howGroupBox
      // 
      this.howGroupBox.Controls.Add(this.noCheckRadioButton);
      this.howGroupBox.Controls.Add(this.checkOnlyRadioButton);
      this.howGroupBox.Controls.Add(this.automaticRadioButton);
      this.howGroupBox.Location = new System.Drawing.Point(12, 70);
      this.howGroupBox.Name = "howGroupBox";
      this.howGroupBox.Size = new System.Drawing.Size(415, 100);
      this.howGroupBox.TabIndex = 24;
      this.howGroupBox.TabStop = false;
      this.howGroupBox.Text = "Determine how to keep Altator Hotkeys up-to-date";
      // 
      // whatGroupBox
      // 
      this.whatGroupBox.Controls.Add(this.developerRadioButton);
      this.whatGroupBox.Controls.Add(this.betaRadioButton);
      this.whatGroupBox.Controls.Add(this.stableRadioButton);
      this.whatGroupBox.Location = new System.Drawing.Point(12, 184);
      this.whatGroupBox.Name = "whatGroupBox";
      this.whatGroupBox.Size = new System.Drawing.Size(415, 104);
      this.whatGroupBox.TabIndex = 25;
      this.whatGroupBox.TabStop = false;
      this.whatGroupBox.Text = "Select  the desired release type";
      // 
      // developerRadioButton
      // 
      this.developerRadioButton.AutoSize = true;
      this.developerRadioButton.Location = new System.Drawing.Point(14, 70);
      this.developerRadioButton.Name = "developerRadioButton";
      this.developerRadioButton.Size = new System.Drawing.Size(315, 17);
      this.developerRadioButton.TabIndex = 5;
      this.developerRadioButton.Text = "Latest stable, beta or &developer release (not recommended)";
      this.developerRadioButton.UseVisualStyleBackColor = true;
      this.developerRadioButton.CheckedChanged += new System.EventHandler(this.userChange);
      // 
      // betaRadioButton
      // 
      this.betaRadioButton.AutoSize = true;
      this.betaRadioButton.Location = new System.Drawing.Point(14, 47);
      this.betaRadioButton.Name = "betaRadioButton";
      this.betaRadioButton.Size = new System.Drawing.Size(260, 17);
      this.betaRadioButton.TabIndex = 4;
      this.betaRadioButton.Text = "Latest stable or &beta release (not recommended)";
      this.betaRadioButton.UseVisualStyleBackColor = true;
      this.betaRadioButton.CheckedChanged += new System.EventHandler(this.userChange);
      // 
      // stableRadioButton
      // 
      this.stableRadioButton.AutoSize = true;
      this.stableRadioButton.Checked = true;
      this.stableRadioButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.stableRadioButton.Location = new System.Drawing.Point(14, 24);
      this.stableRadioButton.Name = "stableRadioButton";
      this.stableRadioButton.Size = new System.Drawing.Size(239, 17);
      this.stableRadioButton.TabIndex = 3;
      this.stableRadioButton.TabStop = true;
      this.stableRadioButton.Text = "Latest &stable release (recommended)";
      this.stableRadioButton.UseVisualStyleBackColor = true;
      this.stableRadioButton.CheckedChanged += new System.EventHandler(this.userChange);
      // 
      // descriptionLabel
      // 
      this.descriptionLabel.Location = new System.Drawing.Point(52, 18);
      this.descriptionLabel.Name = "descriptionLabel";
      this.descriptionLabel.Size = new System.Drawing.Size(375, 34);
      this.descriptionLabel.TabIndex = 26;
      this.descriptionLabel.Text = "Keeping Altator Hotkeys up-to-date is important. Besides better stability and secu" +
          "rity you will also receive new product features.";
      // 
      // UpdateOptionsForm
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(441, 332);
      this.Controls.Add(this.descriptionLabel);
      this.Controls.Add(this.whatGroupBox);
      this.Controls.Add(this.howGroupBox);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.applyButton);
      this.Controls.Add(this.okButton);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "UpdateOptionsForm";
      this.Text = "Update Options - Altator Hotkeys";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UpdateOptionsForm_FormClosed);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.UpdateOptionsForm_Paint);
      this.Load += new System.EventHandler(this.UpdateOptionsForm_Load);
      this.howGroupBox.ResumeLayout(false);
      this.howGroupBox.PerformLayout();
      this.whatGroupBox.ResumeLayout(false);
      this.whatGroupBox.PerformLayout();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Shows the window without blocking the caller, reusing the open window if one exists, then
    /// restores it and brings it to the front.
    /// </summary>
    public static void ShowDialog() {
      if (formSingleInstance == null) {
        formSingleInstance = new UpdateOptionsForm();
        formSingleInstance.Show();
      }
      // A blank description label causes the window to be rebuilt: it is closed, pending messages
      // are processed, and a new window is created.
      if (formSingleInstance.descriptionLabel.Text.Trim() == "") {
        formSingleInstance.Close();
        Application.DoEvents();
        formSingleInstance = null;
        GC.Collect();
        formSingleInstance = new UpdateOptionsForm();
        formSingleInstance.Show();
      }
      Window.RestoreAndBringToFront(formSingleInstance.Handle.ToInt32());
    }

    UpdateOptionsForm() {
      InitializeComponent();
    }

    private void UpdateOptionsForm_Paint(object sender, PaintEventArgs e) {
      e.Graphics.DrawIcon(this.Icon, new Rectangle(new Point(12, 16), new Size(32, 32)));
    }

    private void UpdateOptionsForm_Load(object sender, EventArgs e) {
      populateForm();
    }
    
    private void populateForm() {
      ignoreEvents = true;
      Options o = Options.GetOptions();
      if (o.CheckForUpdates) {
        if (o.AutoUpdate) {
          automaticRadioButton.Checked = true;
        } else {
          checkOnlyRadioButton.Checked = true;
        }
      } else {
        noCheckRadioButton.Checked = true;
      }
      // Experimental selects the beta button, and any value not listed falls back to stable.
      switch (o.UpdateReleaseType) {
      case ReleaseType.Developer:
        developerRadioButton.Checked = true;
        break;
      case ReleaseType.Experimental:
        betaRadioButton.Checked = true;
        break;
      case ReleaseType.Stable:
      default:
        stableRadioButton.Checked = true;
        break;
      }
      applyButton.Enabled = false;
      whatGroupBox.Enabled = !noCheckRadioButton.Checked;
      ignoreEvents = false;
    }

    private void persist() {
      Options o = Options.GetOptions();
      // Example: choosing "do not check" saves CheckForUpdates and AutoUpdate as false, but the
      // release type is still saved from the release group's selection.
      o.CheckForUpdates = automaticRadioButton.Checked || checkOnlyRadioButton.Checked;
      o.AutoUpdate = automaticRadioButton.Checked;
      if (stableRadioButton.Checked) {
        o.UpdateReleaseType = ReleaseType.Stable;
      } else if (betaRadioButton.Checked) {
        o.UpdateReleaseType = ReleaseType.Experimental;
      } else if (developerRadioButton.Checked) {
        o.UpdateReleaseType = ReleaseType.Developer;
      }
      o.Save();
    }

    private void okButton_Click(object sender, EventArgs e) {
      persist();
      this.Close();
    }

    private void applyButton_Click(object sender, EventArgs e) {
      // Apply is disabled first, so it stays off until the next user change.
      this.applyButton.Enabled = false;
      persist();
    }

    private void userChange(object sender, EventArgs e) {
      if (!ignoreEvents) {
        this.applyButton.Enabled = true;
        this.whatGroupBox.Enabled = !this.noCheckRadioButton.Checked;
      }
    }

    /// <summary>
    /// Clearing this lets the next ShowDialog call create a new window.
    /// </summary>
    private void UpdateOptionsForm_FormClosed(object sender, FormClosedEventArgs e) {
      formSingleInstance = null;
    }

    private void cancelButton_Click(object sender, EventArgs e) {
      this.Close();
    }
  }
}
