/*
 * Defines editor commands as objects holding a name, a menu text and a description, and keeps the
 * Edit menu's common commands as shared static instances.
 */
using System;

namespace Hotkeys.Tools.Builder
{
	/// <summary>
	/// A command that an editor may carry out: the Edit menu's common ones, or an editor's own.
	/// Verbs are compared by reference.
	/// </summary>
	public class EditorVerb
	{
		/// <summary>
		/// The ampersand in each text marks the letter that Windows Forms underlines as the menu
		/// access key, so "Cu&amp;t" gives T for Cut.
		/// </summary>
		public static readonly EditorVerb Undo = new EditorVerb("Undo", "&Undo", "Undo the last change.");
		public static readonly EditorVerb Redo = new EditorVerb("Redo", "&Redo", "Redo the last undone change.");
		public static readonly EditorVerb Cut = new EditorVerb("Cut", "Cu&t", "Cut the selection to the clipboard.");
		public static readonly EditorVerb Copy = new EditorVerb("Copy", "&Copy", "Copy the selection to the clipboard.");
		public static readonly EditorVerb Paste = new EditorVerb("Paste", "&Paste", "Paste the clipboard.");
		public static readonly EditorVerb Delete = new EditorVerb("Delete", "&Delete", "Delete the selection.");
		public static readonly EditorVerb SelectAll = new EditorVerb("SelectAll", "Select &All", "Select everything.");
		public static readonly EditorVerb FindAndReplace = new EditorVerb("FindAndReplace", "&Find and Replace", "Find and replace text.");

		private string name;
		private string text;
		private string description;

		/// <summary>
		/// All three values are stored exactly as passed, with no check for null or empty strings.
		/// </summary>
		public EditorVerb(string name, string text, string description)
		{
			this.name = name;
			this.text = text;
			this.description = description;
		}

		/// <summary>
		/// Only the description has a getter here.
		/// </summary>
		public string Description
		{
			get { return description; }
		}
	}
}
