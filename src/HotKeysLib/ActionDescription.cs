using System;

namespace HotKeysLib
{
	/// <summary>
	/// One action of a tool, as its description.xml lists it.
	/// </summary>
	[Serializable]
	public class ActionDescription
	{
		private string name = "";
		private string id = "";

		/// <summary>
		/// The name the user sees.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// The actionId the ITool calls of the tool get for this action.
		/// </summary>
		public string ID
		{
			get { return id; }
			set { id = value; }
		}
	}
}
