/*
 * Edits one script file in a syntax-highlighting control: assigning Filename loads the file, and
 * Persist writes it back. The control's CharAdded and TextDeleted events mark the text unsaved,
 * raise OnChange and restart a 2000 ms timer whose tick calls Persist, so saving waits until
 * typing pauses; validation of the control also saves. Persist raises OnBeforePersist, overwrites
 * the file, then stores the caret position and the file's write time in a settings file beside the
 * script. The next load restores that caret position only if the write time still matches. Menu
 * items and other callers run editor verbs through CanExecuteVerb and ExecuteVerb, which map
 * clipboard, undo and selection commands onto the control and add line commenting and indentation.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using Scintilla;
using Scintilla.Enums ;
using Scintilla.Structures;
using Scintilla.Configuration;

using HotKeysLib;

namespace Hotkeys.Tools.Builder
{
	public class ScriptEditor : System.Windows.Forms.UserControl, IEditor
    {
		/// <summary>
		/// These four verbs are the ones this editor adds beyond the shared EditorVerb set;
		/// GetVerbImage, CanExecuteVerb and ExecuteVerb pick them out by comparing with these
		/// fields.
		/// </summary>
		public static readonly EditorVerb CommentSelection = new EditorVerb("CommentSelection", "CommentSelection",  "Comment out the selected lines.");
		public static readonly EditorVerb UncommentSelection = new EditorVerb("UncommentSelection", "UncommentSelection", "Uncomment out the selected lines.");

        public static readonly EditorVerb IncreaseLineIndent = new EditorVerb("IncreaseLineIndent", "IncreaseLineIndent", "Increase Indent");
        public static readonly EditorVerb DecreaseLineIndent = new EditorVerb("DecreaseLineIndent", "DecreaseLineIndent", "Decrease Indent");

        /// <summary>
        /// Static, so the list built on the first read of CustomVerbs is shared by every
        /// ScriptEditor instance.
        /// </summary>
        private static ArrayList customVerbs = null;

        /// <summary>
        /// Saved as the script's side settings file. persistFileSettings fills only SelectionStart
        /// and the write time, and openFileSettings reads back only those two; the undo, redo and
        /// length members keep their defaults.
        /// </summary>
        [Serializable()]
        private class ScriptEditorSettings
        {
            public ArrayList UndoList
            {
                get { return undoList; }
                set { undoList = value; }
            }
            public Stack RedoStack
            {
                get { return redoStack; }
                set { redoStack = value; }
            }
            public int SelectionStart
            {
                get { return selectionStart; }
                set { selectionStart = value; }
            }
            public int SelectionLength
            {
                get { return selectionLength; }
                set { selectionLength = value; }
            }
            public DateTime FileLastModifiedDateTime
            {
                get { return fileLastModifiedDateTime; }
                set { fileLastModifiedDateTime = value; }
            }

            private ArrayList undoList = new ArrayList();
            private Stack redoStack = new Stack();
            private int selectionStart = 0;
            private int selectionLength = 0;
            /// <summary>
            /// Read and written directly through this field, not the property, by
            /// persistFileSettings and openFileSettings.
            /// </summary>
            public DateTime fileLastModifiedDateTime = DateTime.Now;
        }

		#region Events
		/// <summary>
		/// Each event starts with an empty delegate, so it can be raised without a null check even
		/// when nobody has subscribed.
		/// </summary>
		public event EventHandler OnChange = delegate {};
        public event EventHandler OnBeforePersist = delegate { };
		public event EventHandler OnPersist = delegate {};
		#endregion
        #region Public Properties
		public string Filename
		{
			get {return scriptFilename;}
			// The editor is cleared first, so a missing file leaves it empty. A read failure is
			// logged to the console and leaves the editor without a file, so nothing is saved over it.
			set
			{
				// Set before loading because openFileSettings reads the path back through the
				// Filename getter.
				scriptFilename = value;

				syntaxHighlightingTextBox.Text = "";

				if (File.Exists(scriptFilename))
				{
					StreamReader sr = null;
					try
					{
						sr = new StreamReader(scriptFilename);

						syntaxHighlightingTextBox.Text = sr.ReadToEnd();
						// Must follow the text load, since restoring SelectionStart needs the text
						// already in the control.
						openFileSettings();                        

						// Marking freshly loaded text as unsaved means the next Persist call
						// writes it back and refreshes the settings file.
						hasUnpersistedChanges = true;
					}
					catch(Exception e) 
					{
						Console.WriteLine("The script editor failed to open the request file because: " + e.Message);
						scriptFilename = "";
					}
					finally 
					{
						if (sr != null)
							sr.Close();
					}
				}
			}
		}
        public bool HasUnpersistedChanges
        {
            // Reading this saves first, so after a successful save it returns false; it stays true
            // when no file name is set or the write threw an IOException.
            get
            {
                Persist();
                return hasUnpersistedChanges;
            }
        }
        public PropertyGrid PropertyGrid
        {
            get { return propertyGrid; }
            // Each assignment subscribes both grid handlers to the new grid; both handlers have
            // empty bodies.
            set
            {
                this.propertyGrid = value;
                propertyGrid.SelectedObjectsChanged += new EventHandler(propertyGrid_SelectedObjectsChanged);
                propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
            }
        }
        public IList CustomVerbs
        {
            get
            {
                // Built on first use in the order decrease, increase, comment, uncomment.
                if (customVerbs == null)
                {
                    customVerbs = new ArrayList(4);
                    customVerbs.Add(ScriptEditor.DecreaseLineIndent);
                    customVerbs.Add(ScriptEditor.IncreaseLineIndent);
                    customVerbs.Add(ScriptEditor.CommentSelection);
                    customVerbs.Add(ScriptEditor.UncommentSelection);
                }
                return customVerbs;
            }
        }

		#endregion

        #region Public Methods
        public void SelectText(int line, int startColumn, int endColumn)
        {
            int documentLine = syntaxHighlightingTextBox.PositionFromLine(line-1) - 1;
            int selectionStart = documentLine + startColumn;
            int selectionEnd = documentLine + endColumn;

            syntaxHighlightingTextBox.SetSel(selectionStart, selectionEnd);
            syntaxHighlightingTextBox.EnsureVisible(line);
        }
        public void SelectLine(int line)
        {
            // Selects from the start of the 1-based line to its start plus length minus 1: a line
            // at position 40 with length 12 gives 40 to 51.
            int documentLine = syntaxHighlightingTextBox.PositionFromLine(line-1) - 1;
            int selectionStart = documentLine + 1;
            int selectionEnd = documentLine + syntaxHighlightingTextBox.LineLength(line-1);

            syntaxHighlightingTextBox.SetSel(selectionStart, selectionEnd);
            syntaxHighlightingTextBox.EnsureVisible(line);
        }

        public Image GetVerbImage(EditorVerb verb)
        {
            // Each custom verb has a fixed image position from 0 to 3; any other verb gets null.
            if (verb == ScriptEditor.IncreaseLineIndent)
                return imageList.Images[0];
            if (verb == ScriptEditor.DecreaseLineIndent)
                return imageList.Images[1];
            if (verb == ScriptEditor.CommentSelection )
                return imageList.Images[2];
            if (verb == ScriptEditor.UncommentSelection )
                return imageList.Images[3];

            return null;
        }
        public bool CanExecuteVerb(EditorVerb verb)
        {
            // Copy, Cut and Delete need a non-empty selection. FindAndReplace is never offered,
            // while SelectAll and the four custom verbs always are. Any verb not listed returns
            // false.
            if (verb == EditorVerb.Copy)
                return (syntaxHighlightingTextBox.SelTextSize>0);
            if (verb == EditorVerb.Cut)
                return (syntaxHighlightingTextBox.SelTextSize>0);
            if (verb == EditorVerb.Delete)
                return (syntaxHighlightingTextBox.SelTextSize>0);
            if (verb == EditorVerb.FindAndReplace)
                return false;
            if (verb == EditorVerb.Paste)
            {
                IDataObject clipObject = Clipboard.GetDataObject(); 
                // Mono gives null for an empty clipboard.
                return clipObject != null && clipObject.GetDataPresent(DataFormats.Text);
            }
            if (verb == EditorVerb.Redo)
                return syntaxHighlightingTextBox.CanRedo;
            if (verb == EditorVerb.SelectAll)
                return true;
            if (verb == EditorVerb.Undo)
                return syntaxHighlightingTextBox.CanUndo;
            if (verb == ScriptEditor.CommentSelection || 
                verb == ScriptEditor.UncommentSelection || 
                verb == ScriptEditor.IncreaseLineIndent ||
                verb == ScriptEditor.DecreaseLineIndent)
                return true;

            return false;
        }
        public void ExecuteVerb(EditorVerb verb)
        {
            // The checks are separate ifs with no else, so only the branch that matches the verb
            // does anything; FindAndReplace returns at once and does nothing.
            if (verb == EditorVerb.Copy)
                syntaxHighlightingTextBox.Copy();
            if (verb == EditorVerb.Cut)
                syntaxHighlightingTextBox.Cut();
            if (verb == EditorVerb.Delete)
                syntaxHighlightingTextBox.Clear();
            if (verb == EditorVerb.FindAndReplace)
                return;
            if (verb == EditorVerb.Paste)
                syntaxHighlightingTextBox.Paste();
            if (verb == EditorVerb.Redo)
                syntaxHighlightingTextBox.Redo();
            if (verb == EditorVerb.SelectAll)
                syntaxHighlightingTextBox.SelectAll();
            if (verb == EditorVerb.Undo)
                syntaxHighlightingTextBox.Undo();
            
            if (verb == ScriptEditor.CommentSelection)
            {
                // Every line the selection touches is commented, including a last line that the
                // selection reaches only at its first position.
                int firstLine = syntaxHighlightingTextBox.LineFromPosition(syntaxHighlightingTextBox.SelectionStart);
                int lastLine = syntaxHighlightingTextBox.LineFromPosition(syntaxHighlightingTextBox.SelectionEnd);
                
                for (int i = firstLine; i <= lastLine; i++)
                {
                    // Each insert shifts later text by two characters, so each line's start is
                    // looked up again inside the loop instead of being computed once beforehand.
                    int insertPosition = syntaxHighlightingTextBox.PositionFromLine(i);
                    syntaxHighlightingTextBox.InsertText(insertPosition, "//");
                }

                // Reselects the whole block of commented lines so that a following verb acts on
                // the same lines.
                int selectionStart = syntaxHighlightingTextBox.PositionFromLine(firstLine);
                int selectionEnd = syntaxHighlightingTextBox.PositionFromLine(lastLine) + 
                    syntaxHighlightingTextBox.LineLength(lastLine) - 1;

                syntaxHighlightingTextBox.SetSel(selectionStart, selectionEnd);
            }

            if (verb == ScriptEditor.UncommentSelection)
            {
                int firstLine = syntaxHighlightingTextBox.LineFromPosition(syntaxHighlightingTextBox.SelectionStart);
                int lastLine = syntaxHighlightingTextBox.LineFromPosition(syntaxHighlightingTextBox.SelectionEnd);
                
                // Widening the selection to whole lines makes SelText begin at a line start, where
                // the StartsWith check can find the first line's marker.
                int selectionStart = syntaxHighlightingTextBox.PositionFromLine(firstLine);
                int selectionEnd = syntaxHighlightingTextBox.PositionFromLine(lastLine) + 
                    syntaxHighlightingTextBox.LineLength(lastLine) - 1;

                syntaxHighlightingTextBox.SetSel(selectionStart, selectionEnd);

                string selectionText = syntaxHighlightingTextBox.SelText;
                // Removes "//" only directly after a newline, so a marker behind indentation or in
                // mid-line stays. Example: "//a\r\n//b" becomes "//a\r\nb", and the StartsWith
                // step then gives "a\r\nb".
                selectionText = selectionText.Replace("\n//", "\n");
                if (selectionText.StartsWith("//"))
                    selectionText = selectionText.Substring(2, selectionText.Length-2);
              
                syntaxHighlightingTextBox.ReplaceSel(selectionText);

                // The text is now shorter, so the selection is rebuilt from line numbers, which
                // removing the markers does not change.
                selectionStart = syntaxHighlightingTextBox.PositionFromLine(firstLine);
                selectionEnd = syntaxHighlightingTextBox.PositionFromLine(lastLine) + 
                    syntaxHighlightingTextBox.LineLength(lastLine) - 1;

                syntaxHighlightingTextBox.SetSel(selectionStart, selectionEnd);

            }

            if (verb == ScriptEditor.IncreaseLineIndent)
            {
                int firstLine = syntaxHighlightingTextBox.LineFromPosition(syntaxHighlightingTextBox.SelectionStart);
                int lastLine = syntaxHighlightingTextBox.LineFromPosition(syntaxHighlightingTextBox.SelectionEnd);

                for (int i = firstLine; i <= lastLine; i++)
                {
                    // Each selected line's indentation, as GetLineIndentation reports it, grows by
                    // 1.
                    syntaxHighlightingTextBox.SetLineIndentation(i, syntaxHighlightingTextBox.GetLineIndentation(i) + 1);
                }
            }
            if (verb == ScriptEditor.DecreaseLineIndent)
            {
                int firstLine = syntaxHighlightingTextBox.LineFromPosition(syntaxHighlightingTextBox.SelectionStart);
                int lastLine = syntaxHighlightingTextBox.LineFromPosition(syntaxHighlightingTextBox.SelectionEnd);

                for (int i = firstLine; i <= lastLine; i++)
                {
                    // A line already at 0 is skipped, so indentation never goes below 0.
                    if (syntaxHighlightingTextBox.GetLineIndentation(i) > 0)
                        syntaxHighlightingTextBox.SetLineIndentation(i, syntaxHighlightingTextBox.GetLineIndentation(i) - 1);
                }
            }
        }

        #endregion

		public ScriptEditor()
        {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Loads the Scintilla configuration from the assembly that defines the configuration
            // type. Styles are cleared and reset before the C# language is chosen, and
            // Colourise(0, -1) then restyles the document from its start to its end. 65001 is the
            // UTF-8 code page.
            Scintilla.Configuration.ConfigurationUtility configTool = new ConfigurationUtility(typeof(Scintilla.Configuration.Scintilla).Assembly);
            syntaxHighlightingTextBox.Configuration = (Scintilla.Configuration.Scintilla)configTool.LoadConfiguration();
            syntaxHighlightingTextBox.CodePage = 65001;
            syntaxHighlightingTextBox.CaretFore = 0;
            syntaxHighlightingTextBox.StyleClearAll();
            syntaxHighlightingTextBox.StyleResetDefault();
            syntaxHighlightingTextBox.ClearDocumentStyle();
            syntaxHighlightingTextBox.ConfigurationLanguage = "C#";
            syntaxHighlightingTextBox.StyleBits = 7;
            syntaxHighlightingTextBox.Colourise(0, -1);
            syntaxHighlightingTextBox.Refresh();
        }

        /// <summary>
        /// An empty string means no file is open; Persist does nothing then.
        /// </summary>
        private string scriptFilename = "";
        /// <summary>
        /// Set by loading and by each edit handler; cleared only in Persist after the file has been
        /// written.
        /// </summary>
        private bool hasUnpersistedChanges = false;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        /// <summary>
        /// Ticks 2000 ms after the last restart by an edit handler; the tick stops it and saves.
        /// </summary>
        private System.Windows.Forms.Timer persistTimer;
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem cutMenuItem;
        private System.Windows.Forms.MenuItem copyMenuItem;
        private System.Windows.Forms.MenuItem pasteMenuItem;
        private System.Windows.Forms.MenuItem deleteMenuItem;
        private System.Windows.Forms.MenuItem selectAllMenuItem;
        private System.Windows.Forms.ImageList imageList;
        private Scintilla.ScintillaControl syntaxHighlightingTextBox;
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			// Setting the field to null lets a repeated Dispose skip the control.
			if (syntaxHighlightingTextBox != null)
			{
				syntaxHighlightingTextBox.Dispose();
				syntaxHighlightingTextBox = null;
			}

			base.Dispose(disposing);
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ScriptEditor));
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.cutMenuItem = new System.Windows.Forms.MenuItem();
			this.copyMenuItem = new System.Windows.Forms.MenuItem();
			this.pasteMenuItem = new System.Windows.Forms.MenuItem();
			this.deleteMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.selectAllMenuItem = new System.Windows.Forms.MenuItem();
			this.persistTimer = new System.Windows.Forms.Timer(this.components);
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.syntaxHighlightingTextBox = new Scintilla.ScintillaControl();
			this.SuspendLayout();
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.cutMenuItem,
																						this.copyMenuItem,
																						this.pasteMenuItem,
																						this.deleteMenuItem,
																						this.menuItem5,
																						this.selectAllMenuItem});
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
			// 
			// cutMenuItem
			// 
			this.cutMenuItem.Index = 0;
			this.cutMenuItem.Text = "Cu&t";
			this.cutMenuItem.Click += new System.EventHandler(this.cutMenuItem_Click);
			// 
			// copyMenuItem
			// 
			this.copyMenuItem.Index = 1;
			this.copyMenuItem.Text = "Cop&y";
			this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
			// 
			// pasteMenuItem
			// 
			this.pasteMenuItem.Index = 2;
			this.pasteMenuItem.Text = "&Paste";
			this.pasteMenuItem.Click += new System.EventHandler(this.pasteMenuItem_Click);
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Index = 3;
			this.deleteMenuItem.Text = "&Delete";
			this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 4;
			this.menuItem5.Text = "-";
			// 
			// selectAllMenuItem
			// 
			this.selectAllMenuItem.Index = 5;
			this.selectAllMenuItem.Text = "Select &All";
			this.selectAllMenuItem.Click += new System.EventHandler(this.selectAllMenuItem_Click);
			// 
			// persistTimer
			// 
			this.persistTimer.Interval = 2000;
			this.persistTimer.Tick += new System.EventHandler(this.persistTimer_Tick);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// syntaxHighlightingTextBox
			// 
			this.syntaxHighlightingTextBox.AnchorPosition = 0;
			this.syntaxHighlightingTextBox.AutoCSeparator = 32;
			this.syntaxHighlightingTextBox.AutoCTypeSeparator = 63;
			this.syntaxHighlightingTextBox.CaretFore = 0;
			this.syntaxHighlightingTextBox.CaretLineBack = 65535;
			this.syntaxHighlightingTextBox.CaretPeriod = 500;
			this.syntaxHighlightingTextBox.CaretWidth = 1;
			this.syntaxHighlightingTextBox.CodePage = 0;
			this.syntaxHighlightingTextBox.Configuration = null;
			this.syntaxHighlightingTextBox.ControlCharSymbol = 0;
			this.syntaxHighlightingTextBox.CurrentPos = 0;
			this.syntaxHighlightingTextBox.CursorType = -1;
			this.syntaxHighlightingTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.syntaxHighlightingTextBox.DocPointer = 164806528;
			this.syntaxHighlightingTextBox.EdgeColour = 12632256;
			this.syntaxHighlightingTextBox.EdgeColumn = 0;
			this.syntaxHighlightingTextBox.EdgeMode = 0;
			this.syntaxHighlightingTextBox.EndAtLastLine = 1;
			this.syntaxHighlightingTextBox.EndOfLineMode = Scintilla.Enums.EndOfLine.CrLf;
			this.syntaxHighlightingTextBox.EOLMode = 0;
			this.syntaxHighlightingTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.syntaxHighlightingTextBox.HighlightGuide = 0;
			this.syntaxHighlightingTextBox.Indent = 0;
			this.syntaxHighlightingTextBox.IsAutoCGetAutoHide = true;
			this.syntaxHighlightingTextBox.IsAutoCGetCancelAtStart = true;
			this.syntaxHighlightingTextBox.IsAutoCGetChooseSingle = false;
			this.syntaxHighlightingTextBox.IsAutoCGetDropRestOfWord = false;
			this.syntaxHighlightingTextBox.IsAutoCGetIgnoreCase = false;
			this.syntaxHighlightingTextBox.IsBackSpaceUnIndents = false;
			this.syntaxHighlightingTextBox.IsBufferedDraw = true;
			this.syntaxHighlightingTextBox.IsCaretLineVisible = false;
			this.syntaxHighlightingTextBox.IsFocus = false;
			this.syntaxHighlightingTextBox.IsHScrollBar = true;
			this.syntaxHighlightingTextBox.IsIndentationGuides = false;
			this.syntaxHighlightingTextBox.IsMouseDownCaptures = true;
			this.syntaxHighlightingTextBox.IsOvertype = false;
			this.syntaxHighlightingTextBox.IsReadOnly = false;
			this.syntaxHighlightingTextBox.IsTabIndents = true;
			this.syntaxHighlightingTextBox.IsTwoPhaseDraw = true;
			this.syntaxHighlightingTextBox.IsUndoCollection = true;
			this.syntaxHighlightingTextBox.IsUsePalette = false;
			this.syntaxHighlightingTextBox.IsUseTabs = true;
			this.syntaxHighlightingTextBox.IsViewEOL = false;
			this.syntaxHighlightingTextBox.IsVScrollBar = true;
			this.syntaxHighlightingTextBox.LayoutCache = 1;
			this.syntaxHighlightingTextBox.Lexer = 0;
			this.syntaxHighlightingTextBox.Location = new System.Drawing.Point(0, 0);
			this.syntaxHighlightingTextBox.MarginLeft = 0;
			this.syntaxHighlightingTextBox.MarginRight = 0;
			this.syntaxHighlightingTextBox.ModEventMask = 3959;
			this.syntaxHighlightingTextBox.MouseDwellTime = 10000000;
			this.syntaxHighlightingTextBox.Name = "syntaxHighlightingTextBox";
			this.syntaxHighlightingTextBox.PrintColourMode = 0;
			this.syntaxHighlightingTextBox.PrintMagnification = 0;
			this.syntaxHighlightingTextBox.PrintWrapMode = 1;
			this.syntaxHighlightingTextBox.ScrollWidth = 2000;
			this.syntaxHighlightingTextBox.SearchFlags = 0;
			this.syntaxHighlightingTextBox.SelectionEnd = 0;
			this.syntaxHighlightingTextBox.SelectionMode = 0;
			this.syntaxHighlightingTextBox.SelectionStart = 0;
			this.syntaxHighlightingTextBox.Size = new System.Drawing.Size(368, 256);
			this.syntaxHighlightingTextBox.Status = 0;
			this.syntaxHighlightingTextBox.StyleBits = 5;
			this.syntaxHighlightingTextBox.TabIndex = 0;
			this.syntaxHighlightingTextBox.TabWidth = 8;
			this.syntaxHighlightingTextBox.TargetEnd = 0;
			this.syntaxHighlightingTextBox.TargetStart = 0;
			this.syntaxHighlightingTextBox.ViewWhitespace = Scintilla.Enums.WhiteSpace.Invisible;
			this.syntaxHighlightingTextBox.ViewWS = 0;
			this.syntaxHighlightingTextBox.WrapMode = 0;
			this.syntaxHighlightingTextBox.WrapStartIndent = 0;
			this.syntaxHighlightingTextBox.WrapVisualFlags = 0;
			this.syntaxHighlightingTextBox.WrapVisualFlagsLocation = 0;
			this.syntaxHighlightingTextBox.XOffset = 0;
			this.syntaxHighlightingTextBox.ZoomLevel = 0;
			this.syntaxHighlightingTextBox.CharAdded += new Scintilla.CharAddedHandler(this.syntaxHighlightingTextBox_CharAdded);
			this.syntaxHighlightingTextBox.TextDeleted += new Scintilla.TextDeletedHandler(this.syntaxHighlightingTextBox_TextDeleted);
			// 
			// ScriptEditor
			// 
			this.Controls.Add(this.syntaxHighlightingTextBox);
			this.Name = "ScriptEditor";
			this.Size = new System.Drawing.Size(368, 256);
			this.Load += new System.EventHandler(this.ScriptEditor_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Validated is subscribed here, so saving on validation begins only after the control has
		/// loaded.
		/// </summary>
		private void ScriptEditor_Load(object sender, EventArgs e)
		{
			syntaxHighlightingTextBox.Dock = DockStyle.Fill;
			syntaxHighlightingTextBox.Font = new Font("Courier New", 10.0F);
			syntaxHighlightingTextBox.LostFocus +=new EventHandler(syntaxHighlightingTextBox_LostFocus);
			syntaxHighlightingTextBox.Validated +=new EventHandler(syntaxHighlightingTextBox_Validated);
		}

        private void syntaxHighlightingTextBox_LostFocus(object sender, EventArgs e)
        {
        }

        private void syntaxHighlightingTextBox_Validated(object sender, EventArgs e)
        {
            Persist();
        }

		private void syntaxHighlightingTextBox_Leave(object sender, EventArgs e)
		{
			Persist();
		}

        /// <summary>
        /// Does nothing without a file name or pending changes. OnBeforePersist runs before the
        /// file is opened, while it still holds its previous contents. Only IOException is caught
        /// and logged; any other exception propagates to the caller.
        /// </summary>
        public void Persist()
        {
            if (scriptFilename != "" && hasUnpersistedChanges)
            {
                StreamWriter sw = null;
                try
                {
                    OnBeforePersist(this, new EventArgs());

                    // append is false, so the file is overwritten with the current text.
                    sw = new StreamWriter(scriptFilename, false);
                    sw.Write(syntaxHighlightingTextBox.Text);
                    // Closed here so the file's write time is final before persistFileSettings
                    // reads it; the finally block also closes the writer when a write fails.
                    sw.Close();

                    hasUnpersistedChanges = false;

                    // Runs after the save because the stored write time must be the one this save
                    // produced.
                    persistFileSettings();

                    Console.WriteLine("Saved file: {0}", scriptFilename);

                    OnPersist(this, new EventArgs());
                }
                catch (IOException e)
                {
                    Console.WriteLine("Unable to auto write source file {0}, beacuse {1}", scriptFilename, e.Message);
                }
                finally
                {
                    if (sw != null)
                        sw.Close();
                }
            }
        }
        private void persistFileSettings()
        {
            // persist auto save settings
            ScriptEditorSettings settings = new ScriptEditorSettings();
            settings.SelectionStart = syntaxHighlightingTextBox.SelectionStart;
            settings.fileLastModifiedDateTime = new FileInfo(Filename).LastWriteTime;

            // Stored beside the script as the script's path plus ".Settings.xml".
            LaxSerialization.LaxSerialize(settings, Filename + ".Settings.xml", true);
        }
        private void openFileSettings()
        {
            // reopen file auto save settings
            if (File.Exists(this.Filename + ".Settings.xml"))
            {
                ScriptEditorSettings settings = (ScriptEditorSettings)LaxSerialization.LaxDeserialize(this.Filename + ".Settings.xml");
                // The caret is restored only when the script's write time equals the one recorded
                // at the last save exactly. A script changed since then keeps the default
                // position, and so does a null result from deserializing.
                if (settings != null && new FileInfo(this.Filename).LastWriteTime == settings.fileLastModifiedDateTime)
                {
                    syntaxHighlightingTextBox.SelectionStart = settings.SelectionStart;
                }
            }
        }
        private void propertyGrid_SelectedObjectsChanged(object sender, EventArgs e)
        {

        }
        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
        }
        private void persistTimer_Tick(object sender, System.EventArgs e)
        {
            // Stopping first makes a burst of edits produce a single save; the edit handlers start
            // the timer again.
            persistTimer.Stop();
            Persist();
        }
        /// <summary>
        /// Treats any key press as a change: marks the text unsaved, raises OnChange with the key
        /// event arguments and restarts the save timer. For Enter it also logs the current line and
        /// its indentation.
        /// </summary>
        private void syntaxHighlightingTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            persistTimer.Stop();

            if (e.KeyChar == '\r')
            {
                int currentLine = syntaxHighlightingTextBox.LineFromPosition(syntaxHighlightingTextBox.CurrentPos);
                int currentIndent = syntaxHighlightingTextBox.GetLineIndentation(currentLine);
                Console.WriteLine("Current line {0}, indentation {1}", currentLine, currentIndent);
            }

            hasUnpersistedChanges = true;
            OnChange(this, e);
            persistTimer.Start();
        }
        private void syntaxHighlightingTextBox_CharAdded(ScintillaControl pSender, int ch)
        {
            // Stop then Start restarts the 2000 ms interval, so a save happens only after two
            // seconds with no edits.
            persistTimer.Stop();

            int currentLine = syntaxHighlightingTextBox.LineFromPosition(syntaxHighlightingTextBox.CurrentPos);
            int currentIndent = syntaxHighlightingTextBox.GetLineIndentation(currentLine);
            // When a character lands on a line other than the first whose indentation is 0, the
            // previous line's indentation is copied and the caret moves to the line end. Example:
            // after Enter below a line indented 4, the new line gets 4 and the caret sits after
            // it. Typing at column 0 below an indented line indents that line the same way.
            if (currentLine != 0 && currentIndent == 0)
            {
                int previousLineIndent = syntaxHighlightingTextBox.GetLineIndentation(currentLine - 1);
                if (previousLineIndent > 0)
                {
                    syntaxHighlightingTextBox.SetLineIndentation(currentLine, previousLineIndent);
                    syntaxHighlightingTextBox.GotoPos(syntaxHighlightingTextBox.LineEndPosition(currentLine));
                }
            }

            hasUnpersistedChanges = true;
            OnChange(this, new EventArgs());
            persistTimer.Start();
        }
        private void syntaxHighlightingTextBox_TextDeleted(ScintillaControl pSender, int position, int length, int linesAdded)
        {
            // Deletions follow the same path as added characters: unsaved, OnChange, and a fresh
            // save delay.
            persistTimer.Stop();

            hasUnpersistedChanges = true;
            OnChange(this, new EventArgs());
            persistTimer.Start();
        }


        private void contextMenu_Popup(object sender, System.EventArgs e)
        {
            // Recomputed on every popup, so the items reflect the selection and clipboard at the
            // moment the menu opens.
            this.cutMenuItem.Enabled  = CanExecuteVerb(EditorVerb.Cut);
            this.copyMenuItem.Enabled = CanExecuteVerb(EditorVerb.Copy);
            this.pasteMenuItem.Enabled  = CanExecuteVerb(EditorVerb.Paste);
            this.deleteMenuItem.Enabled  = CanExecuteVerb(EditorVerb.Delete);
            this.selectAllMenuItem.Enabled = CanExecuteVerb(EditorVerb.SelectAll);
        }
        private void cutMenuItem_Click(object sender, System.EventArgs e)
        {
            // Menu items go through ExecuteVerb, so they act exactly like the same verbs sent by
            // other callers.
            ExecuteVerb(EditorVerb.Cut);
        }
        private void copyMenuItem_Click(object sender, System.EventArgs e)
        {
            ExecuteVerb(EditorVerb.Copy);
        }
        private void pasteMenuItem_Click(object sender, System.EventArgs e)
        {
            ExecuteVerb(EditorVerb.Paste);
        }
        private void deleteMenuItem_Click(object sender, System.EventArgs e)
        {
            ExecuteVerb(EditorVerb.Delete);
        }
        private void selectAllMenuItem_Click(object sender, System.EventArgs e)
        {
            ExecuteVerb(EditorVerb.SelectAll);
        }
    }
}
