/*
 * A window filled by one property grid, through which SelectedObject reads and writes the object
 * shown for editing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Hotkeys.Tools.Builder.UI.Forms
{
	/// <summary>
	/// Shows an object's properties for editing.
	/// </summary>
	public class PropertiesForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PropertyGrid propertyGrid;

		public PropertiesForm()
		{
			// Creates the grid that SelectedObject relies on.
			InitializeComponent();
		}

		public object SelectedObject
		{
			get { return propertyGrid.SelectedObject; }
			set { propertyGrid.SelectedObject = value; }
		}

		private void InitializeComponent()
		{
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.Location = new System.Drawing.Point(0, 0);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(392, 366);
			this.propertyGrid.TabIndex = 0;
			// 
			// PropertiesForm
			// 
			this.ClientSize = new System.Drawing.Size(392, 366);
			this.Controls.Add(this.propertyGrid);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "PropertiesForm";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
	}
}
