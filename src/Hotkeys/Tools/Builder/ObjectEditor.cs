/*
 * Shows a deserializable file in three ways: a Source tab shows the file in a web browser control,
 * a shared PropertyGrid edits the object, and a Designer tab appears when the object's type
 * carries an ObjectDesignerAttribute. Setting Filename drives everything: it loads the object,
 * picks or reuses a designer control, and points the grid and browser at the file. Edits made in
 * the grid are serialized back to the file straight away, and then the browser and designer
 * refresh. Designer controls that get swapped out are kept in cachedControls, keyed by type, and
 * disposed with the editor.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using HotKeysLib;
using System.ComponentModel;
using System.ComponentModel.Design;


namespace Hotkeys.Tools.Builder {
	public class ObjectEditor : System.Windows.Forms.UserControl, IEditor {
		private System.Windows.Forms.TabControl tabControl;
		/// <summary>
		/// Holds designer controls keyed by their Type, so the same instance is reused when a file
		/// of that kind is opened again. A control can be in here and active at the same time.
		/// </summary>
		private System.Collections.Hashtable cachedControls = new System.Collections.Hashtable();
		private System.Windows.Forms.TabPage sourceTabPage;
		private AxSHDocVw.AxWebBrowser webBrowser;
		private System.Windows.Forms.ImageList imageList;
		private string filename = "";
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created up front, but added to tabControl only while the loaded object has a designer.
		/// </summary>
		private System.Windows.Forms.TabPage designerTab = new TabPage("Designer");
		private object fileObject = null;
		private IObjectDesigner designerControl = null;

		public ObjectEditor() {
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}

			if(designerTab != null)
				designerTab.Dispose();
			if(designerControl != null)
				((Control)designerControl).Dispose();
			if(fileObject != null) {
				if(this.propertyGrid != null)
					this.propertyGrid.SelectedObject = null;
				if(fileObject.GetType().GetInterface("IDisposable") != null) {
					((IDisposable)fileObject).Dispose();
				}
				fileObject = null;
				System.GC.Collect();
			}
			// Exceptions are swallowed so that one failing cached control does not stop the rest
			// or the base disposal.
			foreach(Control c in this.cachedControls.Values) {
				try {
					c.Dispose();
				}
				catch{}
			}
			// Going through the PropertyGrid setter unhooks this editor's handlers from the shared
			// grid.
			this.PropertyGrid = null;
			base.Dispose( disposing );
			System.GC.Collect();

		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ObjectEditor));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.sourceTabPage = new System.Windows.Forms.TabPage();
			this.webBrowser = new AxSHDocVw.AxWebBrowser();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.tabControl.SuspendLayout();
			this.sourceTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.webBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabControl.Controls.Add(this.sourceTabPage);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(640, 408);
			this.tabControl.TabIndex = 0;
			this.tabControl.TabIndexChanged += new System.EventHandler(this.tabControl_TabIndexChanged);
			// 
			// sourceTabPage
			// 
			this.sourceTabPage.Controls.Add(this.webBrowser);
			this.sourceTabPage.Location = new System.Drawing.Point(4, 4);
			this.sourceTabPage.Name = "sourceTabPage";
			this.sourceTabPage.Size = new System.Drawing.Size(632, 382);
			this.sourceTabPage.TabIndex = 1;
			this.sourceTabPage.Text = "Source";
			// 
			// webBrowser
			// 
			this.webBrowser.ContainingControl = this;
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser.Enabled = true;
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowser.OcxState")));
			this.webBrowser.Size = new System.Drawing.Size(632, 382);
			this.webBrowser.TabIndex = 0;
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// ObjectEditor
			// 
			this.Controls.Add(this.tabControl);
			this.Name = "ObjectEditor";
			this.Size = new System.Drawing.Size(640, 408);
			this.Enter += new System.EventHandler(this.ObjectEditor_Enter);
			this.tabControl.ResumeLayout(false);
			this.sourceTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.webBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		public System.Collections.IList CustomVerbs {
			get {return null;}
		}

		public Image GetVerbImage(EditorVerb verb) {return null;}
		public bool CanExecuteVerb(EditorVerb verb) {return false;}
		public void ExecuteVerb(EditorVerb verb) {}

		//Indicates whether content being edited has been changed
		public bool HasUnpersistedChanges {
			// Always false, because grid edits are written to the file as they happen in
			// propertyGrid_PropertyValueChanged.
			get {return false;}
		}

		public void SelectLine(int line) {}
		
		public void Persist() {}

		private void tabControl_TabIndexChanged(object sender, System.EventArgs e) {
		}

		// File can be any file that can be deserialized
		public string Filename {
			get {
				return filename;
			}
			set {
				// A path that does not exist is ignored, and filename, the loaded object and all
				// tabs stay as they were.
				if(File.Exists(value)) {
					if(fileObject != null) {
						// in case this isn't done for us should the filetype change
						if(fileObject.GetType().GetInterface("IDisposable") != null) {
							((IDisposable)fileObject).Dispose();
						}
						fileObject = null;
						System.GC.Collect();
					}
					filename = value;
					fileObject = LaxSerialization.LaxDeserialize(Filename);
					if(fileObject != null) {
						// Inherited attributes count too, and only the first attribute's
						// DesignerType is used.
						object[] attrs = fileObject.GetType().GetCustomAttributes(typeof(ObjectDesignerAttribute), true);

						if(attrs.Length > 0) {	// Does the object have a designer?
							if(!this.tabControl.TabPages.Contains(designerTab))
								tabControl.TabPages.Add(designerTab);
							Type designerType = ((ObjectDesignerAttribute)attrs[0]).DesignerType;
							// A designer of the same type is kept and just given the new object. A
							// designer of a different type is detached and cached under its own
							// type.
							if(designerControl != null && designerControl.GetType() != designerType) {
								if(designerTab.Controls.Contains((Control)designerControl)) {
									designerControl.IsActiveDesigner = false;
									designerTab.Controls.Remove((Control)designerControl);
									// The check avoids adding a control that came out of the
									// cache, since it stays there while active.
									if(!this.cachedControls.ContainsValue(designerControl))
										cachedControls.Add(designerControl.GetType(), designerControl);
									designerControl = null;
								}
							}
							if(designerControl == null)
								designerControl = (IObjectDesigner)cachedControls[designerType];	// do we have a cached one?
							// When there is no cached instance, a new one is made through the
							// designer type's parameterless constructor.
							if(designerControl == null)
								designerControl = (IObjectDesigner)Activator.CreateInstance(designerType);
							designerControl.IsActiveDesigner = true;
							if(!designerTab.Controls.Contains((Control)designerControl)) {
								designerTab.Controls.Add((Control)designerControl);
								((Control)designerControl).Dock = DockStyle.Fill;
							}
							tabControl.SelectedTab = designerTab;
							designerControl.SelectedObject = fileObject;
							designerControl.Redraw();
						}
						else {
							// Without a designer the tab is hidden, and the old designer control
							// stays on it, marked inactive, for a later file.
							if(tabControl.TabPages.Contains(designerTab))
								tabControl.TabPages.Remove(designerTab);
							if(designerControl != null)
								designerControl.IsActiveDesigner = false;
						}
					}
					// Runs even when deserialization returned null, which clears the grid.
					if(propertyGrid != null)
						propertyGrid.SelectedObject = fileObject;
					webBrowser.Navigate(Filename);
					this.sourceTabPage.Text = Path.GetFileName(filename);
				}

			}
		}

		public void SelectText(int line, int startColumn, int endColumn) {}

		public event EventHandler OnChange;

		public event EventHandler OnBeforePersist;
		public event EventHandler OnPersist;
		System.Windows.Forms.PropertyGrid propertyGrid;
		public System.Windows.Forms.PropertyGrid PropertyGrid {
			get {return propertyGrid;}
			set {
				// The handlers leave the grid this editor had, and null leaves it without one.
				if(propertyGrid != null) {
					propertyGrid.SelectedObjectsChanged -= new EventHandler(propertyGrid_SelectedObjectsChanged);
					propertyGrid.PropertyValueChanged -= new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
				}
				propertyGrid = value;
				if(propertyGrid != null) {
					propertyGrid.SelectedObjectsChanged += new EventHandler(propertyGrid_SelectedObjectsChanged);
					propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
				}
			}
		}


		private void propertyGrid_SelectedObjectsChanged(object sender, EventArgs e) {

		}

		private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e) {
			// The grid can be shared with other editors, so only edits to this editor's own object
			// are saved to filename.
			if(propertyGrid.SelectedObject == fileObject) {
				LaxSerialization.LaxSerialize(fileObject, filename, false);
				this.webBrowser.Refresh2();
				if(designerControl != null)
					designerControl.Redraw();
			}

		}

		/// <summary>
		/// When the control gets focus, it points the shared grid back at this editor's object,
		/// since another editor may have changed the grid's selection.
		/// </summary>
		private void ObjectEditor_Enter(object sender, System.EventArgs e) {
			if(propertyGrid != null && propertyGrid.SelectedObject != fileObject)
				propertyGrid.SelectedObject = fileObject;
		}
	}
}
