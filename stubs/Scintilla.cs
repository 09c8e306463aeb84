// Stand-in for the Scintilla editing component and its .NET wrapper (the namespaces Scintilla,
// Scintilla.Configuration, Scintilla.Enums and Scintilla.Structures), which are not on this machine.
// ScintillaControl is a plain multi-line text editor that keeps Scintilla's rules for positions,
// lines, the selection, indentation, undo and its CharAdded and TextDeleted events. It colours
// nothing: the styling calls and the properties the designer sets are plain members.
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace Scintilla
{
	public delegate void CharAddedHandler(ScintillaControl pSender, int ch);
	public delegate void TextDeletedHandler(ScintillaControl pSender, int position, int length, int linesAdded);

	public class ScintillaControl : Control
	{
		/// <summary>
		/// Raised after a typed character is inserted; Enter raises it for each end-of-line character.
		/// </summary>
		public event CharAddedHandler CharAdded;
		/// <summary>
		/// Raised after any deletion, typed, programmatic, undone or redone. linesAdded is minus the
		/// number of line ends removed.
		/// </summary>
		public event TextDeletedHandler TextDeleted;

		/// <summary>
		/// One undoable change: Removed was replaced by Inserted at Position.
		/// </summary>
		private class Change
		{
			public int Position;
			public string Removed, Inserted;
			public bool Typed;
		}

		private StringBuilder text = new StringBuilder();
		private int[] lineStarts = { 0 };
		private int anchor = 0, caret = 0;
		private ArrayList undoList = new ArrayList();
		private ArrayList redoList = new ArrayList();
		private VScrollBar vScrollBar = new VScrollBar();
		private int firstVisibleLine = 0, firstVisibleColumn = 0;
		private Enums.EndOfLine endOfLineMode = Enums.EndOfLine.CrLf;

		public ScintillaControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
			BackColor = SystemColors.Window;
			Cursor = Cursors.IBeam;
			TabStop = true;
			vScrollBar.Dock = DockStyle.Right;
			vScrollBar.Cursor = Cursors.Default;
			vScrollBar.ValueChanged += delegate { firstVisibleLine = vScrollBar.Value; Invalidate(); };
			Controls.Add(vScrollBar);
		}

		#region Plain members: styling and what the designer sets
		public Configuration.Scintilla Configuration { get; set; }
		public string ConfigurationLanguage { get; set; }
		public void StyleClearAll() {}
		public void StyleResetDefault() {}
		public void ClearDocumentStyle() {}
		public void Colourise(int start, int end) {}
		public int AutoCSeparator { get; set; }
		public int AutoCTypeSeparator { get; set; }
		public int CaretFore { get; set; }
		public int CaretLineBack { get; set; }
		public int CaretPeriod { get; set; }
		public int CaretWidth { get; set; } = 1;
		public int CodePage { get; set; }
		public int ControlCharSymbol { get; set; }
		public int CursorType { get; set; }
		public int DocPointer { get; set; }
		public int EdgeColour { get; set; }
		public int EdgeColumn { get; set; }
		public int EdgeMode { get; set; }
		public int EndAtLastLine { get; set; }
		public int HighlightGuide { get; set; }
		public int Indent { get; set; }
		public bool IsAutoCGetAutoHide { get; set; }
		public bool IsAutoCGetCancelAtStart { get; set; }
		public bool IsAutoCGetChooseSingle { get; set; }
		public bool IsAutoCGetDropRestOfWord { get; set; }
		public bool IsAutoCGetIgnoreCase { get; set; }
		public bool IsBackSpaceUnIndents { get; set; }
		public bool IsBufferedDraw { get; set; }
		public bool IsCaretLineVisible { get; set; }
		public bool IsFocus { get; set; }
		public bool IsHScrollBar { get; set; }
		public bool IsIndentationGuides { get; set; }
		public bool IsMouseDownCaptures { get; set; }
		public bool IsOvertype { get; set; }
		public bool IsReadOnly { get; set; }
		public bool IsTabIndents { get; set; }
		public bool IsTwoPhaseDraw { get; set; }
		public bool IsUndoCollection { get; set; }
		public bool IsUsePalette { get; set; }
		public bool IsViewEOL { get; set; }
		public bool IsVScrollBar { get; set; }
		public int LayoutCache { get; set; }
		public int Lexer { get; set; }
		public int MarginLeft { get; set; }
		public int MarginRight { get; set; }
		public int ModEventMask { get; set; }
		public int MouseDwellTime { get; set; }
		public int PrintColourMode { get; set; }
		public int PrintMagnification { get; set; }
		public int PrintWrapMode { get; set; }
		public int ScrollWidth { get; set; }
		public int SearchFlags { get; set; }
		public int SelectionMode { get; set; }
		public int Status { get; set; }
		public int StyleBits { get; set; }
		public int TargetEnd { get; set; }
		public int TargetStart { get; set; }
		public Enums.WhiteSpace ViewWhitespace { get; set; }
		public int ViewWS { get; set; }
		public int WrapMode { get; set; }
		public int WrapStartIndent { get; set; }
		public int WrapVisualFlags { get; set; }
		public int WrapVisualFlagsLocation { get; set; }
		public int XOffset { get; set; }
		public int ZoomLevel { get; set; }
		#endregion

		#region Document, lines and positions
		/// <summary>
		/// The line end that typing Enter and pasting use; files keep the line ends they were read with.
		/// </summary>
		public Enums.EndOfLine EndOfLineMode
		{
			get { return endOfLineMode; }
			set { endOfLineMode = value; }
		}
		public int EOLMode
		{
			get { return (int)endOfLineMode; }
			set { endOfLineMode = (Enums.EndOfLine)value; }
		}
		/// <summary>
		/// Indentation is made with tabs of TabWidth columns when IsUseTabs is set, else with spaces.
		/// </summary>
		public bool IsUseTabs { get; set; } = true;
		public int TabWidth { get; set; } = 8;

		/// <summary>
		/// Setting the text starts a new document: the caret goes to its start and the undo history is
		/// emptied.
		/// </summary>
		public override string Text
		{
			get { return text.ToString(); }
			set
			{
				text = new StringBuilder(value);
				findLineStarts();
				anchor = caret = 0;
				undoList.Clear();
				redoList.Clear();
				firstVisibleLine = firstVisibleColumn = 0;
				updateScrollBar();
				Invalidate();
			}
		}
		/// <summary>
		/// The position of the line's start; the document's length for the line after the last, -1
		/// further on, and the caret line's start for a negative line.
		/// </summary>
		public int PositionFromLine(int line)
		{
			if (line < 0)
				return lineStarts[LineFromPosition(caret)];
			if (line > lineStarts.Length)
				return -1;
			return line == lineStarts.Length ? text.Length : lineStarts[line];
		}
		public int LineFromPosition(int position)
		{
			int index = Array.BinarySearch(lineStarts, position);
			return index >= 0 ? index : Math.Max(0, ~index - 1);
		}
		/// <summary>
		/// The line's length including its end-of-line characters.
		/// </summary>
		public int LineLength(int line)
		{
			if (line < 0 || line >= lineStarts.Length)
				return 0;
			return PositionFromLine(line + 1) - lineStarts[line];
		}
		/// <summary>
		/// The position after the line's last character, before its end-of-line characters.
		/// </summary>
		public int LineEndPosition(int line)
		{
			int end = PositionFromLine(Math.Min(line, lineStarts.Length - 1) + 1);
			int start = PositionFromLine(Math.Min(line, lineStarts.Length - 1));
			while (end > start && (text[end - 1] == '\n' || text[end - 1] == '\r'))
				end--;
			return end;
		}
		private void findLineStarts()
		{
			ArrayList starts = new ArrayList();
			starts.Add(0);
			for (int i = 0; i < text.Length; i++)
				if (text[i] == '\n' || (text[i] == '\r' && (i + 1 == text.Length || text[i + 1] != '\n')))
					starts.Add(i + 1);
			lineStarts = (int[])starts.ToArray(typeof(int));
		}
		private string endOfLine
		{
			get { return endOfLineMode == Enums.EndOfLine.CrLf ? "\r\n" : endOfLineMode == Enums.EndOfLine.Cr ? "\r" : "\n"; }
		}
		private int clamp(int position)
		{
			return Math.Max(0, Math.Min(position, text.Length));
		}
		#endregion

		#region Selection
		public int CurrentPos
		{
			get { return caret; }
			set { caret = clamp(value); caretMoved(); }
		}
		public int AnchorPosition
		{
			get { return anchor; }
			set { anchor = clamp(value); caretMoved(); }
		}
		/// <summary>
		/// Setting it moves the anchor there and the caret no further back than it.
		/// </summary>
		public int SelectionStart
		{
			get { return Math.Min(anchor, caret); }
			set { anchor = clamp(value); caret = Math.Max(caret, anchor); caretMoved(); }
		}
		/// <summary>
		/// Setting it moves the caret there and the anchor no further on than it.
		/// </summary>
		public int SelectionEnd
		{
			get { return Math.Max(anchor, caret); }
			set { caret = clamp(value); anchor = Math.Min(anchor, caret); caretMoved(); }
		}
		public string SelText
		{
			get { return text.ToString(SelectionStart, SelectionEnd - SelectionStart); }
		}
		public int SelTextSize
		{
			get { return SelectionEnd - SelectionStart; }
		}
		public void SetSel(int start, int end)
		{
			anchor = clamp(start);
			caret = clamp(end);
			caretMoved();
		}
		public void GotoPos(int position)
		{
			SetSel(position, position);
		}
		public void SelectAll()
		{
			SetSel(0, text.Length);
		}
		/// <summary>
		/// Scrolls the line into view.
		/// </summary>
		public void EnsureVisible(int line)
		{
			int visible = visibleLines;
			if (line < firstVisibleLine || line >= firstVisibleLine + visible)
				scrollTo(line - visible / 2);
		}
		#endregion

		#region Editing
		/// <summary>
		/// Inserts at the position (-1: the caret); the caret and anchor move along when they are
		/// after it.
		/// </summary>
		public void InsertText(int position, string value)
		{
			replace(position == -1 ? caret : clamp(position), position == -1 ? caret : clamp(position), value, false);
		}
		/// <summary>
		/// Replaces the selection and puts the caret after the new text.
		/// </summary>
		public void ReplaceSel(string value)
		{
			int start = SelectionStart;
			replace(start, SelectionEnd, value, false);
			GotoPos(start + value.Length);
		}
		/// <summary>
		/// Deletes the selection.
		/// </summary>
		public void Clear()
		{
			if (SelTextSize > 0)
				ReplaceSel("");
		}
		public void Copy()
		{
			if (SelTextSize > 0)
				Clipboard.SetDataObject(SelText, true);
		}
		public void Cut()
		{
			Copy();
			Clear();
		}
		/// <summary>
		/// Replaces the selection with the clipboard's text, its line ends made EndOfLineMode's.
		/// </summary>
		public void Paste()
		{
			IDataObject data = Clipboard.GetDataObject();
			if (data != null && data.GetDataPresent(DataFormats.Text))
			{
				string pasted = ((string)data.GetData(DataFormats.Text)).Replace("\r\n", "\n").Replace('\r', '\n');
				ReplaceSel(pasted.Replace("\n", endOfLine));
			}
		}
		/// <summary>
		/// Indentation in columns: a space counts one, a tab reaches the next multiple of TabWidth.
		/// </summary>
		public int GetLineIndentation(int line)
		{
			int column = 0;
			for (int i = PositionFromLine(line); i >= 0 && i < text.Length; i++)
			{
				if (text[i] == ' ')
					column++;
				else if (text[i] == '\t')
					column = (column / TabWidth + 1) * TabWidth;
				else
					break;
			}
			return column;
		}
		/// <summary>
		/// Replaces the line's leading blanks with the indentation (one undo step).
		/// </summary>
		public void SetLineIndentation(int line, int indentation)
		{
			indentation = Math.Max(0, indentation);
			if (line < 0 || line >= lineStarts.Length || indentation == GetLineIndentation(line))
				return;
			int start = lineStarts[line], end = start;
			while (end < text.Length && (text[end] == ' ' || text[end] == '\t'))
				end++;
			string blanks = IsUseTabs ? new string('\t', indentation / TabWidth) + new string(' ', indentation % TabWidth)
				: new string(' ', indentation);
			replace(start, end, blanks, false);
		}
		public bool CanUndo
		{
			get { return undoList.Count > 0; }
		}
		public bool CanRedo
		{
			get { return redoList.Count > 0; }
		}
		public void Undo()
		{
			if (!CanUndo)
				return;
			Change change = (Change)undoList[undoList.Count - 1];
			undoList.RemoveAt(undoList.Count - 1);
			apply(change.Position, change.Position + change.Inserted.Length, change.Removed);
			redoList.Add(change);
			GotoPos(change.Position + change.Removed.Length);
		}
		public void Redo()
		{
			if (!CanRedo)
				return;
			Change change = (Change)redoList[redoList.Count - 1];
			redoList.RemoveAt(redoList.Count - 1);
			apply(change.Position, change.Position + change.Removed.Length, change.Inserted);
			undoList.Add(change);
			GotoPos(change.Position + change.Inserted.Length);
		}

		/// <summary>
		/// Every edit goes through here. Consecutive typed characters make one undo step; Enter makes
		/// its own.
		/// </summary>
		private void replace(int start, int end, string value, bool typed)
		{
			if (start == end && value.Length == 0)
				return;
			Change last = undoList.Count > 0 ? (Change)undoList[undoList.Count - 1] : null;
			typed = typed && start == end && value != endOfLine;
			if (typed && last != null && last.Typed && last.Position + last.Inserted.Length == start)
				last.Inserted += value;
			else
			{
				Change change = new Change();
				change.Position = start;
				change.Removed = text.ToString(start, end - start);
				change.Inserted = value;
				change.Typed = typed;
				undoList.Add(change);
			}
			redoList.Clear();
			apply(start, end, value);
		}
		/// <summary>
		/// Positions in the replaced range go to its start; positions after it move by the change.
		/// </summary>
		private void apply(int start, int end, string value)
		{
			string removed = text.ToString(start, end - start);
			text.Remove(start, end - start);
			text.Insert(start, value);
			findLineStarts();
			int delta = value.Length - removed.Length;
			anchor = anchor >= end && anchor > start ? anchor + delta : Math.Min(anchor, start);
			caret = caret >= end && caret > start ? caret + delta : Math.Min(caret, start);
			updateScrollBar();
			Invalidate();
			if (removed.Length > 0 && TextDeleted != null)
			{
				int linesRemoved = 0;
				for (int i = 0; i < removed.Length; i++)
					if (removed[i] == '\n' || (removed[i] == '\r' && (i + 1 == removed.Length || removed[i + 1] != '\n')))
						linesRemoved++;
				TextDeleted(this, start, removed.Length, -linesRemoved);
			}
		}
		private void type(string value)
		{
			int start = SelectionStart;
			replace(start, SelectionEnd, value, true);
			GotoPos(start + value.Length);
			if (CharAdded != null)
				foreach (char c in value)
					CharAdded(this, c);
		}
		#endregion

		#region Keyboard and mouse
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
				case Keys.Tab: case Keys.Enter: case Keys.Home: case Keys.End:
				case Keys.PageUp: case Keys.PageDown:
					return true;
			}
			return base.IsInputKey(keyData);
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!e.Handled && (e.KeyChar >= ' ' || e.KeyChar == '\t') && e.KeyChar != (char)127)
			{
				type(e.KeyChar.ToString());
				e.Handled = true;
			}
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			int line = LineFromPosition(caret);
			int target = -1;
			switch (e.KeyCode)
			{
				case Keys.Left: target = caret - (caret >= 2 && text[caret - 1] == '\n' && text[caret - 2] == '\r' ? 2 : 1); break;
				case Keys.Right: target = caret + (caret + 1 < text.Length && text[caret] == '\r' && text[caret + 1] == '\n' ? 2 : 1); break;
				case Keys.Up: target = positionFromColumn(line - 1, columnOf(caret)); break;
				case Keys.Down: target = positionFromColumn(line + 1, columnOf(caret)); break;
				case Keys.PageUp: target = positionFromColumn(line - visibleLines, columnOf(caret)); break;
				case Keys.PageDown: target = positionFromColumn(line + visibleLines, columnOf(caret)); break;
				case Keys.Home: target = e.Control ? 0 : lineStarts[line]; break;
				case Keys.End: target = e.Control ? text.Length : LineEndPosition(line); break;
				case Keys.Enter: type(endOfLine); break;
				case Keys.Back:
				case Keys.Delete:
					if (SelTextSize == 0)
					{
						int other = e.KeyCode == Keys.Back ? (caret >= 2 && text[caret - 1] == '\n' && text[caret - 2] == '\r' ? caret - 2 : caret - 1)
							: (caret + 1 < text.Length && text[caret] == '\r' && text[caret + 1] == '\n' ? caret + 2 : caret + 1);
						anchor = clamp(other);
					}
					ReplaceSel("");
					break;
				case Keys.A: if (e.Control) SelectAll(); break;
				case Keys.C: if (e.Control) Copy(); break;
				case Keys.X: if (e.Control) Cut(); break;
				case Keys.V: if (e.Control) Paste(); break;
				case Keys.Z: if (e.Control) Undo(); break;
				case Keys.Y: if (e.Control) Redo(); break;
				default: return;
			}
			if (target != -1)
			{
				if (e.Shift)
					CurrentPos = target;
				else
					GotoPos(target);
			}
			e.Handled = true;
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (e.Button != MouseButtons.Left)
				return;
			int position = positionFromPoint(e.Location);
			if ((ModifierKeys & Keys.Shift) == Keys.Shift)
				CurrentPos = position;
			else
				GotoPos(position);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left)
				CurrentPos = positionFromPoint(e.Location);
		}
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			scrollTo(firstVisibleLine - e.Delta / 40);
		}
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}
		#endregion

		#region Layout and painting
		private const int margin = 4;
		private int lineHeight
		{
			get { return Math.Max(1, Font.Height); }
		}
		private int visibleLines
		{
			get { return Math.Max(1, ClientSize.Height / lineHeight); }
		}
		private float columnWidth
		{
			get
			{
				using (Bitmap bitmap = new Bitmap(1, 1))
				using (Graphics g = Graphics.FromImage(bitmap))
					return g.MeasureString(new string('M', 20), Font, PointF.Empty, StringFormat.GenericTypographic).Width / 20;
			}
		}
		private int columnOf(int position)
		{
			int column = 0;
			for (int i = lineStarts[LineFromPosition(position)]; i < position; i++)
				column = text[i] == '\t' ? (column / TabWidth + 1) * TabWidth : column + 1;
			return column;
		}
		private int positionFromColumn(int line, int column)
		{
			line = Math.Max(0, Math.Min(line, lineStarts.Length - 1));
			int position = lineStarts[line], end = LineEndPosition(line);
			for (int c = 0; position < end; position++)
			{
				int next = text[position] == '\t' ? (c / TabWidth + 1) * TabWidth : c + 1;
				if (next > column && column - c < next - column)
					break;
				c = next;
			}
			return position;
		}
		private int positionFromPoint(Point point)
		{
			int line = firstVisibleLine + Math.Max(0, point.Y) / lineHeight;
			return positionFromColumn(line, (int)Math.Round((point.X - margin) / columnWidth) + firstVisibleColumn);
		}
		private void scrollTo(int line)
		{
			firstVisibleLine = Math.Max(0, Math.Min(line, lineStarts.Length - 1));
			updateScrollBar();
			Invalidate();
		}
		private void updateScrollBar()
		{
			vScrollBar.LargeChange = visibleLines;
			vScrollBar.Maximum = lineStarts.Length - 1 + visibleLines - 1;
			vScrollBar.Value = Math.Min(firstVisibleLine, vScrollBar.Maximum);
		}
		/// <summary>
		/// Keeps the caret on the screen after it moved.
		/// </summary>
		private void caretMoved()
		{
			int line = LineFromPosition(caret);
			if (line < firstVisibleLine)
				scrollTo(line);
			else if (line >= firstVisibleLine + visibleLines)
				scrollTo(line - visibleLines + 1);
			int column = columnOf(caret);
			int columns = Math.Max(1, (int)((ClientSize.Width - vScrollBar.Width - margin) / columnWidth) - 1);
			if (column < firstVisibleColumn || column > firstVisibleColumn + columns)
				firstVisibleColumn = Math.Max(0, column - columns / 2);
			Invalidate();
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			updateScrollBar();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			float width = columnWidth;
			int selectionStart = SelectionStart, selectionEnd = SelectionEnd;
			using (Brush selectionBrush = new SolidBrush(Color.FromArgb(173, 214, 255)))
			using (Brush textBrush = new SolidBrush(ForeColor))
			{
				for (int line = firstVisibleLine; line < lineStarts.Length && line <= firstVisibleLine + visibleLines; line++)
				{
					int y = (line - firstVisibleLine) * lineHeight;
					int start = lineStarts[line], end = LineEndPosition(line);
					int from = Math.Max(start, selectionStart), to = Math.Min(PositionFromLine(line + 1), selectionEnd);
					if (from < to)
					{
						float x1 = margin + (columnOf(from) - firstVisibleColumn) * width;
						float x2 = to > end ? ClientSize.Width : margin + (columnOf(to) - firstVisibleColumn) * width;
						e.Graphics.FillRectangle(selectionBrush, x1, y, x2 - x1, lineHeight);
					}
					StringBuilder shown = new StringBuilder();
					for (int i = start; i < end; i++)
						shown.Append(text[i] == '\t' ? new string(' ', TabWidth - shown.Length % TabWidth) : text[i].ToString());
					if (shown.Length > firstVisibleColumn)
						e.Graphics.DrawString(shown.ToString(firstVisibleColumn, shown.Length - firstVisibleColumn), Font, textBrush,
							margin, y, StringFormat.GenericTypographic);
				}
			}
			if (Focused)
			{
				float x = margin + (columnOf(caret) - firstVisibleColumn) * width;
				int y = (LineFromPosition(caret) - firstVisibleLine) * lineHeight;
				e.Graphics.FillRectangle(Brushes.Black, x, y, Math.Max(1, CaretWidth), lineHeight);
			}
		}
		#endregion
	}
}

namespace Scintilla.Configuration
{
	/// <summary>
	/// The wrapper's style configuration; the stand-in colours nothing, so it holds no styles.
	/// </summary>
	public class Scintilla
	{
	}

	public class ConfigurationUtility
	{
		public ConfigurationUtility(Assembly assembly)
		{
		}

		public object LoadConfiguration()
		{
			return new Scintilla();
		}
	}
}

namespace Scintilla.Enums
{
	public enum EndOfLine { CrLf = 0, Cr = 1, Lf = 2 }
	public enum WhiteSpace { Invisible = 0, VisibleAlways = 1, VisibleAfterIndent = 2 }
}

namespace Scintilla.Structures
{
	/// <summary>
	/// A range of positions. ScriptEditor imports this namespace but uses none of its types.
	/// </summary>
	public struct CharacterRange
	{
		public int cpMin, cpMax;
	}
}
