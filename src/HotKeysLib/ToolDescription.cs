using System;
using System.Reflection;

namespace HotKeysLib
{
	/// <summary>
	/// What a tool's description.xml holds: its names, its actions and the framework assemblies
	/// its code is compiled against.
	/// </summary>
	[Serializable]
	public class ToolDescription
	{
		private string name;
		private string friendlyName;
		private string description;
		public ActionDescription[] actionDescriptions;
		private AssemblyName[] gacReferences;

		/// <summary>
		/// With useDefaults the description has empty names, no actions and the references a
		/// Windows Forms tool needs.
		/// </summary>
		public ToolDescription(bool useDefaults)
		{
			if(useDefaults)
			{
				name = "";
				friendlyName = "";
				description = "";
				actionDescriptions = new ActionDescription[0];
				gacReferences = new AssemblyName[]
					{
						new AssemblyName("System"),
						new AssemblyName("System.Data"),
						new AssemblyName("System.Drawing"),
						new AssemblyName("System.Windows.Forms"),
						new AssemblyName("System.Xml")
					};
			}
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string FriendlyName
		{
			get { return friendlyName; }
			set { friendlyName = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public ActionDescription[] ActionDescriptions
		{
			get { return actionDescriptions; }
			set { actionDescriptions = value; }
		}

		/// <summary>
		/// The framework assemblies the tool is compiled against, each by its simple name.
		/// </summary>
		public AssemblyName[] GacReferences
		{
			get { return gacReferences; }
			set { gacReferences = value; }
		}
	}
}
