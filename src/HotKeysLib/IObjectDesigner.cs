using System;

namespace HotKeysLib
{
	/// <summary>
	/// A control that shows and edits an object in the Tool Builder's object editor. The object's
	/// class names it with ObjectDesignerAttribute; it must derive from Control.
	/// </summary>
	public interface IObjectDesigner
	{
		/// <summary>
		/// True while the designer is shown in an editor.
		/// </summary>
		bool IsActiveDesigner { get; set; }

		object SelectedObject { get; set; }

		/// <summary>
		/// Shows the selected object's current state again.
		/// </summary>
		void Redraw();
	}
}
