using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Hotkeys.Tools.Builder
{
	/// <summary>
	/// An editor that the Tool Builder shows in its main panel for one file at a time.
	/// </summary>
	public interface IEditor
	{
		/// <summary>
		/// Setting it opens the file in the editor.
		/// </summary>
		string Filename { get; set; }
		bool HasUnpersistedChanges { get; }
		/// <summary>
		/// The shared grid of the main window that the editor shows its objects in.
		/// </summary>
		PropertyGrid PropertyGrid { get; set; }
		/// <summary>
		/// The editor's own verbs, shown as toolbar buttons; null when it has none.
		/// </summary>
		IList CustomVerbs { get; }

		event EventHandler OnChange;
		event EventHandler OnBeforePersist;
		event EventHandler OnPersist;

		/// <summary>
		/// Writes pending changes to the file.
		/// </summary>
		void Persist();
		Image GetVerbImage(EditorVerb verb);
		bool CanExecuteVerb(EditorVerb verb);
		void ExecuteVerb(EditorVerb verb);
		void SelectText(int line, int startColumn, int endColumn);
		void SelectLine(int line);
	}
}
