/*
 * Provides a resizable, partly see-through window whose magenta panel marks a screen area to
 * capture, saving the captured area to a file or putting it back on the clipboard. The form joins
 * the Win32 clipboard viewer chain when it loads and leaves it on disposal. A capture request sets
 * myRequest and saveAsFile and then calls PrintScreen. The next WM_DRAWCLIPBOARD makes
 * saveSelection read a bitmap from the clipboard, crop it to the panel's screen rectangle, and
 * either show a SaveForm or copy the crop back. Text boxes, keyboard shortcuts and FitActiveWindow
 * move and resize the window so that the panel interior matches the wanted area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Hotkeys;

namespace Screenshots
{
	/// <summary>
	/// Because TransparencyKey and the panel's BackColor are both magenta, the panel's interior is
	/// see-through and shows the screen content that will be cropped.
	/// </summary>
	public  class SelectionForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox widthTextBox;
		private System.Windows.Forms.TextBox heightTextBox;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button copyButton;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox xTextBox;
		private System.Windows.Forms.TextBox yTextBox;
		private System.Windows.Forms.CheckBox gridCheckBox;
    private System.ComponentModel.IContainer components;

    //Klipbordets hantering
    //*****************************//
    private IntPtr nextClipboardViewer;
		/// <summary>
		/// Win32 clipboard-chain calls: SetClipboardViewer returns the next viewer's handle, which
		/// WndProc must pass messages on to and which Dispose uses to unlink this window.
		/// </summary>
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		protected static extern int SetClipboardViewer(int hWndNewViewer);
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern bool ChangeClipboardChain(IntPtr hWndRemove,IntPtr hWndNewNext);
		[DllImport("user32.dll",CharSet=CharSet.Auto)]
		public static extern int SendMessage(IntPtr hwnd ,int wMsg,IntPtr wParam,IntPtr lParam );
    //*****************************//
    [DllImport("user32.dll")]
    public static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);

    //*****************************//



    private bool myRequest = false;
		/// <summary>
		/// saveAsFile picks what saveSelection does with the crop: true shows the save dialog,
		/// false puts the crop on the clipboard. myRequest marks that the next clipboard bitmap
		/// comes from this form's own capture; other clipboard changes are logged and ignored.
		/// </summary>
		private bool saveAsFile = true;
		/// <summary>
		/// These flags record whether Escape or Enter was pressed while this form had focus, so
		/// that releasing a key pressed elsewhere does not close the form or save.
		/// </summary>
		private bool escWentDownOnThisForm = false;
		private bool enterWentDownOnThisForm = false;
		/// <summary>
		/// Holds the clipboard contents from before a save-to-file capture, so saveSelection can
		/// put them back once the bitmap has been taken.
		/// </summary>
		private IDataObject previousClipboardContent = null;
    /// <summary>
    /// Non-null only while the save dialog is open, which lets RestoreAndBringToFront bring that
    /// dialog forward instead of this form.
    /// </summary>
    private SaveForm saveForm = null;

    /// <summary>
    /// Field order matches the Win32 RECT layout that GetWindowRect fills in.
    /// </summary>
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public SelectionForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
    }

    /// <summary>
    /// With hidden set, the form is shown minimized and outside the taskbar, which still creates
    /// its handle and runs Load, so it joins the clipboard chain without showing a selection frame.
    /// </summary>
    public SelectionForm( bool hidden )
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      if( hidden )
      {
        this.TopMost = false;
        this.ShowInTaskbar = false;
        this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        this.Show();
      }
      else
      {
        this.toolTip.SetToolTip( this.saveButton, "Save selection to disk..." );
        this.toolTip.SetToolTip( this.copyButton, "Copy selection to clipboard..." );
      }

		}

		/// <summary>
		/// Unlinks this window from the clipboard chain before disposal. Errors are ignored so that
		/// components are still disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				//När programmet stängs så lämna klippbordets klippbordstacken.
				ChangeClipboardChain(this.Handle,this.nextClipboardViewer);
			}
			catch{}

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( SelectionForm ) );
      this.widthTextBox = new System.Windows.Forms.TextBox();
      this.heightTextBox = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.saveButton = new System.Windows.Forms.Button();
      this.copyButton = new System.Windows.Forms.Button();
      this.toolTip = new System.Windows.Forms.ToolTip( this.components );
      this.gridCheckBox = new System.Windows.Forms.CheckBox();
      this.xTextBox = new System.Windows.Forms.TextBox();
      this.yTextBox = new System.Windows.Forms.TextBox();
      this.buttonPanel = new System.Windows.Forms.Panel();
      this.label1 = new System.Windows.Forms.Label();
      this.panel = new System.Windows.Forms.Panel();
      this.buttonPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // widthTextBox
      // 
      this.widthTextBox.Location = new System.Drawing.Point( 208, 6 );
      this.widthTextBox.Name = "widthTextBox";
      this.widthTextBox.Size = new System.Drawing.Size( 32, 21 );
      this.widthTextBox.TabIndex = 4;
      this.widthTextBox.Text = "";
      this.toolTip.SetToolTip( this.widthTextBox, "Width of selected area." );
      this.widthTextBox.TextChanged += new System.EventHandler( this.widthTextBox_TextChanged );
      // 
      // heightTextBox
      // 
      this.heightTextBox.Location = new System.Drawing.Point( 256, 6 );
      this.heightTextBox.Name = "heightTextBox";
      this.heightTextBox.Size = new System.Drawing.Size( 32, 21 );
      this.heightTextBox.TabIndex = 5;
      this.heightTextBox.Text = "";
      this.toolTip.SetToolTip( this.heightTextBox, "Height of selected area." );
      this.heightTextBox.TextChanged += new System.EventHandler( this.heightTextBox_TextChanged );
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point( 243, 10 );
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size( 10, 17 );
      this.label2.TabIndex = 3;
      this.label2.Text = "x";
      // 
      // saveButton
      // 
      this.saveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.saveButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.saveButton.ImageIndex = 0;
      this.saveButton.Location = new System.Drawing.Point( 4, 4 );
      this.saveButton.Name = "saveButton";
      this.saveButton.Size = new System.Drawing.Size( 48, 23 );
      this.saveButton.TabIndex = 0;
      this.saveButton.Text = "Save";
      this.toolTip.SetToolTip( this.saveButton, "Save selected area to disc. ( Ctrl + S )" );
      this.saveButton.Click += new System.EventHandler( this.saveButton_Click );
      // 
      // copyButton
      // 
      this.copyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.copyButton.Location = new System.Drawing.Point( 56, 4 );
      this.copyButton.Name = "copyButton";
      this.copyButton.Size = new System.Drawing.Size( 48, 23 );
      this.copyButton.TabIndex = 1;
      this.copyButton.Text = "Copy";
      this.toolTip.SetToolTip( this.copyButton, "Copy the selected area to the clipboard. ( Ctrl + C )" );
      this.copyButton.Click += new System.EventHandler( this.copyButton_Click );
      // 
      // gridCheckBox
      // 
      this.gridCheckBox.Checked = true;
      this.gridCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
      this.gridCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.gridCheckBox.Location = new System.Drawing.Point( 300, 8 );
      this.gridCheckBox.Name = "gridCheckBox";
      this.gridCheckBox.Size = new System.Drawing.Size( 48, 20 );
      this.gridCheckBox.TabIndex = 9;
      this.gridCheckBox.Text = "&Grid";
      this.toolTip.SetToolTip( this.gridCheckBox, "Displays a grid overlay." );
      this.gridCheckBox.CheckedChanged += new System.EventHandler( this.gridCheckBox_CheckedChanged );
      // 
      // xTextBox
      // 
      this.xTextBox.Location = new System.Drawing.Point( 112, 6 );
      this.xTextBox.Name = "xTextBox";
      this.xTextBox.Size = new System.Drawing.Size( 32, 21 );
      this.xTextBox.TabIndex = 2;
      this.xTextBox.Text = "";
      this.toolTip.SetToolTip( this.xTextBox, "Left most pixel of selected area." );
      this.xTextBox.TextChanged += new System.EventHandler( this.xTextBox_TextChanged );
      // 
      // yTextBox
      // 
      this.yTextBox.Location = new System.Drawing.Point( 160, 6 );
      this.yTextBox.Name = "yTextBox";
      this.yTextBox.Size = new System.Drawing.Size( 32, 21 );
      this.yTextBox.TabIndex = 3;
      this.yTextBox.Text = "";
      this.toolTip.SetToolTip( this.yTextBox, "Top most pixel of selected area." );
      this.yTextBox.TextChanged += new System.EventHandler( this.yTextBox_TextChanged );
      // 
      // buttonPanel
      // 
      this.buttonPanel.Controls.Add( this.gridCheckBox );
      this.buttonPanel.Controls.Add( this.xTextBox );
      this.buttonPanel.Controls.Add( this.yTextBox );
      this.buttonPanel.Controls.Add( this.label1 );
      this.buttonPanel.Controls.Add( this.widthTextBox );
      this.buttonPanel.Controls.Add( this.copyButton );
      this.buttonPanel.Controls.Add( this.heightTextBox );
      this.buttonPanel.Controls.Add( this.label2 );
      this.buttonPanel.Controls.Add( this.saveButton );
      this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.buttonPanel.Location = new System.Drawing.Point( 0, 0 );
      this.buttonPanel.Name = "buttonPanel";
      this.buttonPanel.Size = new System.Drawing.Size( 536, 32 );
      this.buttonPanel.TabIndex = 7;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point( 148, 10 );
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size( 8, 17 );
      this.label1.TabIndex = 8;
      this.label1.Text = ",";
      // 
      // panel
      // 
      this.panel.BackColor = System.Drawing.Color.Magenta;
      this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel.Location = new System.Drawing.Point( 0, 32 );
      this.panel.Name = "panel";
      this.panel.Size = new System.Drawing.Size( 536, 334 );
      this.panel.TabIndex = 8;
      this.panel.Paint += new System.Windows.Forms.PaintEventHandler( this.panel_Paint );
      // 
      // SelectionForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size( 5, 14 );
      this.ClientSize = new System.Drawing.Size( 536, 366 );
      this.Controls.Add( this.panel );
      this.Controls.Add( this.buttonPanel );
      this.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)( 0 )) );
      this.HelpButton = true;
      this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
      this.KeyPreview = true;
      this.Name = "SelectionForm";
      this.Text = "Select screen area - Altator Screenshots";
      this.TopMost = true;
      this.TransparencyKey = System.Drawing.Color.Magenta;
      this.KeyDown += new System.Windows.Forms.KeyEventHandler( this.SelectionForm_KeyDown );
      this.Resize += new System.EventHandler( this.SelectionForm_Resize );
      this.Load += new System.EventHandler( this.SelectionForm_Load );
      this.Move += new System.EventHandler( this.SelectionForm_Move );
      this.KeyUp += new System.Windows.Forms.KeyEventHandler( this.SelectionForm_KeyUp );
      this.buttonPanel.ResumeLayout( false );
      this.ResumeLayout( false );

    }
		#endregion

		private void SelectionForm_Resize(object sender, System.EventArgs e)
		{
			setSize();
		}

		/// <summary>
		/// Writes the panel's client size into the size boxes. This fires their TextChanged
		/// handlers, which set the same size back.
		/// </summary>
		private void setSize()
		{
			this.widthTextBox.Text = this.panel.ClientRectangle.Width.ToString();
			this.heightTextBox.Text = this.panel.ClientRectangle.Height.ToString();
		}

		private void SelectionForm_Load(object sender, System.EventArgs e)
		{

			// Registering here instead of in the constructor ensures the window handle exists.
			this.nextClipboardViewer =  (IntPtr)SetClipboardViewer((int) this.Handle);
			
			if( this.WindowState != FormWindowState.Minimized )
			{
        setSize();
			}

		}

		/// <summary>
		/// Resizes the form so the panel interior becomes the typed width. The border and chrome
		/// difference is kept: if Width is 546 and the panel is 534 wide, delta is 12, so typing
		/// 300 gives Width 312. Values below 95 are ignored, and text that isn't a number is only
		/// logged.
		/// </summary>
		private void widthTextBox_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				int newWidth = int.Parse(this.widthTextBox.Text);
				if( newWidth >= 95 )
				{
					int delta = this.Width - this.panel.ClientRectangle.Width;
					this.Width = delta + newWidth;
				}
			}
			catch (Exception exp)
			{
				System.Console.WriteLine( exp.ToString() );
			}
		}

		/// <summary>
		/// Works like the width handler, but any height of zero or more is accepted.
		/// </summary>
		private void heightTextBox_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				int newHeight = int.Parse(this.heightTextBox.Text);
				if( newHeight >= 0 )
				{
					int delta = this.Height - this.panel.ClientRectangle.Height;
					this.Height = delta + newHeight;
				}
			}
			catch (Exception exp)
			{
				System.Console.WriteLine( exp.ToString() );
			}
		}

		/// <summary>
		/// Escape and Enter act only if KeyDown saw them on this form. Ctrl+S, Ctrl+C and Enter
		/// return early. Otherwise the arrow keys move or resize the form: Alt moves it, Ctrl
		/// enlarges it and Ctrl+Alt shrinks it. Adding Shift makes the step 10 pixels instead of 1.
		/// </summary>
		private void SelectionForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if( e.KeyCode == Keys.Escape && escWentDownOnThisForm )
			{
				escWentDownOnThisForm = false;
				this.Close();
				return;
			}		
			
			if( ( e.KeyCode == Keys.S && e.Modifiers == Keys.Control ) || 
				( e.KeyCode == Keys.Enter && enterWentDownOnThisForm ) )
			{
				enterWentDownOnThisForm = false;
				saveButton_Click(sender, e );
				return;
			}

			if( e.KeyCode == Keys.C && e.Modifiers == Keys.Control )
			{
				copyButton_Click(sender, e );
				return;
			}

			// For example, Ctrl+Shift+Left matches the enlarge-left case with offset 10, moving
			// the left edge 10 pixels out and adding 10 to Width.
			int offset = 1;
			
			if( e.Modifiers == ( Keys.Shift | Keys.Control) ||
				e.Modifiers == ( Keys.Alt | Keys.Shift) ||
				e.Modifiers == ( Keys.Alt | Keys.Shift | Keys.Control) )
			{
				offset = 10;
			}

			if( e.KeyCode == Keys.Left )
				if( e.Modifiers == Keys.Alt ||
					e.Modifiers == ( Keys.Alt | Keys.Shift) )
			{
				// Move
				this.Left -= offset;
			}

			if( e.KeyCode == Keys.Right )
				if( e.Modifiers == Keys.Alt ||
					e.Modifiers == ( Keys.Alt | Keys.Shift) )
				{
					// Move
					this.Left += offset;
				}

			if( e.KeyCode == Keys.Up )
				if( e.Modifiers == Keys.Alt ||
					e.Modifiers == ( Keys.Alt | Keys.Shift) )
				{
					// Move
				this.Top -= offset;
				}

			if( e.KeyCode == Keys.Down )
				if( e.Modifiers == Keys.Alt ||
					e.Modifiers == ( Keys.Alt | Keys.Shift) )
					{
						// Move
					this.Top += offset;
					}

			// When enlarging toward the left or top, the form moves by the offset and grows by the
			// same amount, so the opposite edge stays in place.
			if( e.KeyCode == Keys.Left )
				if( e.Modifiers == Keys.Control ||
					e.Modifiers == ( Keys.Control | Keys.Shift) )
			{
				// Enlarge left
				this.Left -= offset;
				this.Width += offset;
			}
			
			if( e.KeyCode == Keys.Right )
				if( e.Modifiers == Keys.Control ||
				   e.Modifiers == ( Keys.Control | Keys.Shift) )
			{
				// Enlarge right
				this.Width += offset;
			}

			if( e.KeyCode == Keys.Up )
				if( e.Modifiers == Keys.Control ||
					e.Modifiers == ( Keys.Control | Keys.Shift) )
			{
				// Enlarge up
				this.Top -= offset;
				this.Height += offset;
			}

			if( e.KeyCode == Keys.Down )
				if( e.Modifiers == Keys.Control ||
					e.Modifiers == ( Keys.Control | Keys.Shift) )
			{
				// Enlarge down
				this.Height += offset;
			}

			// Shrinking toward the left only reduces Width, so the right edge moves in. Shrinking
			// toward the right also moves Left, so the left edge moves in.
			if( e.KeyCode == Keys.Left )
				if( e.Modifiers == (Keys.Control | Keys.Alt) ||
					e.Modifiers == (Keys.Control | Keys.Alt | Keys.Shift) )
			{
				// Narrow left
				this.Width -= offset;
			}

			if( e.KeyCode == Keys.Right )
				if( e.Modifiers == ( Keys.Control | Keys.Alt ) ||
					e.Modifiers == ( Keys.Control | Keys.Alt | Keys.Shift ) )
				{
					// Narrow right
					this.Left += offset;
					this.Width -= offset;
				}

			if( e.KeyCode == Keys.Up )
				if( e.Modifiers == ( Keys.Control | Keys.Alt) ||
					e.Modifiers == ( Keys.Control | Keys.Alt | Keys.Shift ) )
				{
					// Narrow up
					this.Height -= offset;
				}

			if( e.KeyCode == Keys.Down )
				if( e.Modifiers == ( Keys.Control | Keys.Alt ) ||
					e.Modifiers == ( Keys.Control | Keys.Alt | Keys.Shift ) )
				{
					// Narrow down
					this.Top += offset;
					this.Height -= offset;
				}
			
		}

		/// <summary>
		/// The clipboard is saved before the capture so saveSelection can restore it. myRequest is
		/// set before the panel is refreshed, so panel_Paint skips the grid and the grid does not
		/// appear in the captured image.
		/// </summary>
		private void saveButton_Click(object sender, System.EventArgs e)
		{
			previousClipboardContent = Clipboard.GetDataObject();
			this.saveAsFile = true; // Save as file
			this.myRequest = true;
			if( this.gridCheckBox.Checked )
			{
				this.panel.Refresh();
      }
			PrintScreen.FullPrintScreen();
		}

    /// <summary>
    /// Unlike the button path, the grid is not refreshed away here.
    /// </summary>
    public void FullScreenshot()
    {
			previousClipboardContent = Clipboard.GetDataObject();
			this.saveAsFile = true; // Save as file
			this.myRequest = true;
			PrintScreen.FullPrintScreen();
    }

    public void WindowsScreenshot()
    {
			previousClipboardContent = Clipboard.GetDataObject();
			this.saveAsFile = true; // Save as file
			this.myRequest = true;
			PrintScreen.WindowPrintScreen();
    }

    /// <summary>
    /// In visible mode, brings the open save dialog or this form to the front. In hidden mode, a
    /// hidden form with no dialog open is closed.
    /// </summary>
    public void RestoreAndBringToFront()
    {
      if( this.ShowInTaskbar )
      {
        if (this.saveForm != null && !this.saveForm.IsDisposed )
        {
          Window.RestoreAndBringToFront(this.saveForm.Handle.ToInt32());
        }
        else
        {
          Window.RestoreAndBringToFront(this.Handle.ToInt32());
        }
      }
      else
      {
        if (this.saveForm != null && !this.saveForm.IsDisposed )
        {
          Window.RestoreAndBringToFront(this.saveForm.Handle.ToInt32());
        }
        else
        {
          this.Close();
        }
			}
    }

	  public void SaveSelectedArea()
      {
        this.saveButton_Click(this, new System.EventArgs());
      }

	  public void CopySelectedArea()
	  {
		this.copyButton_Click(this, new System.EventArgs());
	  }

    /// <summary>
    /// Works only in visible mode and ignores this form's own handle. It places the panel interior
    /// at the target window's top-left corner, then sizes it to the target's width and height with
    /// the same chrome delta that the size text boxes use.
    /// </summary>
    public void FitActiveWindow(int handle)
    {
			if( this.ShowInTaskbar ) // All
			{
				if( handle != this.Handle.ToInt32() )
				{
					RECT region = new RECT();
					GetWindowRect(new System.IntPtr(handle), ref region);
					setScreenPoint(new Point(region.left, region.top));
					int newWidth = region.right - region.left;
					int newHeight = region.bottom - region.top;

					// make panel this wide
					int delta = this.Width - this.panel.ClientRectangle.Width;
					this.Width = delta + newWidth;

					// and  this tall
					delta = this.Height - this.panel.ClientRectangle.Height;
					this.Height = delta + newHeight;

				}		
			}
    }

		/// <summary>
		/// Standard clipboard-viewer handling. WM_DRAWCLIPBOARD triggers saveSelection and is
		/// passed on to the next viewer. WM_CHANGECBCHAIN either replaces the stored next viewer,
		/// when that is the window leaving, or is passed on down the chain.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			//Inne i programmet finns funktioner för att på olika sätt ta och läsa av klippbordet.<br>
  
			switch(m.Msg)
			{
				case 0x0308: // WM_DRAWCLIPBOARD
					//Ligger i botten av stacken.
					//När någonting skickas till klippbordet upptäcker vi det här tack vare det vi lämnat kvar i klipbordstacken.
					saveSelection();
					//Skickar vidare W_P-U_T_C-L till nästa klippbordsvakt.
					SendMessage(this.nextClipboardViewer,m.Msg,m.WParam,m.LParam);
					break;
				case 0x030D: // WM_CHANGECBCHAIN
					//När formuläret lämnar klippbordstacken skickas det här meddelandet.
					//Man kollar om formuläret finns i botten av stacken.
					if(m.WParam==this.nextClipboardViewer)
					{
						//Och ersätter klippbordsstackvakten med den som formuläret har bakom sig.
						this.nextClipboardViewer=m.LParam;
					}
					else
					{
						//Här kommer meddelanden som inte vi finner intresseanta att hamna.
						SendMessage(this.nextClipboardViewer,m.Msg,m.WParam,m.LParam);
					}
				break;
				default:
					base.WndProc(ref m);
				break;
			}
		}

		/// <summary>
		/// Runs on every clipboard change but acts only on a bitmap while myRequest is set.
		/// myRequest is cleared before the refresh so that the grid is drawn again. Any exception
		/// is shown in a message box.
		/// </summary>
		private void saveSelection()
		{
			try
			{
				//For synchronisation and fetch it from the clipboard.
				Application.DoEvents();
				IDataObject iData= Clipboard.GetDataObject();
				System.Console.WriteLine("Stuff arives at the clipboard. My request {0}", this.myRequest);

				foreach( string availableFormat in iData.GetFormats() )
				{
					System.Console.WriteLine("     Available format: {0}", availableFormat);
				}

				{
					if(iData.GetDataPresent(DataFormats.Bitmap) && this.myRequest)
					{
						this.myRequest = false;
						if( this.gridCheckBox.Checked )
						{
							this.panel.Refresh();
						}

						Bitmap bmp =(Bitmap)iData.GetData(DataFormats.Bitmap);

            Bitmap imageToSave = null;
            // The crop source is the panel interior in screen coordinates, the same point that
            // getScreenPoint gives. It lines up when the bitmap's pixel (0,0) is the screen's
            // top-left corner. A minimized form has no selection frame, so it uses the whole
            // bitmap.
            if( this.WindowState != FormWindowState.Minimized )
            {
              imageToSave = new Bitmap( bmp, this.panel.ClientRectangle.Size);
              System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(imageToSave);
              g.DrawImage( bmp,
                new Rectangle(new Point(0,0),this.panel.ClientRectangle.Size),
                new Rectangle( this.PointToScreen(
                                  new Point( this.panel.ClientRectangle.Location.X + this.panel.Location.X + 2,
                                             this.panel.ClientRectangle.Location.Y + this.panel.Location.Y + 2 ) ),
                this.panel.ClientRectangle.Size), GraphicsUnit.Pixel );
              g.Dispose();
            }
            else
            {
              imageToSave = bmp;
            }

						if( this.saveAsFile )
						{
              // Every format of the earlier clipboard data is copied into a new DataObject and set
              // back on the clipboard. That write is itself a clipboard change, but myRequest is
              // already false, so it is ignored.
              if( previousClipboardContent != null )
              {
								IDataObject cbData = new DataObject();
								foreach( string format in previousClipboardContent.GetFormats() )
								{
									cbData.SetData(format, previousClipboardContent.GetData(format));
								}

                Clipboard.SetDataObject( cbData, true);

                previousClipboardContent = null;
              }

              System.Console.WriteLine("Stuff is going to be saved");
              // The dialog is modal, so the image and the dialog are disposed only after the user
              // closes it. In hidden mode the form then closes itself.
              this.saveForm = new SaveForm();
              this.saveForm.Image = imageToSave;
              this.saveForm.ShowDialog(this);
              this.saveForm.Dispose();
              imageToSave.Dispose();
              this.saveForm = null;

							if( this.WindowState == FormWindowState.Minimized )
							{
								this.Close();
							}
						}
						else
						{
							Clipboard.SetDataObject( imageToSave, true);
						}

					}
					else
					{
						System.Console.WriteLine("Clipboard data is not bitmap");
					}
				}
			}
			catch( System.Exception exp )
			{
				MessageBox.Show( exp.ToString() );
			}
		}

		/// <summary>
		/// Unlike saving, the previous clipboard contents are not kept, because the crop replaces
		/// them.
		/// </summary>
		private void copyButton_Click(object sender, System.EventArgs e)
		{
			this.saveAsFile = false; // Copy to clipboard
			this.myRequest = true;
			if( this.gridCheckBox.Checked )
			{
				this.panel.Refresh();
			}
			PrintScreen.FullPrintScreen();

		}

		/// <summary>
		/// Keeps the position boxes in step with the panel interior. If the client area goes above
		/// the top of the screen, the buttons move to the bottom and the form moves down by their
		/// height. For example, with a 32-pixel bar at client y -10, Top grows by 32. When the
		/// client top reaches y 40 or more, the buttons dock at the top again.
		/// </summary>
		private void SelectionForm_Move(object sender, System.EventArgs e)
		{
			Point screenPoint = getScreenPoint();
			this.xTextBox.Text = screenPoint.X.ToString();
			this.yTextBox.Text = screenPoint.Y.ToString();

			if( this.WindowState != FormWindowState.Minimized )
			{

				if( this.buttonPanel.Dock == DockStyle.Top )
				{
					if( this.PointToScreen( new Point(0,0) ).Y < 0 )
					{
						this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
						this.Top += this.buttonPanel.Height;
					}
				}

				if( this.buttonPanel.Dock == DockStyle.Bottom )
				{
					if( this.PointToScreen( new Point(0,0) ).Y >= 40 )
					{
						this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Top;
						this.Top -= this.buttonPanel.Height;
					}
				}
									
			}


		}

		/// <summary>
		/// Gives the screen position of the panel interior. The added 2 is the offset the capture
		/// crop also uses.
		/// </summary>
		private Point getScreenPoint()
		{
			return this.PointToScreen(
				new Point( this.panel.ClientRectangle.Location.X + this.panel.Location.X + 2,
					this.panel.ClientRectangle.Location.Y + this.panel.Location.Y + 2 ) );
		} 

		/// <summary>
		/// Moves the form so the panel interior lands on the given point. If Left is 100 and the
		/// interior is at screen x 106, borderWidth is 6, so a target x of 300 sets Left to 294.
		/// </summary>
		private void setScreenPoint( Point point )
		{
			Point currentPoint = getScreenPoint();
			int borderWidth = currentPoint.X - this.Left;
			int borderHeight = currentPoint.Y - this.Top;
			this.Left = point.X - borderWidth;
			this.Top = point.Y - borderHeight;
		}

		/// <summary>
		/// Both boxes must parse, so an empty yTextBox makes this throw and only log. Accepted x
		/// values range from 0 to the screen width minus 3.
		/// </summary>
		private void xTextBox_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				int newX = int.Parse(this.xTextBox.Text);
				int y = int.Parse(this.yTextBox.Text);

				if( newX < Screen.FromControl(this).Bounds.Width -2 && newX >= 0 )
				{
					setScreenPoint( new Point(newX, y ) );
				}
			}
			catch( Exception exp )
			{
				System.Console.WriteLine( exp.ToString() );
			}
		}

		private void yTextBox_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				int x = int.Parse(this.xTextBox.Text);
				int newY = int.Parse(this.yTextBox.Text);

				if( newY < Screen.FromControl(this).Bounds.Height -2 && newY >= 0 )
				{
					setScreenPoint( new Point(x, newY ) );
				}
			}
			catch( Exception exp )
			{
				System.Console.WriteLine( exp.ToString() );
			}

		}

		/// <summary>
		/// The grid is drawn only while no capture is pending. Dashed red lines mark the panel's
		/// centre, and dotted blue lines are spaced every 50 pixels: a 120-pixel-wide panel gets
		/// vertical lines at 50 and 100 and a centre line at 60.
		/// </summary>
		private void panel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if( this.gridCheckBox.Checked && ! this.myRequest )
			{
				Application.DoEvents();
				int hMiddle = this.panel.ClientRectangle.Width / 2;
				int vMiddle = this.panel.ClientRectangle.Height / 2;

				Pen gridPen = new Pen(System.Drawing.Brushes.Red, 1);
				gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				e.Graphics.DrawLine(gridPen, new Point(hMiddle, 0), new Point(hMiddle, this.panel.ClientRectangle.Height) );
        e.Graphics.DrawLine(gridPen, new Point(0, vMiddle), new Point(this.panel.ClientRectangle.Width, vMiddle) );

        gridPen.Color = System.Drawing.Color.Blue;
        gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

        for(int h = 50; h < this.panel.ClientRectangle.Width; h += 50 )
        {
          e.Graphics.DrawLine(gridPen, new Point(h, 0), new Point(h, this.panel.ClientRectangle.Height) );
        }

        for(int v = 50; v < this.panel.ClientRectangle.Height; v += 50 )
        {
          e.Graphics.DrawLine(gridPen, new Point(0, v), new Point(this.panel.ClientRectangle.Width, v) );
        }
        gridPen.Dispose();
			}
		}

		private void gridCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.panel.Refresh();			
		}

		/// <summary>
		/// Both flags are cleared on every key press, so only the latest key counts. Ctrl+S also
		/// sets the Enter flag.
		/// </summary>
		private void SelectionForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.escWentDownOnThisForm = false;
			this.enterWentDownOnThisForm = false;

			if( e.KeyCode == Keys.Escape )
			{
				this.escWentDownOnThisForm = true;
			}
			else
				if( ( e.KeyCode == Keys.S && e.Modifiers == Keys.Control ) || 
					e.KeyCode == Keys.Enter )
			{
				this.enterWentDownOnThisForm = true;
			}
		}

	}
}
