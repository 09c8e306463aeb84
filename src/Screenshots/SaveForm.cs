/*
 * A dialog that previews a captured image, can shrink it to a width or height limit, and writes it
 * to a file in the chosen format, optionally opening it in an external editor afterwards. Load
 * fills the fields and restores window placement from SaveSettings, and every save or editor
 * launch writes them back. The preview holds either the caller's image or a scaled copy of it, and
 * whatever the preview shows is what gets saved or copied. A refused or failed save sets
 * cancelSave, which the Closing handler and the menu handlers read to keep the form open. Image
 * must be set before the form is shown for Load to fill the fields.
 */
namespace Screenshots
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Diagnostics;

	public class SaveForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.GroupBox imageGroupBox;
		private System.Windows.Forms.CheckBox constrainCheckBox;
		private System.Windows.Forms.ComboBox constrainComboBox;
		private System.Windows.Forms.TextBox constrainTextBox;
		private System.Windows.Forms.ComboBox fileTypeComboBox;
		private System.Windows.Forms.TextBox fileNameTextBox;
		private System.Windows.Forms.TextBox folderTextBox;
		private System.Windows.Forms.Button browseForFolderButton;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button optionsButton;
		private System.Windows.Forms.ContextMenu optionsContextMenu;
		private System.Windows.Forms.MenuItem copyToClipboardMenuItem;
		private System.Windows.Forms.MenuItem saveAndOpenWithMenuItem;
		private System.Windows.Forms.MenuItem mailToMenuItem;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem browseForEditorMenuItem;
		private System.Windows.Forms.MenuItem openWithPaintMenuItem;

		/// <summary>
		/// The caller's unscaled image; it is never disposed here, while scaled copies placed in
		/// pictureBox are disposed when they are replaced.
		/// </summary>
		private System.Drawing.Image image = null;
		/// <summary>
		/// Set by save when the user declines to overwrite or the write throws; cleared at the
		/// start of each save and by the Closing handler.
		/// </summary>
		private bool cancelSave = false;

		private System.ComponentModel.IContainer components;

		public SaveForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Assigning after Load has run does not refresh the preview or the fields.
		/// </summary>
		public System.Drawing.Image Image
		{
			get { return image; }
			set { image = value; }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SaveForm));
			this.fileTypeComboBox = new System.Windows.Forms.ComboBox();
			this.fileNameTextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.folderTextBox = new System.Windows.Forms.TextBox();
			this.browseForFolderButton = new System.Windows.Forms.Button();
			this.imageGroupBox = new System.Windows.Forms.GroupBox();
			this.optionsButton = new System.Windows.Forms.Button();
			this.constrainTextBox = new System.Windows.Forms.TextBox();
			this.constrainComboBox = new System.Windows.Forms.ComboBox();
			this.constrainCheckBox = new System.Windows.Forms.CheckBox();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.saveButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.optionsContextMenu = new System.Windows.Forms.ContextMenu();
			this.copyToClipboardMenuItem = new System.Windows.Forms.MenuItem();
			this.saveAndOpenWithMenuItem = new System.Windows.Forms.MenuItem();
			this.openWithPaintMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.browseForEditorMenuItem = new System.Windows.Forms.MenuItem();
			this.mailToMenuItem = new System.Windows.Forms.MenuItem();
			this.imageGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// fileTypeComboBox
			// 
			this.fileTypeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom));
			this.fileTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.fileTypeComboBox.Items.AddRange(new object[] {
																  ".png",
																  ".jpg",
																  ".gif",
																  ".bmp",
																  ".tiff"});
			this.fileTypeComboBox.Location = new System.Drawing.Point(64, 384);
			this.fileTypeComboBox.Name = "fileTypeComboBox";
			this.fileTypeComboBox.Size = new System.Drawing.Size(64, 21);
			this.fileTypeComboBox.TabIndex = 3;
			// 
			// fileNameTextBox
			// 
			this.fileNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.fileNameTextBox.Location = new System.Drawing.Point(64, 320);
			this.fileNameTextBox.Name = "fileNameTextBox";
			this.fileNameTextBox.Size = new System.Drawing.Size(440, 21);
			this.fileNameTextBox.TabIndex = 0;
			this.fileNameTextBox.Text = "Screenshot";
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom));
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 388);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(33, 17);
			this.label3.TabIndex = 8;
			this.label3.Text = "Type:";
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 356);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(39, 17);
			this.label2.TabIndex = 7;
			this.label2.Text = "Folder:";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 324);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(37, 17);
			this.label1.TabIndex = 6;
			this.label1.Text = "Name:";
			// 
			// folderTextBox
			// 
			this.folderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.folderTextBox.Location = new System.Drawing.Point(64, 352);
			this.folderTextBox.Name = "folderTextBox";
			this.folderTextBox.Size = new System.Drawing.Size(352, 21);
			this.folderTextBox.TabIndex = 1;
			this.folderTextBox.Text = "C:\\temp";
			// 
			// browseForFolderButton
			// 
			this.browseForFolderButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.browseForFolderButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.browseForFolderButton.Location = new System.Drawing.Point(428, 351);
			this.browseForFolderButton.Name = "browseForFolderButton";
			this.browseForFolderButton.TabIndex = 2;
			this.browseForFolderButton.Text = "Browse...";
			this.browseForFolderButton.Click += new System.EventHandler(this.browseForFolderButton_Click);
			// 
			// imageGroupBox
			// 
			this.imageGroupBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.imageGroupBox.Controls.Add(this.optionsButton);
			this.imageGroupBox.Controls.Add(this.constrainTextBox);
			this.imageGroupBox.Controls.Add(this.constrainComboBox);
			this.imageGroupBox.Controls.Add(this.constrainCheckBox);
			this.imageGroupBox.Controls.Add(this.pictureBox);
			this.imageGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.imageGroupBox.Location = new System.Drawing.Point(16, 8);
			this.imageGroupBox.Name = "imageGroupBox";
			this.imageGroupBox.Size = new System.Drawing.Size(488, 296);
			this.imageGroupBox.TabIndex = 14;
			this.imageGroupBox.TabStop = false;
			this.imageGroupBox.Text = "Image:";
			// 
			// optionsButton
			// 
			this.optionsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.optionsButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optionsButton.Location = new System.Drawing.Point(382, 264);
			this.optionsButton.Name = "optionsButton";
			this.optionsButton.Size = new System.Drawing.Size(88, 23);
			this.optionsButton.TabIndex = 10;
			this.optionsButton.Text = "Options >>";
			this.optionsButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.optionsButton_MouseDown);
			// 
			// constrainTextBox
			// 
			this.constrainTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.constrainTextBox.Location = new System.Drawing.Point(168, 264);
			this.constrainTextBox.Name = "constrainTextBox";
			this.constrainTextBox.Size = new System.Drawing.Size(40, 21);
			this.constrainTextBox.TabIndex = 8;
			this.constrainTextBox.Text = "100";
			this.constrainTextBox.TextChanged += new System.EventHandler(this.constrainTextBox_TextChanged);
			// 
			// constrainComboBox
			// 
			this.constrainComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.constrainComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.constrainComboBox.Items.AddRange(new object[] {
																   "Width",
																   "Height"});
			this.constrainComboBox.Location = new System.Drawing.Point(96, 264);
			this.constrainComboBox.Name = "constrainComboBox";
			this.constrainComboBox.Size = new System.Drawing.Size(64, 21);
			this.constrainComboBox.TabIndex = 7;
			this.constrainComboBox.SelectedIndexChanged += new System.EventHandler(this.constrainComboBox_SelectedIndexChanged);
			// 
			// constrainCheckBox
			// 
			this.constrainCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.constrainCheckBox.Location = new System.Drawing.Point(16, 264);
			this.constrainCheckBox.Name = "constrainCheckBox";
			this.constrainCheckBox.Size = new System.Drawing.Size(72, 24);
			this.constrainCheckBox.TabIndex = 6;
			this.constrainCheckBox.Text = "Constrain";
			this.constrainCheckBox.CheckedChanged += new System.EventHandler(this.constrainCheckBox_CheckedChanged);
			// 
			// pictureBox
			// 
			this.pictureBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pictureBox.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox.Location = new System.Drawing.Point(16, 30);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(456, 226);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// saveButton
			// 
			this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.saveButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.saveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.saveButton.Location = new System.Drawing.Point(344, 416);
			this.saveButton.Name = "saveButton";
			this.saveButton.TabIndex = 4;
			this.saveButton.Text = "Save";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelButton.Location = new System.Drawing.Point(428, 416);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			// 
			// optionsContextMenu
			// 
			this.optionsContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								this.copyToClipboardMenuItem,
																								this.saveAndOpenWithMenuItem,
																								this.mailToMenuItem});
			this.optionsContextMenu.Popup += new System.EventHandler(this.optionsContextMenu_Popup);
			// 
			// copyToClipboardMenuItem
			// 
			this.copyToClipboardMenuItem.Index = 0;
			this.copyToClipboardMenuItem.Text = "&Copy to Clipboard";
			this.copyToClipboardMenuItem.Click += new System.EventHandler(this.copyToClipboardMenuItem_Click);
			// 
			// saveAndOpenWithMenuItem
			// 
			this.saveAndOpenWithMenuItem.Index = 1;
			this.saveAndOpenWithMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									 this.openWithPaintMenuItem,
																									 this.menuItem1,
																									 this.browseForEditorMenuItem});
			this.saveAndOpenWithMenuItem.Text = "Save and &Open with";
			this.saveAndOpenWithMenuItem.Popup += new System.EventHandler(this.saveAndOpenWithMenuItem_Popup);
			this.saveAndOpenWithMenuItem.Click += new System.EventHandler(this.saveAndOpenWithMenuItem_Click);
			// 
			// openWithPaintMenuItem
			// 
			this.openWithPaintMenuItem.Index = 0;
			this.openWithPaintMenuItem.Text = "Paint";
			this.openWithPaintMenuItem.Click += new System.EventHandler(this.openWithPaintMenuItem_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// browseForEditorMenuItem
			// 
			this.browseForEditorMenuItem.Index = 2;
			this.browseForEditorMenuItem.Text = "Browse...";
			this.browseForEditorMenuItem.Click += new System.EventHandler(this.browseForEditorMenuItem_Click);
			// 
			// mailToMenuItem
			// 
			this.mailToMenuItem.Index = 2;
			this.mailToMenuItem.Text = "&Mail to...";
			this.mailToMenuItem.Click += new System.EventHandler(this.mailToMenuItem_Click);
			// 
			// SaveForm
			// 
			this.AcceptButton = this.saveButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(520, 454);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.imageGroupBox);
			this.Controls.Add(this.browseForFolderButton);
			this.Controls.Add(this.fileTypeComboBox);
			this.Controls.Add(this.fileNameTextBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.folderTextBox);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SaveForm";
			this.Text = "Save image as...";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SaveForm_Closing);
			this.Load += new System.EventHandler(this.SaveForm_Load);
			this.Activated += new System.EventHandler(this.SaveForm_Activated);
			this.imageGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Misc methods
		private void SaveForm_Load(object sender, System.EventArgs e)
		{
			this.toolTip.SetToolTip(this.pictureBox, "Preview of your screenshot. Resize your window to optimize view.");
			this.toolTip.SetToolTip(this.constrainCheckBox, "Constrain the width or height of your image.");

			// Assigning Checked and the constrain text below raises CheckedChanged and
			// TextChanged, which rebuild the preview as the values arrive.
			if(image != null) 
			{
				pictureBox.Image = image;

				SaveSettings settings = SaveSettings.GetSaveSettings();

				this.constrainComboBox.Text = settings.ConstrainType;
				this.fileTypeComboBox.Text = settings.Filetype;				
				// Picks the first free number, e.g. Filename "Screenshot", type ".png", with
				// Screenshot1.png present, gives "Screenshot2"; the extension is left off and
				// added by save.
				this.fileNameTextBox.Text = getUniqueFileName(settings.Path, settings.Filename, settings.Filetype);				
				this.folderTextBox.Text = settings.Path;
				this.constrainCheckBox.Checked = settings.Constrain;

				// A stored size of zero or less falls back to the full width or height; a
				// constrain type matching neither item leaves SelectedIndex at -1 and takes the
				// height branch.
				if(settings.ConstrainSize > 0)
				{
					this.constrainTextBox.Text = settings.ConstrainSize.ToString();
				}
				else
				{
					if(this.constrainComboBox.SelectedIndex == 0)
					{
						this.constrainTextBox.Text = image.Width.ToString();
					}
					else
					{
						this.constrainTextBox.Text = image.Height.ToString();
					}
				}  
                            
				// All four values zero means no placement was stored, so the default start
				// position is kept.
				if(settings.FormLocation.X != 0 || settings.FormLocation.Y != 0 || settings.FormSize.Width != 0 || settings.FormSize.Height != 0)
				{
					StartPosition = FormStartPosition.Manual;
					Location = settings.FormLocation;
					Size = settings.FormSize;
				}  				

				setConstraintEnabled();
			}
		}

		/// <summary>
		/// Counts up from 1 until path/filename+number+extension does not exist, and returns the
		/// name without the extension.
		/// </summary>
		private string getUniqueFileName(string path, string filename, string extension)
		{
			int i = 1;
			while (System.IO.File.Exists(System.IO.Path.Combine(path, filename + i.ToString() + extension)))
				i++;
			return filename + i.ToString();
		}
		#endregion

		#region Constrain methods
		private void setConstraintEnabled()
		{
			this.constrainComboBox.Enabled = this.constrainCheckBox.Checked;
			this.constrainTextBox.Enabled = this.constrainCheckBox.Checked;
		}

		private void constrainCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.setConstraintEnabled();
			// Non-numeric text makes int.Parse throw; the exception is swallowed so the previous
			// preview stays.
			try
			{		
			this.updateConstrainedImage();
			}
			catch{}
		}

		/// <summary>
		/// Scales down only: a value larger than the original is clamped to it. E.g. a 1600x900
		/// image with width 800 gives height 900 * (800/1600) = 450. A result of zero in either
		/// dimension (width 0, or width 1 on that image giving height 0) makes new Bitmap throw,
		/// which callers swallow.
		/// </summary>
		private void updateConstrainedImage()
		{
			if(this.constrainCheckBox.Checked)
			{
				// Only a previous scaled copy is remembered for disposal, so the caller's image is
				// never disposed here.
				Image oldImage = null;
				if(pictureBox.Image != image)
					oldImage = pictureBox.Image;
								
				int newWidth = 0, newHeight = 0;
				if(constrainComboBox.SelectedIndex == 0)
				{								
					newWidth = int.Parse(constrainTextBox.Text);
					if(newWidth > image.Width) 
						newWidth = image.Width;
					newHeight = (int) (image.Height * ((double) newWidth / image.Width));
				}
				else
				{
					newHeight = int.Parse(constrainTextBox.Text);
					if(newHeight > image.Height)
						newHeight = image.Height;
					newWidth = (int) (image.Width * ((double) newHeight / image.Height));
				}

				Bitmap newImage = new Bitmap(newWidth, newHeight); 
				Graphics g = Graphics.FromImage(newImage);									
				g.DrawImage(image, new Rectangle(new Point(0,0), newImage.Size),new Rectangle(new Point(0,0), image.Size), GraphicsUnit.Pixel);
				g.Dispose();
				
				pictureBox.Image = newImage;
				// Disposed after the new image is assigned, so the box never holds a disposed
				// image.
				if(oldImage != null) 
					oldImage.Dispose();
			}
			else
			{
				// Unchecking restores the original and frees the scaled copy, if one is shown.
				if(pictureBox.Image != image)
				{
					Image oldImage = pictureBox.Image;
					pictureBox.Image = image;
					oldImage.Dispose();
				}
			}
		}
		#endregion
		
		#region Save methods
		private void browseForFolderButton_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.SelectedPath = folderTextBox.Text;
			fbd.Description = "Select a destination folder for the screenshot.";
			if(fbd.ShowDialog(this) == DialogResult.OK)
			{
				folderTextBox.Text = fbd.SelectedPath;
			}
		}

		private void saveButton_Click(object sender, System.EventArgs e)
		{
			save();
		}

		/// <summary>
		/// Returns the written path, or "" with cancelSave set when the user declines or an
		/// exception occurs.
		/// </summary>
		private string save()
		{
			try
			{
				this.cancelSave = false;
				// The name box may hold an extension or subfolders. "C:\temp" plus "shot.jpg"
				// keeps ".jpg" and ignores the type box, "Screenshot2" becomes "Screenshot2.png",
				// and "a.b" has the unknown ".b", so it becomes "a.b.png".
				string dest = System.IO.Path.Combine(this.folderTextBox.Text.Trim(), this.fileNameTextBox.Text);
				string path = System.IO.Path.GetDirectoryName(dest);
				string filename = System.IO.Path.GetFileNameWithoutExtension(dest);
				string ext = System.IO.Path.GetExtension(dest);
				
				if(!System.IO.Directory.Exists(path))
					System.IO.Directory.CreateDirectory(path);

				if(ext == "" || !this.isKnownExtension(ext)) 
				{
					dest = dest + this.fileTypeComboBox.Text;
					ext = this.fileTypeComboBox.Text;
				}	

				if(System.IO.File.Exists(dest)) 
				{
					if(DialogResult.No == MessageBox.Show(this, "Overwrite existing file?", "File exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question)) 
					{
						this.cancelSave = true;
						return "";
					}
				}

				// Writes pictureBox.Image, so an active constraint saves the scaled copy.
				this.saveImage(dest);
				this.saveSettings();
				return dest;
			}
			catch(System.Exception e)
			{
				MessageBox.Show(this, "Reason: " + e.Message,
					"Failed to save image", MessageBoxButtons.OK, MessageBoxIcon.Information);
				this.cancelSave = true;
			}	
            return "";
		}

		private void saveSettings() {
			saveSettings("");
		}

		/// <summary>
		/// With a non-empty lastEditor, rebuilds the editor list as most recent first: lastEditor,
		/// then earlier entries that differ and still exist on disk, capped at 5. Passing "" leaves
		/// the stored list untouched. Unparseable constrain text is stored as 0, which Load treats
		/// as no size.
		/// </summary>
		private void saveSettings(string lastEditor)
		{
			SaveSettings ss = SaveSettings.GetSaveSettings();
			
			ss.Constrain = this.constrainCheckBox.Checked;
			ss.ConstrainSize = int.TryParse(this.constrainTextBox.Text, out int size) ? size : 0;
			ss.ConstrainType = this.constrainComboBox.Text;
			ss.Path = this.folderTextBox.Text;
			ss.Filetype = this.fileTypeComboBox.Text;
			// Skipped while minimized, so the stored placement keeps the last one taken in another
			// state.
			if(WindowState != FormWindowState.Minimized)
			{
				ss.FormLocation = Location;
				ss.FormSize = Size;
			}            

			if(lastEditor != "") 
			{
				ArrayList al = new ArrayList();
				al.Add(lastEditor);
				if(ss.SelectedEditors != null) 
				{
					foreach(string s in ss.SelectedEditors) 
					{
						if(s != lastEditor) 
						{
							if(System.IO.File.Exists(s))
								al.Add(s);
						}
					}
				}
                
				int i = al.Count;
				if(i > 5) 
					i = 5;

				string[] selectedEditors = new string[i];

				al.CopyTo(0, selectedEditors, 0, i);
				ss.SelectedEditors = selectedEditors;
			}

			ss.Save();
		}

		/// <summary>
		/// Case-insensitive match against the type combo items, so ".PNG" counts as known.
		/// </summary>
		private bool isKnownExtension(string extension)
		{
			foreach(string ext in this.fileTypeComboBox.Items)
			{
				if(ext.ToLower() == extension.ToLower())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Only the five listed extensions write anything; save guarantees one of them by appending
		/// the type box's value otherwise.
		/// </summary>
		private void saveImage(string filename)
		{
			string ext = System.IO.Path.GetExtension(filename).ToLower();

			if(ext == ".png")
				this.pictureBox.Image.Save(filename, System.Drawing.Imaging.ImageFormat.Png);
			else if(ext == ".bmp")
				this.pictureBox.Image.Save(filename, System.Drawing.Imaging.ImageFormat.Bmp);
			else if(ext == ".gif")
				this.pictureBox.Image.Save(filename, System.Drawing.Imaging.ImageFormat.Gif);
			else if(ext == ".jpg")
				this.pictureBox.Image.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
			else if(ext == ".tiff")
				this.pictureBox.Image.Save(filename, System.Drawing.Imaging.ImageFormat.Tiff);
		}

		private void SaveForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Honours the flag set by save only when the Save button closes the form, as a refused
			// save from a menu item leaves it set; then resets it so no later close is blocked.
			e.Cancel = this.cancelSave && this.DialogResult == DialogResult.OK;
			this.cancelSave = false;
			GC.Collect();
		}
		#endregion

		private void constrainTextBox_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
			this.updateConstrainedImage();
			}
			catch{}
		}

		/// <summary>
		/// Index 0 is Width. Resetting the text fires TextChanged, which already rebuilds the
		/// preview before the explicit call.
		/// </summary>
		private void constrainComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(constrainComboBox.SelectedIndex == 0)
			{
				this.constrainTextBox.Text = image.Width.ToString();
			}
			else
			{
				this.constrainTextBox.Text = image.Height.ToString();
			}
			try
			{
				this.updateConstrainedImage();
			}
			catch{}
		}

		private void copyButton_Click(object sender, System.EventArgs e)
		{

		}

		private void optionsButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Shown on mouse down, just below the button's bottom edge.
			optionsContextMenu.Show(this.optionsButton, new Point(0, this.optionsButton.Height));
		}

		private void copyToClipboardMenuItem_Click(object sender, System.EventArgs e)
		{		
			// Copies the current preview, scaled if constraining; true keeps the data after the
			// program exits.
			System.Windows.Forms.Clipboard.SetDataObject(this.pictureBox.Image, true);		
		}
        
		private void saveAndOpenWithMenuItem_Click(object sender, System.EventArgs e)
		{

		}

		private void mailToMenuItem_Click(object sender, System.EventArgs e)
		{
		
		}

		private void openWithPaintMenuItem_Click(object sender, System.EventArgs e)
		{			
			// save already stores the settings on success; they are stored again after the launch.
			string dest = this.save();
			if(!this.cancelSave) 
			{
				string paintPath = System.IO.Path.Combine(Environment.SystemDirectory, "MSPaint.exe");
				launchEditor(paintPath, dest);
				this.saveSettings();
				this.Close();
			}
		}

		private void browseForEditorMenuItem_Click(object sender, System.EventArgs e)
		{
			// The chosen editor goes into the stored list before saving, so it is remembered even
			// when the save is declined.
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = "Select image editor";
			ofd.Filter = "Executable file|*.exe;*.com;*.bat|All Files|*.*";
			if(ofd.ShowDialog(this) == DialogResult.OK) 
			{
				this.saveSettings(ofd.FileName);
				string dest = this.save();
				if(!this.cancelSave)
				{
					launchEditor(ofd.FileName, dest);
					this.Close();
				}
			}
		}

		/// <summary>
		/// The file path is quoted so paths with spaces reach the editor as one argument. A missing
		/// editor or a failed launch only shows a warning; callers still close the form.
		/// </summary>
		private void launchEditor(string editorPath, string filePath)
		{
			if(System.IO.File.Exists(editorPath))
			{
				try
				{
					ProcessStartInfo psi = new ProcessStartInfo(editorPath, "\"" + filePath + "\"");
					psi.UseShellExecute = true;
					Process.Start(psi);
				}
				catch(System.Exception e)
				{
					MessageBox.Show(this, "External editor launch failed because: " + Environment.NewLine + Environment.NewLine + e.ToString(),
						"Unable to launch external editor", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			else
			{
				MessageBox.Show(this, "External editor could not be found. " + Environment.NewLine + Environment.NewLine + editorPath,
					"Unable to find external editor", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void saveAndOpenWithMenuItem_Popup(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// The submenu ends with three fixed items (Paint, separator, Browse...), and any items
		/// before them are editor entries from an earlier popup. They are collected first and then
		/// removed so removal does not shift the loop's indexes. One item per stored editor is then
		/// inserted at the top, keeping the stored most-recent-first order.
		/// </summary>
		private void optionsContextMenu_Popup(object sender, System.EventArgs e)
		{
			ArrayList oldItems = new ArrayList();
			int editorCount = this.saveAndOpenWithMenuItem.MenuItems.Count - 3;
			if(editorCount > 0)
			{
				for(int i = 0; i < editorCount; i++)
				{
					oldItems.Add(this.saveAndOpenWithMenuItem.MenuItems[i]);
				}
				foreach(MenuItem oldItem in oldItems)
				{
					this.saveAndOpenWithMenuItem.MenuItems.Remove(oldItem);
				}
			}

			int index = 0;
			foreach(string editor in SaveSettings.GetSaveSettings().SelectedEditors ?? new string[0])
			{
				MenuItem editorItem = new MenuItem(editor, new System.EventHandler(this.openEditorMenuItem_Click));
				this.saveAndOpenWithMenuItem.MenuItems.Add(index, editorItem);
				index++;
			}
		}

		private void openEditorMenuItem_Click(object sender, System.EventArgs e)
		{
			string dest = this.save();
			if(!this.cancelSave)
			{
				// The item's text is the editor path itself, as set when the menu was built.
				string editorPath = ((MenuItem)sender).Text;
				launchEditor(editorPath, dest);
				this.saveSettings(editorPath);
				this.Close();
			}
		}

		private void SaveForm_Activated(object sender, System.EventArgs e)
		{
			PrintScreen.UpAlt();
		}
	}
}
