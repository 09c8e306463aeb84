/*
 * Shows console output in a docked, multiline text box. The constructor installs a writer as the
 * process-wide Console.Out and subscribes to its write and write-line events, which lead to
 * updateConsoleOutput. That method appends the text, trims the box to its last 80 lines once it
 * passes 100, and scrolls to the end. Dispose puts back the writer Console.Out held when the view
 * was created.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Hotkeys.Tools.Builder
{
	public class ConsoleView : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.TextBox outputTextBox;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Captured by the field initializer, which runs before the constructor body replaces
        /// Console.Out, so this is the earlier writer and not this view's own.
        /// </summary>
        private System.IO.TextWriter previousConsoleOut = Console.Out;

        public ConsoleView()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            ConsoleWriter writer = new ConsoleWriter();
            writer.OnConsoleWrite += new ConsoleWriteEvent(writer_OnConsoleWrite);
            writer.OnConsoleWriteLine += new ConsoleWriteLineEvent(writer_OnConsoleWriteLine);
            // Replaces the process-wide Console.Out, so the most recently created view receives
            // all later console output until it is disposed.
            Console.SetOut(writer);
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
				// The console goes back to the writer it had before this view took it.
				Console.SetOut(previousConsoleOut);
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
        
		private void InitializeComponent()
		{
            this.outputTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // outputTextBox
            // 
            this.outputTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.outputTextBox.Location = new System.Drawing.Point(0, 0);
            this.outputTextBox.Multiline = true;
            this.outputTextBox.Name = "outputTextBox";
            this.outputTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.outputTextBox.Size = new System.Drawing.Size(520, 216);
            this.outputTextBox.TabIndex = 0;
            this.outputTextBox.Text = "";
            this.outputTextBox.WordWrap = false;
            // 
            // ConsoleView
            // 
            this.Controls.Add(this.outputTextBox);
            this.Name = "ConsoleView";
            this.Size = new System.Drawing.Size(520, 216);
            this.Load += new System.EventHandler(this.ConsoleView_Load);
            this.ResumeLayout(false);

		}
        
		#endregion

        private void writer_OnConsoleWrite(string text)
        {
            updateConsoleOutput(text, false);
        }        

        private void writer_OnConsoleWriteLine(string text)
        {
            updateConsoleOutput(text, true);
        }
        private void updateConsoleOutput(string text, bool includeNewLine)
        {
            // Write-line adds the platform newline after the text; plain write does not, so the
            // next text continues on the same last line.
            if (includeNewLine)
                outputTextBox.Text = outputTextBox.Text + text + Environment.NewLine;
            else
                outputTextBox.Text += text;

            // Example: an append that leaves 101 lines keeps the last 80 (zero-based 21 to 100),
            // so 20 more lines can arrive before the next trim.
            if (outputTextBox.Lines.Length > 100)
            {
                string[] shortArray = new string[80];
                Array.Copy(outputTextBox.Lines, outputTextBox.Lines.Length - 80, shortArray, 0, 80);
                outputTextBox.Lines = shortArray;
            }

            // A zero-length selection at the very end, scrolled into view, keeps the newest output
            // visible.
            outputTextBox.SelectionStart = outputTextBox.Text.Length;
            outputTextBox.SelectionLength = 0;
            outputTextBox.ScrollToCaret();
        }

        private void ConsoleView_Load(object sender, System.EventArgs e)
        {

	
        }
    }
}
