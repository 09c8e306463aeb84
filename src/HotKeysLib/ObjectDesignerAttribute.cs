using System;

namespace HotKeysLib
{
	/// <summary>
	/// Names the IObjectDesigner control that edits objects of the class it is put on.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ObjectDesignerAttribute : Attribute
	{
		private Type designerType;

		public ObjectDesignerAttribute(Type designerType)
		{
			this.designerType = designerType;
		}

		public Type DesignerType
		{
			get { return designerType; }
		}
	}
}
