/*
 * Runs a tool-building window: a folder tree of the tool's files on the left, an editor panel in
 * the centre, and task, output and stack-trace lists below. Choosing a file in the folder tree
 * opens it in an editor picked by its extension. Editors are cached by type, so switching back
 * reuses the same control. When an editor saves, updateRemoteToolHost recompiles every .cs file
 * under the tool folder into tool.dll, but only if changeSinceLastCompile is set, and then
 * restarts a ToolRemoteHost; compile errors go to the task list instead. The four action drop-down
 * buttons list the tool's actions and run the chosen one through that host, turning frames from a
 * thrown exception into clickable stack-trace rows.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using HotKeysLib;
using Microsoft.CSharp;
using Microsoft.Win32;
using Hotkeys;

namespace Hotkeys.Tools.Builder.UI.Forms
{
	public class ToolBuilderForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBarButton newToolToolBarButton;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.MenuItem fileMenuItem;
		private System.Windows.Forms.MenuItem newToolMenuItem;
		private System.Windows.Forms.ToolBarButton openToolToolBarButton;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TabControl tabControl2;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tasksTabPage;
		private System.Windows.Forms.ListView tasksListView;
		private System.Windows.Forms.TabPage outputTabPage;
		private System.Windows.Forms.Splitter splitter3;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.ToolBarButton toolBarSeperator1;
		private System.Windows.Forms.ToolBarButton initializeToolBarButton;
		private System.Windows.Forms.ToolBarButton configureToolBarButton;
		private System.Windows.Forms.ToolBarButton invokeToolBarButton;
		private System.Windows.Forms.ToolBarButton closeToolBarButton;
		private System.Windows.Forms.ColumnHeader descriptionColumnHeader;
		private System.Windows.Forms.ColumnHeader filenameColumnHeader;
		private System.Windows.Forms.ColumnHeader lineColumnHeader;
		private System.Windows.Forms.ColumnHeader iconColumnHeader;
		private System.Windows.Forms.TabPage descriptionTabPage;
		private System.Windows.Forms.TabPage filesTabPage;
		private System.Windows.Forms.TabPage stackTraceTabPage;
		private System.Windows.Forms.ListView stackTraceListView;
		private System.Windows.Forms.ColumnHeader stackTraceImageColumnHeader;
		private System.Windows.Forms.ColumnHeader stackTraceLocationColumnHeader;
		private System.Windows.Forms.ColumnHeader stackTraceFileColumnHeader;
		private System.Windows.Forms.ColumnHeader stackTraceLineColumnHeader;
		private System.Windows.Forms.Panel leftPanel;
		private System.Windows.Forms.TabControl filesTabControl;
		private System.Windows.Forms.ToolBarButton buildToolFileToolBarButton;
		private System.Windows.Forms.ToolBarButton installToolInHotkeysToolBarButton;
		private System.Windows.Forms.ToolBarButton uploadToWebtoolBarButton;
		private System.Windows.Forms.ToolBarButton toolBarSeperator2;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem closeMenuItem;
		private FolderView folderView;
		private ConsoleView consoleView;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem menuItem23;
		private System.Windows.Forms.MenuItem menuItem30;
		private System.Windows.Forms.MenuItem menuItem31;
		private System.Windows.Forms.MenuItem openToolMenuItem;
		private System.Windows.Forms.MenuItem addMenuItem;
		private System.Windows.Forms.MenuItem addNewClassMenuItem;
		private System.Windows.Forms.MenuItem addNewFolderMenuItem;
		private System.Windows.Forms.MenuItem addExistingFileMenuItem;
		private System.Windows.Forms.MenuItem addExistingFolderMenuItem;
		private System.Windows.Forms.MenuItem folderViewAddMenuItem;
		private System.Windows.Forms.MenuItem folderViewAddNewObjectMenuItem;
		private System.Windows.Forms.MenuItem folderViewAddNewClassMenuItem;
		private System.Windows.Forms.MenuItem folderViewAddNewFolderMenuItem;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem folderViewAddExistingFileMenuItem;
		private System.Windows.Forms.MenuItem folderViewAddExistingFolderMenuItem;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem editMenuItem;
		private System.Windows.Forms.MenuItem undoMenuItem;
		private System.Windows.Forms.MenuItem redoMenuItem;
		private System.Windows.Forms.MenuItem cutMenuItem;
		private System.Windows.Forms.MenuItem copyMenuItem;
		private System.Windows.Forms.MenuItem pasteMenuItem;
		private System.Windows.Forms.MenuItem deleteMenuItem;
		private System.Windows.Forms.MenuItem selectAllMenuItem;
		private System.Windows.Forms.MenuItem findMenuItem;
		private System.Windows.Forms.MenuItem preferenceMenuItem;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.MenuItem currentProjectSettingsMenuItem;
		private System.Windows.Forms.MenuItem syntaxColoringEditorMenuItem;
		private System.Windows.Forms.MenuItem EnvironmentSettingsMenuItem;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem folderViewAddIconMenu;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem addIconMenuItem;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem addNewObjectMenuItem;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem addDefaultScriptMenuItem;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem menuItem21;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Maps each toolbar button added for the current editor's custom verbs to its verb.
		/// removeEditorToolBarButtons uses the keys to take those buttons off the toolbar, then
		/// replaces the table with an empty one.
		/// </summary>
		private Hashtable editorButtonsHashtable = new Hashtable();
		/// <summary>
		/// Editor controls keyed by their Type, so openFileInEditor keeps at most one instance per
		/// editor type. setCurrentTool removes an entry when it disposes that editor, and Dispose
		/// disposes whatever is left.
		/// </summary>
		private Hashtable cachedControls = new Hashtable();
		/// <summary>
		/// The editor shown in the centre panel, or null when none is open; the edit menu items and
		/// several handlers depend on it.
		/// </summary>
		private IEditor currentEditor;
		/// <summary>
		/// Records which of the four action drop-down buttons last built its menu, so item_Click
		/// knows which host call to make for a chosen action.
		/// </summary>
		private enum TestTypes {Configure, Initialize, Invoke, Close, None}
		private System.Windows.Forms.ContextMenu menu;
		/// <summary>
		/// Maps each menu item built by toolBar_ButtonDropDown to the ActionDescription whose ID
		/// item_Click passes to the host.
		/// </summary>
		private Hashtable menuActionTable;
		private TestTypes testType = TestTypes.None;
		/// <summary>
		/// Runs the compiled tool for the current folder. It is null before the first update, and
		/// setCurrentTool and folderView_BeforeDelete reset it to null; updateRemoteToolHost
		/// creates it again on demand.
		/// </summary>
		private ToolRemoteHost remoteToolHost;
		/// <summary>
		/// Starts true so the first updateRemoteToolHost compiles. Editor changes and tool switches
		/// set it; only a successful host start clears it.
		/// </summary>
		private bool changeSinceLastCompile = true;

		/// <summary>
		/// Gives the current editor's file name, or an empty string when no editor is open.
		/// </summary>
		private string editorFile
		{
			get
			{
				if(currentEditor != null)
					return currentEditor.Filename;
				return "";
			}
		}

		/// <summary>
		/// Reading this property has side effects. It saves unsaved editor changes, clears the
		/// stack-trace list and shows the output tab. It then returns the result of
		/// updateRemoteToolHost, which may recompile and restart the tool.
		/// </summary>
		private bool doesCurrentToolBuild
		{
			get
			{
				if (currentEditor != null && currentEditor.HasUnpersistedChanges)
					currentEditor.Persist();

				stackTraceListView.Items.Clear();
				tabControl.SelectedTab = outputTabPage;
				return updateRemoteToolHost();
			}
		}

		public ToolBuilderForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();		
			// Mono raises ButtonDropDown only for a button that already has a menu;
			// toolBar_ButtonDropDown replaces it with the tool's actions.
			foreach(ToolBarButton button in new ToolBarButton[]{configureToolBarButton, initializeToolBarButton, invokeToolBarButton, closeToolBarButton})
				button.DropDownMenu = new ContextMenu();
			// Mono runs a menu shortcut without opening its menu first, so the edit commands are
			// set here, and again when an editor is opened or closed: disabled with no editor.
			editMenuItem_Popup(this, EventArgs.Empty);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Editors that were taken out of the panel are no longer children of the form, so
			// base.Dispose does not reach them. Each cached control is disposed here, and a
			// failure in one is swallowed so the rest are still disposed.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if(cachedControls != null)
				{
					foreach(Control control in cachedControls.Values)
					{
						try{control.Dispose();}catch{}
					}
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the window's controls, menus and toolbar. The Add submenu under
		/// folderViewAddMenuItem repeats File &gt; Add and shares its Click handlers; it stays in
		/// the main menu only until ToolBuilderForm_Load moves it into the folder view's context
		/// menu.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ToolBuilderForm));
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.fileMenuItem = new System.Windows.Forms.MenuItem();
			this.newToolMenuItem = new System.Windows.Forms.MenuItem();
			this.openToolMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.addMenuItem = new System.Windows.Forms.MenuItem();
			this.addNewObjectMenuItem = new System.Windows.Forms.MenuItem();
			this.addNewClassMenuItem = new System.Windows.Forms.MenuItem();
			this.addNewFolderMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.addIconMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.addExistingFileMenuItem = new System.Windows.Forms.MenuItem();
			this.addExistingFolderMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.addDefaultScriptMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem20 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.closeMenuItem = new System.Windows.Forms.MenuItem();
			this.editMenuItem = new System.Windows.Forms.MenuItem();
			this.undoMenuItem = new System.Windows.Forms.MenuItem();
			this.redoMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem23 = new System.Windows.Forms.MenuItem();
			this.cutMenuItem = new System.Windows.Forms.MenuItem();
			this.copyMenuItem = new System.Windows.Forms.MenuItem();
			this.pasteMenuItem = new System.Windows.Forms.MenuItem();
			this.deleteMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem31 = new System.Windows.Forms.MenuItem();
			this.selectAllMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem30 = new System.Windows.Forms.MenuItem();
			this.findMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.preferenceMenuItem = new System.Windows.Forms.MenuItem();
			this.currentProjectSettingsMenuItem = new System.Windows.Forms.MenuItem();
			this.syntaxColoringEditorMenuItem = new System.Windows.Forms.MenuItem();
			this.EnvironmentSettingsMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.folderViewAddMenuItem = new System.Windows.Forms.MenuItem();
			this.folderViewAddNewObjectMenuItem = new System.Windows.Forms.MenuItem();
			this.folderViewAddNewClassMenuItem = new System.Windows.Forms.MenuItem();
			this.folderViewAddNewFolderMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.folderViewAddIconMenu = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.folderViewAddExistingFileMenuItem = new System.Windows.Forms.MenuItem();
			this.folderViewAddExistingFolderMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.menuItem21 = new System.Windows.Forms.MenuItem();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.newToolToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.openToolToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarSeperator1 = new System.Windows.Forms.ToolBarButton();
			this.configureToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.initializeToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.invokeToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.closeToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarSeperator2 = new System.Windows.Forms.ToolBarButton();
			this.buildToolFileToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.installToolInHotkeysToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.uploadToWebtoolBarButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.leftPanel = new System.Windows.Forms.Panel();
			this.tabControl2 = new System.Windows.Forms.TabControl();
			this.descriptionTabPage = new System.Windows.Forms.TabPage();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.filesTabControl = new System.Windows.Forms.TabControl();
			this.filesTabPage = new System.Windows.Forms.TabPage();
			this.folderView = new Hotkeys.Tools.Builder.FolderView();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tasksTabPage = new System.Windows.Forms.TabPage();
			this.tasksListView = new System.Windows.Forms.ListView();
			this.iconColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.descriptionColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.filenameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.lineColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.outputTabPage = new System.Windows.Forms.TabPage();
			this.consoleView = new Hotkeys.Tools.Builder.ConsoleView();
			this.stackTraceTabPage = new System.Windows.Forms.TabPage();
			this.stackTraceListView = new System.Windows.Forms.ListView();
			this.stackTraceImageColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.stackTraceLocationColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.stackTraceFileColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.stackTraceLineColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.splitter3 = new System.Windows.Forms.Splitter();
			this.panel = new System.Windows.Forms.Panel();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.leftPanel.SuspendLayout();
			this.tabControl2.SuspendLayout();
			this.descriptionTabPage.SuspendLayout();
			this.filesTabControl.SuspendLayout();
			this.filesTabPage.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tasksTabPage.SuspendLayout();
			this.outputTabPage.SuspendLayout();
			this.stackTraceTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 547);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(856, 22);
			this.statusBar.TabIndex = 0;
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.fileMenuItem,
																					 this.editMenuItem,
																					 this.menuItem2,
																					 this.menuItem3,
																					 this.menuItem4,
																					 this.folderViewAddMenuItem});
			// 
			// fileMenuItem
			// 
			this.fileMenuItem.Index = 0;
			this.fileMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.newToolMenuItem,
																						 this.openToolMenuItem,
																						 this.menuItem6,
																						 this.addMenuItem,
																						 this.menuItem20,
																						 this.menuItem5,
																						 this.menuItem7,
																						 this.closeMenuItem});
			this.fileMenuItem.Text = "&File";
			// 
			// newToolMenuItem
			// 
			this.newToolMenuItem.Index = 0;
			this.newToolMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.newToolMenuItem.Text = "&New Tool";
			this.newToolMenuItem.Click += new System.EventHandler(this.newToolMenuItem_Click);
			// 
			// openToolMenuItem
			// 
			this.openToolMenuItem.Index = 1;
			this.openToolMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.openToolMenuItem.Text = "&Open Tool";
			this.openToolMenuItem.Click += new System.EventHandler(this.openToolMenuItem_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 2;
			this.menuItem6.Text = "-";
			// 
			// addMenuItem
			// 
			this.addMenuItem.Index = 3;
			this.addMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.addNewObjectMenuItem,
																						this.addNewClassMenuItem,
																						this.addNewFolderMenuItem,
																						this.menuItem9,
																						this.addIconMenuItem,
																						this.menuItem19,
																						this.addExistingFileMenuItem,
																						this.addExistingFolderMenuItem,
																						this.menuItem15,
																						this.addDefaultScriptMenuItem});
			this.addMenuItem.Text = "&Add";
			// 
			// addNewObjectMenuItem
			// 
			this.addNewObjectMenuItem.Index = 0;
			this.addNewObjectMenuItem.Text = "New &Object";
			this.addNewObjectMenuItem.Click += new System.EventHandler(this.addNewObjectMenuItem_Click);
			// 
			// addNewClassMenuItem
			// 
			this.addNewClassMenuItem.Index = 1;
			this.addNewClassMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftA;
			this.addNewClassMenuItem.Text = "New &Class";
			this.addNewClassMenuItem.Click += new System.EventHandler(this.addNewClassMenuItem_Click);
			// 
			// addNewFolderMenuItem
			// 
			this.addNewFolderMenuItem.Index = 2;
			this.addNewFolderMenuItem.Text = "New &Folder";
			this.addNewFolderMenuItem.Click += new System.EventHandler(this.addNewFolderMenuItem_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 3;
			this.menuItem9.Text = "-";
			// 
			// addIconMenuItem
			// 
			this.addIconMenuItem.Index = 4;
			this.addIconMenuItem.Text = "&Icon";
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 5;
			this.menuItem19.Text = "-";
			// 
			// addExistingFileMenuItem
			// 
			this.addExistingFileMenuItem.Index = 6;
			this.addExistingFileMenuItem.Text = "&Existing File";
			this.addExistingFileMenuItem.Click += new System.EventHandler(this.addExistingFileMenuItem_Click);
			// 
			// addExistingFolderMenuItem
			// 
			this.addExistingFolderMenuItem.Index = 7;
			this.addExistingFolderMenuItem.Text = "E&xisting Folder";
			this.addExistingFolderMenuItem.Click += new System.EventHandler(this.addExistingFolderMenuItem_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 8;
			this.menuItem15.Text = "-";
			// 
			// addDefaultScriptMenuItem
			// 
			this.addDefaultScriptMenuItem.Index = 9;
			this.addDefaultScriptMenuItem.Text = "&Default Script";
			this.addDefaultScriptMenuItem.Click += new System.EventHandler(this.addDefaultScriptMenuItem_Click);
			// 
			// menuItem20
			// 
			this.menuItem20.Index = 4;
			this.menuItem20.Text = "-";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "P&roperties";
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 6;
			this.menuItem7.Text = "-";
			// 
			// closeMenuItem
			// 
			this.closeMenuItem.Index = 7;
			this.closeMenuItem.Text = "E&xit";
			this.closeMenuItem.Click += new System.EventHandler(this.closeMenuItem_Click);
			// 
			// editMenuItem
			// 
			this.editMenuItem.Index = 1;
			this.editMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.undoMenuItem,
																						 this.redoMenuItem,
																						 this.menuItem23,
																						 this.cutMenuItem,
																						 this.copyMenuItem,
																						 this.pasteMenuItem,
																						 this.deleteMenuItem,
																						 this.menuItem31,
																						 this.selectAllMenuItem,
																						 this.menuItem30,
																						 this.findMenuItem,
																						 this.menuItem8,
																						 this.preferenceMenuItem});
			this.editMenuItem.Text = "&Edit";
			this.editMenuItem.Popup += new System.EventHandler(this.editMenuItem_Popup);
			// 
			// undoMenuItem
			// 
			this.undoMenuItem.Index = 0;
			this.undoMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.undoMenuItem.Text = "Undo";
			this.undoMenuItem.Click += new System.EventHandler(this.undoMenuItem_Click);
			// 
			// redoMenuItem
			// 
			this.redoMenuItem.Index = 1;
			this.redoMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
			this.redoMenuItem.Text = "Redo";
			this.redoMenuItem.Click += new System.EventHandler(this.redoMenuItem_Click);
			// 
			// menuItem23
			// 
			this.menuItem23.Index = 2;
			this.menuItem23.Text = "-";
			// 
			// cutMenuItem
			// 
			this.cutMenuItem.Index = 3;
			this.cutMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.cutMenuItem.Text = "Cu&t";
			this.cutMenuItem.Click += new System.EventHandler(this.cutMenuItem_Click);
			// 
			// copyMenuItem
			// 
			this.copyMenuItem.Index = 4;
			this.copyMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.copyMenuItem.Text = "&Copy";
			this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
			// 
			// pasteMenuItem
			// 
			this.pasteMenuItem.Index = 5;
			this.pasteMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.pasteMenuItem.Text = "&Paste";
			this.pasteMenuItem.Click += new System.EventHandler(this.pasteMenuItem_Click);
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Index = 6;
			this.deleteMenuItem.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.deleteMenuItem.Text = "&Delete";
			this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
			// 
			// menuItem31
			// 
			this.menuItem31.Index = 7;
			this.menuItem31.Text = "-";
			// 
			// selectAllMenuItem
			// 
			this.selectAllMenuItem.Index = 8;
			this.selectAllMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.selectAllMenuItem.Text = "Select &All";
			this.selectAllMenuItem.Click += new System.EventHandler(this.selectAllMenuItem_Click);
			// 
			// menuItem30
			// 
			this.menuItem30.Index = 9;
			this.menuItem30.Text = "-";
			// 
			// findMenuItem
			// 
			this.findMenuItem.Index = 10;
			this.findMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.findMenuItem.Text = "&Find and replace";
			this.findMenuItem.Click += new System.EventHandler(this.findMenuItem_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 11;
			this.menuItem8.Text = "-";
			// 
			// preferenceMenuItem
			// 
			this.preferenceMenuItem.Index = 12;
			this.preferenceMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								this.currentProjectSettingsMenuItem,
																								this.syntaxColoringEditorMenuItem,
																								this.EnvironmentSettingsMenuItem});
			this.preferenceMenuItem.Text = "Preferences";
			this.preferenceMenuItem.Click += new System.EventHandler(this.preferenceMenuItem_Click);
			// 
			// currentProjectSettingsMenuItem
			// 
			this.currentProjectSettingsMenuItem.Index = 0;
			this.currentProjectSettingsMenuItem.Text = "Current Project";
			this.currentProjectSettingsMenuItem.Click += new System.EventHandler(this.currentProjectSettingsMenuItem_Click);
			// 
			// syntaxColoringEditorMenuItem
			// 
			this.syntaxColoringEditorMenuItem.Index = 1;
			this.syntaxColoringEditorMenuItem.Text = "Code Editor Syntax Coloring";
			this.syntaxColoringEditorMenuItem.Click += new System.EventHandler(this.syntaxColoringEditorMenuItem_Click);
			// 
			// EnvironmentSettingsMenuItem
			// 
			this.EnvironmentSettingsMenuItem.Index = 2;
			this.EnvironmentSettingsMenuItem.Text = "Environment";
			this.EnvironmentSettingsMenuItem.Click += new System.EventHandler(this.EnvironmentSettingsMenuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 2;
			this.menuItem2.Text = "&Debug";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 3;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem10,
																					  this.menuItem11});
			this.menuItem3.Text = "&Build";
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 0;
			this.menuItem10.Text = "Create Tool File";
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 1;
			this.menuItem11.Text = "Install tool in Hotkeys";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 4;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem12,
																					  this.menuItem13,
																					  this.menuItem14});
			this.menuItem4.Text = "&Help";
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 0;
			this.menuItem12.Text = "&Help";
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 1;
			this.menuItem13.Text = "-";
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 2;
			this.menuItem14.Text = "&About";
			// 
			// folderViewAddMenuItem
			// 
			this.folderViewAddMenuItem.Index = 5;
			this.folderViewAddMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.folderViewAddNewObjectMenuItem,
																								  this.folderViewAddNewClassMenuItem,
																								  this.folderViewAddNewFolderMenuItem,
																								  this.menuItem17,
																								  this.folderViewAddIconMenu,
																								  this.menuItem1,
																								  this.folderViewAddExistingFileMenuItem,
																								  this.folderViewAddExistingFolderMenuItem,
																								  this.menuItem18,
																								  this.menuItem21});
			this.folderViewAddMenuItem.Text = "&Add";
			// 
			// folderViewAddNewObjectMenuItem
			// 
			this.folderViewAddNewObjectMenuItem.Index = 0;
			this.folderViewAddNewObjectMenuItem.Text = "New &Object";
			this.folderViewAddNewObjectMenuItem.Click += new System.EventHandler(this.addNewObjectMenuItem_Click);
			// 
			// folderViewAddNewClassMenuItem
			// 
			this.folderViewAddNewClassMenuItem.Index = 1;
			this.folderViewAddNewClassMenuItem.Text = "New &Class";
			this.folderViewAddNewClassMenuItem.Click += new System.EventHandler(this.addNewClassMenuItem_Click);
			// 
			// folderViewAddNewFolderMenuItem
			// 
			this.folderViewAddNewFolderMenuItem.Index = 2;
			this.folderViewAddNewFolderMenuItem.Text = "New &Folder";
			this.folderViewAddNewFolderMenuItem.Click += new System.EventHandler(this.addNewFolderMenuItem_Click);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 3;
			this.menuItem17.Text = "-";
			// 
			// folderViewAddIconMenu
			// 
			this.folderViewAddIconMenu.Index = 4;
			this.folderViewAddIconMenu.Text = "Icon";
			this.folderViewAddIconMenu.Click += new System.EventHandler(this.addIconMenu_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 5;
			this.menuItem1.Text = "-";
			// 
			// folderViewAddExistingFileMenuItem
			// 
			this.folderViewAddExistingFileMenuItem.Index = 6;
			this.folderViewAddExistingFileMenuItem.Text = "&Existing File";
			this.folderViewAddExistingFileMenuItem.Click += new System.EventHandler(this.addExistingFileMenuItem_Click);
			// 
			// folderViewAddExistingFolderMenuItem
			// 
			this.folderViewAddExistingFolderMenuItem.Index = 7;
			this.folderViewAddExistingFolderMenuItem.Text = "E&xisting Folder";
			this.folderViewAddExistingFolderMenuItem.Click += new System.EventHandler(this.addExistingFolderMenuItem_Click);
			// 
			// menuItem18
			// 
			this.menuItem18.Index = 8;
			this.menuItem18.Text = "-";
			// 
			// menuItem21
			// 
			this.menuItem21.Index = 9;
			this.menuItem21.Text = "&Default Script";
			this.menuItem21.Click += new System.EventHandler(this.addDefaultScriptMenuItem_Click);
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.newToolToolBarButton,
																					   this.openToolToolBarButton,
																					   this.toolBarSeperator1,
																					   this.configureToolBarButton,
																					   this.initializeToolBarButton,
																					   this.invokeToolBarButton,
																					   this.closeToolBarButton,
																					   this.toolBarSeperator2,
																					   this.buildToolFileToolBarButton,
																					   this.installToolInHotkeysToolBarButton,
																					   this.uploadToWebtoolBarButton,
																					   this.toolBarButton1});
			this.toolBar.ButtonSize = new System.Drawing.Size(21, 21);
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(856, 28);
			this.toolBar.TabIndex = 1;
			this.toolBar.ButtonDropDown += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonDropDown);
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// newToolToolBarButton
			// 
			this.newToolToolBarButton.ImageIndex = 2;
			this.newToolToolBarButton.ToolTipText = "New Tool";
			// 
			// openToolToolBarButton
			// 
			this.openToolToolBarButton.ImageIndex = 1;
			this.openToolToolBarButton.ToolTipText = "Open Tool";
			// 
			// toolBarSeperator1
			// 
			this.toolBarSeperator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// configureToolBarButton
			// 
			this.configureToolBarButton.ImageIndex = 10;
			this.configureToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.configureToolBarButton.ToolTipText = "Configure";
			// 
			// initializeToolBarButton
			// 
			this.initializeToolBarButton.ImageIndex = 8;
			this.initializeToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.initializeToolBarButton.ToolTipText = "Initialize";
			// 
			// invokeToolBarButton
			// 
			this.invokeToolBarButton.ImageIndex = 11;
			this.invokeToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.invokeToolBarButton.ToolTipText = "Invoke";
			// 
			// closeToolBarButton
			// 
			this.closeToolBarButton.ImageIndex = 9;
			this.closeToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.closeToolBarButton.ToolTipText = "Close";
			// 
			// toolBarSeperator2
			// 
			this.toolBarSeperator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// buildToolFileToolBarButton
			// 
			this.buildToolFileToolBarButton.ImageIndex = 17;
			this.buildToolFileToolBarButton.ToolTipText = "Build distributable file.";
			// 
			// installToolInHotkeysToolBarButton
			// 
			this.installToolInHotkeysToolBarButton.ImageIndex = 18;
			this.installToolInHotkeysToolBarButton.ToolTipText = "Install tool in Hotkeys.";
			// 
			// uploadToWebtoolBarButton
			// 
			this.uploadToWebtoolBarButton.ImageIndex = 16;
			this.uploadToWebtoolBarButton.ToolTipText = "Upload to web.";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// propertyGrid
			// 
			this.propertyGrid.BackColor = System.Drawing.SystemColors.Control;
			this.propertyGrid.CommandsVisibleIfAvailable = true;
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.LargeButtons = false;
			this.propertyGrid.LineColor = System.Drawing.SystemColors.Control;
			this.propertyGrid.Location = new System.Drawing.Point(0, 0);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			this.propertyGrid.Size = new System.Drawing.Size(250, 271);
			this.propertyGrid.TabIndex = 2;
			this.propertyGrid.Text = "propertyGrid1";
			this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
			// 
			// leftPanel
			// 
			this.leftPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.tabControl2,
																					this.splitter1,
																					this.filesTabControl});
			this.leftPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.leftPanel.Location = new System.Drawing.Point(0, 28);
			this.leftPanel.Name = "leftPanel";
			this.leftPanel.Size = new System.Drawing.Size(258, 519);
			this.leftPanel.TabIndex = 7;
			// 
			// tabControl2
			// 
			this.tabControl2.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabControl2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.descriptionTabPage});
			this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl2.ImageList = this.imageList;
			this.tabControl2.Location = new System.Drawing.Point(0, 221);
			this.tabControl2.Name = "tabControl2";
			this.tabControl2.SelectedIndex = 0;
			this.tabControl2.Size = new System.Drawing.Size(258, 298);
			this.tabControl2.TabIndex = 2;
			// 
			// descriptionTabPage
			// 
			this.descriptionTabPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																							 this.propertyGrid});
			this.descriptionTabPage.ImageIndex = 5;
			this.descriptionTabPage.Location = new System.Drawing.Point(4, 4);
			this.descriptionTabPage.Name = "descriptionTabPage";
			this.descriptionTabPage.Size = new System.Drawing.Size(250, 271);
			this.descriptionTabPage.TabIndex = 0;
			this.descriptionTabPage.Text = "Properties";
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 218);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(258, 3);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// filesTabControl
			// 
			this.filesTabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.filesTabControl.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.filesTabPage});
			this.filesTabControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.filesTabControl.ImageList = this.imageList;
			this.filesTabControl.Location = new System.Drawing.Point(0, 0);
			this.filesTabControl.Name = "filesTabControl";
			this.filesTabControl.SelectedIndex = 0;
			this.filesTabControl.Size = new System.Drawing.Size(258, 218);
			this.filesTabControl.TabIndex = 0;
			// 
			// filesTabPage
			// 
			this.filesTabPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.folderView});
			this.filesTabPage.ImageIndex = 1;
			this.filesTabPage.Location = new System.Drawing.Point(4, 4);
			this.filesTabPage.Name = "filesTabPage";
			this.filesTabPage.Size = new System.Drawing.Size(250, 191);
			this.filesTabPage.TabIndex = 0;
			this.filesTabPage.Text = "Files";
			// 
			// folderView
			// 
			this.folderView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.folderView.Location = new System.Drawing.Point(0, 0);
			this.folderView.Name = "folderView";
			this.folderView.Path = "";
			this.folderView.SelectedPath = "";
			this.folderView.Size = new System.Drawing.Size(250, 191);
			this.folderView.TabIndex = 0;
			this.folderView.BeforeDelete += new Hotkeys.Tools.Builder.BeforeDeleteEventHandler(this.folderView_BeforeDelete);
			this.folderView.SelectedPathChanged += new Hotkeys.Tools.Builder.SelectedPathChangedEventHandler(this.folderViewSelectedPathChanged);
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(258, 28);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(3, 519);
			this.splitter2.TabIndex = 8;
			this.splitter2.TabStop = false;
			// 
			// tabControl
			// 
			this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabControl.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.tasksTabPage,
																					 this.outputTabPage,
																					 this.stackTraceTabPage});
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tabControl.ImageList = this.imageList;
			this.tabControl.Location = new System.Drawing.Point(261, 409);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(595, 138);
			this.tabControl.TabIndex = 9;
			// 
			// tasksTabPage
			// 
			this.tasksTabPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.tasksListView});
			this.tasksTabPage.ImageIndex = 3;
			this.tasksTabPage.Location = new System.Drawing.Point(4, 4);
			this.tasksTabPage.Name = "tasksTabPage";
			this.tasksTabPage.Size = new System.Drawing.Size(587, 111);
			this.tasksTabPage.TabIndex = 0;
			this.tasksTabPage.Text = "Task List";
			this.tasksTabPage.ToolTipText = "Show information on active tasks and build issues for the current tool project.";
			// 
			// tasksListView
			// 
			this.tasksListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.iconColumnHeader,
																							this.descriptionColumnHeader,
																							this.filenameColumnHeader,
																							this.lineColumnHeader});
			this.tasksListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tasksListView.FullRowSelect = true;
			this.tasksListView.GridLines = true;
			this.tasksListView.Location = new System.Drawing.Point(0, 0);
			this.tasksListView.MultiSelect = false;
			this.tasksListView.Name = "tasksListView";
			this.tasksListView.Size = new System.Drawing.Size(587, 111);
			this.tasksListView.SmallImageList = this.imageList;
			this.tasksListView.TabIndex = 0;
			this.tasksListView.View = System.Windows.Forms.View.Details;
			this.tasksListView.SelectedIndexChanged += new System.EventHandler(this.tasksListView_SelectedIndexChanged);
			// 
			// iconColumnHeader
			// 
			this.iconColumnHeader.Text = "";
			this.iconColumnHeader.Width = 24;
			// 
			// descriptionColumnHeader
			// 
			this.descriptionColumnHeader.Text = "Description";
			this.descriptionColumnHeader.Width = 350;
			// 
			// filenameColumnHeader
			// 
			this.filenameColumnHeader.Text = "File";
			this.filenameColumnHeader.Width = 150;
			// 
			// lineColumnHeader
			// 
			this.lineColumnHeader.Text = "Line";
			// 
			// outputTabPage
			// 
			this.outputTabPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.consoleView});
			this.outputTabPage.ImageIndex = 4;
			this.outputTabPage.Location = new System.Drawing.Point(4, 4);
			this.outputTabPage.Name = "outputTabPage";
			this.outputTabPage.Size = new System.Drawing.Size(587, 111);
			this.outputTabPage.TabIndex = 1;
			this.outputTabPage.Text = "Output";
			this.outputTabPage.ToolTipText = "Shows console output of the tool builder and running tools.";
			this.outputTabPage.Visible = false;
			// 
			// consoleView
			// 
			this.consoleView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.consoleView.Location = new System.Drawing.Point(0, 0);
			this.consoleView.Name = "consoleView";
			this.consoleView.Size = new System.Drawing.Size(587, 111);
			this.consoleView.TabIndex = 0;
			// 
			// stackTraceTabPage
			// 
			this.stackTraceTabPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																							 this.stackTraceListView});
			this.stackTraceTabPage.ImageIndex = 15;
			this.stackTraceTabPage.Location = new System.Drawing.Point(4, 4);
			this.stackTraceTabPage.Name = "stackTraceTabPage";
			this.stackTraceTabPage.Size = new System.Drawing.Size(587, 111);
			this.stackTraceTabPage.TabIndex = 2;
			this.stackTraceTabPage.Text = "Stack Trace";
			this.stackTraceTabPage.ToolTipText = "Displays call stack on runtime exceptions to help diagnose the problem.";
			// 
			// stackTraceListView
			// 
			this.stackTraceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.stackTraceImageColumnHeader,
																								 this.stackTraceLocationColumnHeader,
																								 this.stackTraceFileColumnHeader,
																								 this.stackTraceLineColumnHeader});
			this.stackTraceListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.stackTraceListView.FullRowSelect = true;
			this.stackTraceListView.GridLines = true;
			this.stackTraceListView.Location = new System.Drawing.Point(0, 0);
			this.stackTraceListView.MultiSelect = false;
			this.stackTraceListView.Name = "stackTraceListView";
			this.stackTraceListView.Size = new System.Drawing.Size(587, 111);
			this.stackTraceListView.SmallImageList = this.imageList;
			this.stackTraceListView.TabIndex = 1;
			this.stackTraceListView.View = System.Windows.Forms.View.Details;
			this.stackTraceListView.SelectedIndexChanged += new System.EventHandler(this.stackTraceListView_SelectedIndexChanged);
			// 
			// stackTraceImageColumnHeader
			// 
			this.stackTraceImageColumnHeader.Text = "";
			this.stackTraceImageColumnHeader.Width = 24;
			// 
			// stackTraceLocationColumnHeader
			// 
			this.stackTraceLocationColumnHeader.Text = "Location";
			this.stackTraceLocationColumnHeader.Width = 350;
			// 
			// stackTraceFileColumnHeader
			// 
			this.stackTraceFileColumnHeader.Text = "File";
			this.stackTraceFileColumnHeader.Width = 150;
			// 
			// stackTraceLineColumnHeader
			// 
			this.stackTraceLineColumnHeader.Text = "Line";
			// 
			// splitter3
			// 
			this.splitter3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter3.Location = new System.Drawing.Point(261, 406);
			this.splitter3.Name = "splitter3";
			this.splitter3.Size = new System.Drawing.Size(595, 3);
			this.splitter3.TabIndex = 10;
			this.splitter3.TabStop = false;
			// 
			// panel
			// 
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(261, 28);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(595, 378);
			this.panel.TabIndex = 11;
			// 
			// menuItem16
			// 
			this.menuItem16.Index = -1;
			this.menuItem16.Text = "";
			// 
			// ToolBuilderForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(856, 569);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel,
																		  this.splitter3,
																		  this.tabControl,
																		  this.splitter2,
																		  this.leftPanel,
																		  this.toolBar,
																		  this.statusBar});
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "ToolBuilderForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Form1";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ToolBuilderForm_Closing);
			this.Load += new System.EventHandler(this.ToolBuilderForm_Load);
			this.leftPanel.ResumeLayout(false);
			this.tabControl2.ResumeLayout(false);
			this.descriptionTabPage.ResumeLayout(false);
			this.filesTabControl.ResumeLayout(false);
			this.filesTabPage.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.tasksTabPage.ResumeLayout(false);
			this.outputTabPage.ResumeLayout(false);
			this.stackTraceTabPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Creates the tool folder, which is not an error if the folder already exists. It writes a
		/// default tool description carrying the given name, then writes the template script as
		/// ToolInterface.cs, replacing any file of that name.
		/// </summary>
		private static void createTool(string name, string path)
		{
			Directory.CreateDirectory(path);
			ToolDescription desc = new ToolDescription(true);//Populated with default values.
			desc.Name = name;
			LaxSerialization.LaxSerialize(desc, Path.Combine(path, Globals.ToolDescriptionFileName));
			createDefaultScript(Path.Combine(path, "ToolInterface.cs"));
		}

		/// <summary>
		/// Copies the embedded template resource to path as-is, overwriting an existing file. If
		/// the resource name does not match, GetManifestResourceStream returns null and the
		/// StreamReader constructor throws.
		/// </summary>
		private static void createDefaultScript(string path)
		{
			using(StreamReader reader = 
				new StreamReader(Assembly.GetAssembly(typeof(ToolBuilderForm)).GetManifestResourceStream("HotkeysToolBuilder.Template.ToolInterface.cs")))
			using(StreamWriter writer = new StreamWriter(path, false))
				writer.Write(reader.ReadToEnd());
		}

		/// <summary>
		/// The order matters. First the new folder is checked. Then the old tool's settings are
		/// saved while folderView.Path still names it, the current editor is saved and disposed,
		/// and the host is stopped. Only then does the form switch to the new path and compile it.
		/// </summary>
		private void setCurrentTool(string path)
		{
			// A folder without a tool description is not opened, and the current tool stays.
			Tool tool = Tool.OpenTool(path);
			if(tool == null)
			{
				MessageBox.Show(this, path + " holds no tool.", "Open tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// saveProjectSettings keys its settings by folderView.Path, so it has to run before
			// the path below is replaced.
			if(folderView.Path != "")
				saveProjectSettings();//Save last project settings

			if(currentEditor != null)
			{
				if(currentEditor.HasUnpersistedChanges)
					currentEditor.Persist();
				// The editor is removed from the panel and from the cache, so a disposed control
				// is never handed out again by openFileInEditor.
				panel.Controls.Clear();
				((Control)currentEditor).Dispose();
				cachedControls.Remove(currentEditor.GetType());
				currentEditor = null;				
				// With no editor open, this disables every edit command.
				editMenuItem_Popup(this, EventArgs.Empty);
			}

			this.propertyGrid.SelectedObject = null;
			// A failed Stop is only logged, so switching tools still goes ahead.
			if(remoteToolHost != null)
			{
				try
				{
					remoteToolHost.Stop();
				}
				catch(Exception e)
				{
					Console.WriteLine(e.ToString());
					//Just ignore if failed...
				}
				remoteToolHost = null;
				GC.Collect();
			}

			this.Text = tool.Description.Name + " - altator hotkeys tool builder";
			folderView.Path = path;
			// If this tool has a recorded last document, loadProjectSettings sets it as the folder
			// view's SelectedPath.
			loadProjectSettings(path);//Load last project settings
			Settings.GetSettings().LastToolPath = path;
			// Forces the update below to compile the newly opened folder rather than start
			// whatever the old host held.
			this.changeSinceLastCompile = true;
			this.updateRemoteToolHost();
		}

		private CompilerResults compileTool()
		{
			//'Create an instance of CSharpCodeProvider
			CSharpCodeProvider codeProvider = new CSharpCodeProvider(); 

			//'Get an ICodeCompiler
			ICodeCompiler compiler = codeProvider.CreateCompiler();

			// allocate the controlling variables for the compile
			string[] referencedAssemblies = this.getReferencedAssemblies();

			// The arguments are the reference list, the output path (tool.dll inside the tool
			// folder) and includeDebugInformation set to false.
			CompilerParameters cp = new CompilerParameters(
											referencedAssemblies, 
											System.IO.Path.Combine(folderView.Path,"tool.dll"), 
											false);
			// Produces a library rather than an executable.
			cp.GenerateExecutable = false;

			// derive the collection of source files from the
			// Source Control Project
			string[] code = this.getToolSources();
			// The batch takes source text, not file names; getToolSources reads every file's
			// contents first.
			return compiler.CompileAssemblyFromSourceBatch(cp, code);
		}

		/// <summary>
		/// Builds the compiler reference list in three parts. The tool description's GAC references
		/// are added as simple names such as "System.Xml.dll". The assembly that defines HotKey is
		/// added by full path. Last comes every .dll anywhere under the tool folder.
		/// </summary>
		private string[] getReferencedAssemblies()
		{
			ArrayList list = new ArrayList();
			ToolDescription description = 
				(ToolDescription)LaxSerialization.LaxDeserialize(Path.Combine(this.folderView.Path, Globals.ToolDescriptionFileName));

			foreach(AssemblyName asm in description.GacReferences)
			{
				list.Add(asm.Name + ".dll");
			}

			list.Add(typeof(HotKey).Assembly.Location);
			// Every .dll under the tool folder is added as a reference, except the compile's own
			// output.
			findFilesOfType(this.folderView.Path, list, "*.dll");
			// ArrayList.Remove compares the strings exactly. A previous build's output is found by
			// findFilesOfType, so without this removal tool.dll would be referenced by its own
			// compile.
			list.Remove(Path.Combine(this.folderView.Path, "tool.dll"));
			string[] dlls = new string[list.Count];
			list.CopyTo(dlls);
			return dlls;
		}

		/// <summary>
		/// Returns the full text of each .cs file under the tool folder, in the depth-first order
		/// that findFilesOfType yields.
		/// </summary>
		private string[] getToolSources()
		{
			ArrayList sources = new ArrayList();
			findFilesOfType(folderView.Path, sources, "*.cs");

			string[] codes = new string[sources.Count];
			for(int i = 0; i < sources.Count; i++)
			{
				StreamReader reader = new StreamReader((string)sources[i]);
				codes[i] = reader.ReadToEnd();
				reader.Close();
			}
			return codes;
		}

		/// <summary>
		/// Recursively appends to list the full paths of files that match the search pattern (for
		/// example "*.cs"). A folder's own files come before those of its subfolders: with
		/// root\a.cs and root\sub\b.cs the list gets root\a.cs, then root\sub\b.cs. A missing
		/// folder or a null list adds nothing.
		/// </summary>
		private void findFilesOfType(string path, IList list, string extension)
		{
			if (Directory.Exists(path) && list != null)
			{
				foreach (string file in Directory.GetFiles(path, extension))
				{
					list.Add(file);
				}

				foreach (string folder in Directory.GetDirectories(path))
				{
					findFilesOfType(folder, list, extension);
				}
			}
		}

		private void loadIDESettings()
		{
			// Checking for a tool here, before calling setCurrentTool, means a stale last path is
			// skipped silently at startup instead of raising setCurrentTool's error box.
			if(Settings.GetSettings().LastToolPath != "" &&
				Directory.Exists(Settings.GetSettings().LastToolPath))
			{
				Tool tool = Tool.OpenTool(Settings.GetSettings().LastToolPath);
				if(tool != null)
				{
					this.setCurrentTool(Settings.GetSettings().LastToolPath);
					this.changeSinceLastCompile = true;	
				}
			}

			// saveIDESettings stores bounds only while the window is Normal, so these are normal
			// bounds; they are applied before WindowState is restored.
			Location = Settings.GetSettings().LastMainWindowLocation;
			Size = Settings.GetSettings().LastMainWindowSize;
			WindowState = Settings.GetSettings().LastMainWindowState;
			
			filesTabControl.Height = Settings.GetSettings().LastFilesTabControlHeight;
			leftPanel.Width = Settings.GetSettings().LastLeftPanelWidth;	
			tabControl.Height = Settings.GetSettings().LastTabControlHeight;		
		}

		private void saveIDESettings()
		{
			// Bounds taken while the window is maximized or minimized would overwrite the normal
			// ones, so only the state is saved in those cases.
			if(WindowState == FormWindowState.Normal)
			{
				Settings.GetSettings().LastMainWindowLocation = Location;
				Settings.GetSettings().LastMainWindowSize = Size;
			}
			Settings.GetSettings().LastMainWindowState = WindowState;

			Settings.GetSettings().LastFilesTabControlHeight = filesTabControl.Size.Height;
			Settings.GetSettings().LastLeftPanelWidth = leftPanel.Size.Width;
			Settings.GetSettings().LastTabControlHeight = tabControl.Size.Height;
			Settings.PersistSettings();
		}

		/// <summary>
		/// Records the current editor's file as the tool's last document. An empty editor file name
		/// leaves the earlier value in place.
		/// </summary>
		private void saveProjectSettings()
		{
			if(folderView.Path != "")
			{
				ProjectSettings projectSettings = ProjectSettings.GetSettings(folderView.Path);
				if(currentEditor != null && currentEditor.Filename != "")
					projectSettings.LastDocumentPath = currentEditor.Filename;

				ProjectSettings.PersistSettings();
			}
		}

		private void loadProjectSettings(string toolPath)
		{
			ProjectSettings projectSettings = ProjectSettings.GetSettings(toolPath);
			if(projectSettings.LastDocumentPath != "")
			{
				folderView.SelectedPath = projectSettings.LastDocumentPath;
			}
		}

		/// <summary>
		/// Shows filename in an editor of editorType. An editor of a different type is cached under
		/// its type and taken out of the panel. The editor for editorType is then fetched from the
		/// cache or, failing that, created and wired. Finally it is docked into the panel, the verb
		/// buttons are rebuilt and the file is loaded.
		/// </summary>
		private void openFileInEditor(string filename, Type editorType, bool reload)
		{
			if(currentEditor != null && currentEditor.GetType() != editorType)
			{
				// Checking ContainsValue avoids Hashtable.Add throwing for an editor that is
				// already cached.
				if(!cachedControls.ContainsValue(currentEditor))
					cachedControls.Add(currentEditor.GetType(), currentEditor);

				panel.Controls.Clear();
				currentEditor = null;
				// Clears the old editor's verb buttons while no editor is current.
				updateEditorToolbarButtons();
				GC.Collect();
			}

			if(currentEditor == null)
				currentEditor = (IEditor)cachedControls[editorType];
			
			if(currentEditor == null)
			{
				// Event handlers are attached only when an editor is created; cached editors keep
				// their subscriptions.
				currentEditor = (IEditor)Activator.CreateInstance(editorType);
				currentEditor.OnChange += new EventHandler(currentEditor_OnChange);
				currentEditor.OnBeforePersist += new EventHandler(currentEditor_OnBeforePersist);
				currentEditor.OnPersist += new EventHandler(currentEditor_OnPersist);
				currentEditor.PropertyGrid = propertyGrid;
			}

			if(false == panel.Controls.Contains((Control)currentEditor))
			{
				panel.Controls.Add((Control)currentEditor);
				((Control)currentEditor).Dock = DockStyle.Fill;
			}
			updateEditorToolbarButtons();

			// With reload false, a file already open is left as it is. For example, clicking a
			// stack-trace row for the open file only moves the selection.
			if(currentEditor.Filename != filename || reload)
				currentEditor.Filename = filename;
			editMenuItem_Popup(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns true when the tool host has been started. It recompiles only when
		/// changeSinceLastCompile is set; otherwise compilerResults stays null, the existing host
		/// is started again and the task list is cleared. Any exception is shown as a single
		/// task-list row, and the method returns false.
		/// </summary>
		private bool updateRemoteToolHost()
		{
			try
			{
				CompilerResults compilerResults = null;
				// The host is stopped before compileTool rewrites tool.dll, just as
				// currentEditor_OnBeforePersist does before a save.
				if(changeSinceLastCompile && remoteToolHost != null)
					remoteToolHost.Stop();

				if(changeSinceLastCompile)
					compilerResults = this.compileTool();

				if(remoteToolHost == null)
					remoteToolHost = new ToolRemoteHost(this.folderView.Path);

				// A tool that does not compile is not started: its errors are listed instead.
				if(compilerResults != null && compilerResults.Errors.HasErrors)
				{
					this.updateTaskList(compilerResults);
					tabControl.SelectedTab = this.tasksTabPage;
					// changeSinceLastCompile stays true on this path, so the next call compiles
					// again.
					return false;
				}
				remoteToolHost.Start();
				changeSinceLastCompile = false;
				// After a successful compile this lists any remaining entries, such as warnings;
				// with null results it only clears the list.
				this.updateTaskList(compilerResults);
			}
			catch(Exception e)
			{
				tasksListView.Items.Clear();
				ListViewItem item = new ListViewItem();
				// The list's first column holds the icon, so these sub-items fill the Description,
				// File and Line columns with the message, the source and the method name.
				item.SubItems.Add(e.Message);
				item.SubItems.Add(e.Source);
				// An exception that crossed from the tool's domain can have no TargetSite.
				item.SubItems.Add(e.TargetSite == null ? "" : e.TargetSite.Name);
				item.ImageIndex = 12;
				tasksListView.Items.Add(item);
				tabControl.SelectedTab = this.tasksTabPage;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Caches one image-list index per verb, so each verb's image is added to imageList only
		/// once. The key is the verb alone, so the first editor that supplies an image for a verb
		/// decides its icon.
		/// </summary>
		private Hashtable verbImageIndexHashtable = new Hashtable();
		private int getCustomVerbImageIndex(EditorVerb verb)
		{
			if(verbImageIndexHashtable.ContainsKey(verb))
				return (int)verbImageIndexHashtable[verb];
			int imageIndex =
				imageList.Images.Add(currentEditor.GetVerbImage(verb), Color.Magenta);
			verbImageIndexHashtable.Add(verb, imageIndex);
			return imageIndex;
		}

		/// <summary>
		/// Swaps the toolbar's verb buttons for those of the current editor, appending one button
		/// per custom verb after the fixed buttons. Each button's Tag holds its verb, which
		/// toolBar_ButtonClick later runs.
		/// </summary>
		private void updateEditorToolbarButtons()
		{
			toolBar.SuspendLayout();
			removeEditorToolBarButtons();

			if(currentEditor != null && currentEditor.CustomVerbs != null)
			{
				foreach(EditorVerb verb in currentEditor.CustomVerbs)
				{
					ToolBarButton button = new ToolBarButton();
					button.Tag = verb;
					button.ToolTipText = verb.Description;
					button.ImageIndex = getCustomVerbImageIndex(verb);

					toolBar.Buttons.Add(button);
					editorButtonsHashtable.Add(button, verb);
				}
			}

			toolBar.ResumeLayout();
		}

		private void removeEditorToolBarButtons()
		{
			if(editorButtonsHashtable != null)
				foreach(ToolBarButton button in editorButtonsHashtable.Keys)
					toolBar.Buttons.Remove(button);
			editorButtonsHashtable = new Hashtable();
		}

		/// <summary>
		/// Lists every entry of the compiler results with error icon 12, keeping the CompilerError
		/// in Tag for tasksListView_SelectedIndexChanged. If no host exists, or the results are
		/// null, the list is left empty.
		/// </summary>
		private void updateTaskList(CompilerResults compilerResult)
		{
			tasksListView.Items.Clear();
			if(this.remoteToolHost != null)
			{
				if(compilerResult != null)
				{
					foreach(CompilerError error in compilerResult.Errors)
					{
						ListViewItem item = new ListViewItem();
						item.SubItems.Add(error.ErrorText);
						item.SubItems.Add(error.FileName);
						item.SubItems.Add(error.Line.ToString());
						item.Tag = error;
						item.ImageIndex = 12;
						tasksListView.Items.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the drop-down menu from the tool description on disk every time a drop-down
		/// opens, so newly saved actions show up at once. If the tool cannot be opened, the
		/// button's menu and testType are left unchanged.
		/// </summary>
		private void toolBar_ButtonDropDown(object sender, ToolBarButtonClickEventArgs e)
		{
			menu = new ContextMenu();
			Tool tool = Tool.OpenTool(folderView.Path);

			if(tool != null && tool.Description != null)
			{
				this.menuActionTable = new Hashtable(tool.Description.actionDescriptions.Length);
				foreach(ActionDescription action in tool.Description.ActionDescriptions)
				{
					MenuItem item = new MenuItem(action.Name);
					item.Click += new EventHandler(this.item_Click);
					this.menu.MenuItems.Add(item);
					this.menuActionTable.Add(item, action);
				}
				e.Button.DropDownMenu = menu;

				// testType is shared by all four menus; item_Click reads whatever the most recent
				// drop-down set.
				if(e.Button == configureToolBarButton) testType = TestTypes.Configure;
				else if(e.Button == initializeToolBarButton) testType = TestTypes.Initialize;
				else if(e.Button == invokeToolBarButton) testType = TestTypes.Invoke;
				else if(e.Button == closeToolBarButton) testType = TestTypes.Close;
				else testType = TestTypes.None;
			}

		}

		/// <summary>
		/// Makes sure the tool builds and its host is running, then makes the call chosen by
		/// testType with the clicked action's ID. The first three calls also pass "ToolBuilder".
		/// Exceptions with an inner exception are turned into stack-trace rows; any other exception
		/// only gets a message box.
		/// </summary>
		private void item_Click(object sender, EventArgs e)
		{
			if(doesCurrentToolBuild == false)
			{
				MessageBox.Show(this, "The tool failed to compile. Please review the tasks in the task list.", "Compilation failed",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			ITool tool = remoteToolHost;
			try
			{
				switch(testType)
				{
					case TestTypes.Configure:
						tool.ShowActionConfigDialog(((ActionDescription)this.menuActionTable[sender]).ID, "ToolBuilder");
						break;
					case TestTypes.Initialize:
						tool.InitializeAction(((ActionDescription)this.menuActionTable[sender]).ID, "ToolBuilder");
						break;
					case TestTypes.Invoke:
						tool.InvokeAction(((ActionDescription)this.menuActionTable[sender]).ID, "ToolBuilder");
						break;
					case TestTypes.Close:
						tool.CloseAction(((ActionDescription)this.menuActionTable[sender]).ID);
						break;
				}
			}
			catch(Exception exc)
			{
				Exception trueException = exc.InnerException;

				if(trueException == null)
				{
					MessageBox.Show(exc.Message, "Unhandled exception", 
						MessageBoxButtons.OK, MessageBoxIcon.Error);					
					return;
				}

				tabControl.SelectedTab = stackTraceTabPage;
				// Splitting on both '\r' and '\n' leaves empty pieces between them; the test below
				// drops them.
				string[] traces = trueException.StackTrace.Split(Environment.NewLine.ToCharArray());

				foreach(string str in traces)
				{
					string trace = str.Trim();
					if(trace != "" && trace.IndexOf(" in tool://") != -1)
					{
						// After Trim, each frame begins with "at ", which is three characters
						// long.
						trace = trace.Remove(0, 3);//Cut off: at 

						string method = trace.Substring(0, trace.IndexOf(" in tool://"));
						string file = trace.Substring(trace.IndexOf("/script/") + 8);
						string[] messages = file.Split(":".ToCharArray());
						string filepath = Path.Combine(folderView.Path, messages[0]);
						string lineno = messages[1].Replace("line ", "");
					
						ListViewItem itemStackTrace = new ListViewItem();
						ListViewItem.ListViewSubItem subItemStackTrace;
	
						// The first column is the icon, so these three sub-items land at
						// SubItems[1] to [3]; stackTraceListView_SelectedIndexChanged reads the
						// file from [2] and the line from [3].
						subItemStackTrace = new ListViewItem.ListViewSubItem(itemStackTrace, method);
						itemStackTrace.SubItems.Add(subItemStackTrace);
	
						subItemStackTrace = new ListViewItem.ListViewSubItem(itemStackTrace, filepath);
						itemStackTrace.SubItems.Add(subItemStackTrace);
						
						subItemStackTrace = new ListViewItem.ListViewSubItem(itemStackTrace, lineno);
						itemStackTrace.SubItems.Add(subItemStackTrace);
						itemStackTrace.Tag = trueException;

						itemStackTrace.ImageIndex = 12;
						stackTraceListView.Items.Add(itemStackTrace);
					}
				}
				// Selecting the top frame raises SelectedIndexChanged, which opens that file at
				// the frame's line.
				if(stackTraceListView.TopItem != null)
					stackTraceListView.TopItem.Selected = true;
				MessageBox.Show(trueException.Message, "Unhandled exception", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Writes the template script as ToolInterface.cs in the folder view's current folder. If
		/// that file exists, a save dialog asks for another name, starting from the same path;
		/// cancelling writes nothing.
		/// </summary>
		private void addDefaultScriptMenuItem_Click(object sender, EventArgs e)
		{
			string filename = Path.Combine(folderView.CurrentFolder, "ToolInterface.cs");
			if(File.Exists(filename))
			{
				SaveFileDialog dialog = new SaveFileDialog();
				dialog.FileName = filename;
				if(dialog.ShowDialog(this) == DialogResult.OK)
					filename = dialog.FileName;
				else 
					return;
			}
			createDefaultScript(filename);
		}

		/// <summary>
		/// Any unsaved edits are saved before another path takes over. Folders open nothing. ".cs"
		/// files go to ScriptEditor and ".xml" files to ObjectEditor, in either letter case; other
		/// extensions leave the current editor in place.
		/// </summary>
		private void folderViewSelectedPathChanged(object sender, FolderViewEventArgs e)
		{
			propertyGrid.SelectedObject = null;
			if(currentEditor != null && currentEditor.HasUnpersistedChanges)
				currentEditor.Persist();
			string path = e.SelectedPath;
			if(Directory.Exists(path))
				return;
			
			string ext = Path.GetExtension(path).ToLower();
			if(ext == ".cs")
				openFileInEditor(path, typeof(ScriptEditor), true);
			if(ext == ".xml")
				openFileInEditor(path, typeof(ObjectEditor), true);
		}

		/// <summary>
		/// createTool writes a default description, which is then read back, given a sample
		/// description, a friendly name and one "Hello world" action, and written again before the
		/// tool is opened.
		/// </summary>
		private void newToolMenuItem_Click(object sender, EventArgs e)
		{
			NewToolForm dialog = new NewToolForm();
			if(DialogResult.OK == dialog.ShowDialog())
			{
				createTool(dialog.ToolName, dialog.ToolPath);
				ToolDescription desc = (ToolDescription)LaxSerialization.LaxDeserialize(Path.Combine(dialog.ToolPath, Hotkeys.Globals.ToolDescriptionFileName));
		
				desc.Description = "Default description provided by the tool builder environment. Please replace this with your own.";
				desc.FriendlyName = "New tool";
				ActionDescription action = new ActionDescription();
				action.Name = "Hello world";
				action.ID = "HelloWorldAction";
				desc.ActionDescriptions = new ActionDescription[]{action};

				LaxSerialization.LaxSerialize(desc, Path.Combine(dialog.ToolPath, Hotkeys.Globals.ToolDescriptionFileName));
				this.setCurrentTool(dialog.ToolPath);
			}
		}

		/// <summary>
		/// Handles the fixed buttons by identity. Build and install both check the build, pick the
		/// output path and create the tool file. Install then also picks the target executable and
		/// launches it. Buttons carrying an EditorVerb in Tag run that verb on the current editor.
		/// </summary>
		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if(e.Button == newToolToolBarButton)
			{
				newToolMenuItem_Click(sender, e);
			}
			else if(e.Button == openToolToolBarButton)
			{
				openToolMenuItem_Click(sender, e);
			}
			else if(e.Button == buildToolFileToolBarButton || e.Button == installToolInHotkeysToolBarButton)
			{
				//'Check that the tool compiles...
				if(doesCurrentToolBuild == false)
				{
					// Unlike item_Click, a failed compile can be overridden here, and the tool
					// file is then made from the folder as it stands.
					if(DialogResult.No == MessageBox.Show(this, "The tool failed to compile. Do you want to continue?", "Compilation failed",
						MessageBoxButtons.YesNo, MessageBoxIcon.Question))
						return;
				}

				tabControl.SelectedTab = outputTabPage;

				ProjectSettings projectSettings =
					ProjectSettings.GetSettings(folderView.Path);
				
				//'Get .hktool savepath...
				if(projectSettings.LastToolFilePath == null ||
				   projectSettings.LastToolFilePath == "" ||
				   projectSettings.AskForToolFilePath == SettingsPathOption.AlwaysAsk)
				{
					SaveFileDialog saveDialog = new SaveFileDialog();
					saveDialog.Title = "Save Keyboard Tool File As...";
					saveDialog.FileName = projectSettings.LastToolFilePath;
					saveDialog.Filter = 
						String.Format("{0} (*{1})|*{1}|All files (*.*)|*.*",
									  Globals.ToolFileTypename,
									  Globals.ToolFileExtension);
					saveDialog.FilterIndex = 0;
					if(saveDialog.ShowDialog(this) == DialogResult.OK)
					{
						projectSettings.LastToolFilePath = saveDialog.FileName;
					}
					else
						return;
				}

				//'Create tool file...
				Console.WriteLine("Creating new tool file: {0}", projectSettings.LastToolFilePath);

				try
				{
					Tool.CreateToolFile(folderView.Path, projectSettings.LastToolFilePath);
					Console.WriteLine("Successfully created tool file: {0}", projectSettings.LastToolFilePath);
				}
				catch (Exception ex)
				{
					Console.WriteLine("Failed to created tool file: {0}", projectSettings.LastToolFilePath);
					Console.WriteLine("An exception occured: {0}", ex.ToString());
					
					MessageBox.Show(this, 
						String.Format("Failed to create tool file {0} because: {1}",
						projectSettings.LastToolFilePath,
						ex.Message),
						"Could not create tool.",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);

					return;
				}
				if(e.Button == this.installToolInHotkeysToolBarButton)
				{
					//'Get hotkeys.exe location folder...
					if(projectSettings.LastTargetHotkeysExe == "" ||
						File.Exists(projectSettings.LastTargetHotkeysExe) == false ||
						projectSettings.LastTargetHotkeysExe.ToLower().EndsWith("hotkeys.exe") == false ||
						projectSettings.AskForTargetHotkeysExe == SettingsPathOption.AlwaysAsk)
					{
						OpenFileDialog openDialog = new OpenFileDialog();
						openDialog.Title = "Select target hotkeys.exe";
						openDialog.DereferenceLinks = true;
						openDialog.FileName = projectSettings.LastTargetHotkeysExe;
						openDialog.Filter = 
							"Hotkeys executable (*.exe)|*.exe";
						openDialog.FilterIndex = 0;
						if(openDialog.ShowDialog(this) == DialogResult.OK)
						{
							projectSettings.LastTargetHotkeysExe = openDialog.FileName;
						}
						else
							return;
					}

					
					// For a tool file C:\out\t.hktool this gives: InstallFile
					// filename="C:\out\t.hktool".
					string parameters = string.Format("InstallFile filename=\"{0}\"", projectSettings.LastToolFilePath); 
					
					Console.WriteLine("Installing tool file: {0}", projectSettings.LastToolFilePath);
					ProcessStartInfo info =
        				new ProcessStartInfo(projectSettings.LastTargetHotkeysExe, parameters);
					info.UseShellExecute = true;
					Console.WriteLine("Shell Execute: {0} {1}", projectSettings.LastTargetHotkeysExe, parameters);
					try
					{
						// Process.Start does not wait for the launched program, so reaching the
						// next line means only that it launched.
						Process.Start(info);
						Console.WriteLine("Done. Please check hotkeys for any installation dialogs.", projectSettings.LastTargetHotkeysExe, parameters);
					}
					catch (Exception ex)
					{
						Console.WriteLine("Failed to install tool file: {0}", projectSettings.LastToolFilePath);
						Console.WriteLine("An exception occured: {0}", ex.ToString());
					
						MessageBox.Show(this, 
							String.Format("Failed to install tool file {0} because: {1}",
							projectSettings.LastToolFilePath,
							ex.Message),
							"Could not create tool.",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);

						return;
					}
				}

			}
			else if(e.Button.Tag != null && e.Button.Tag.GetType() == typeof(EditorVerb) &&
					this.currentEditor != null)
			{
				currentEditor.ExecuteVerb((EditorVerb)e.Button.Tag);
			}
		}

		/// <summary>
		/// Saves the open document of the current tool, then the window layout; the close is never
		/// cancelled.
		/// </summary>
		private void ToolBuilderForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(folderView.Path != "")
			{
				saveProjectSettings();
			}
			saveIDESettings();
		}

		private void ToolBuilderForm_Load(object sender, System.EventArgs e)
		{
			//Load IDE settings.
			loadIDESettings();
			// The shared Add menu is inserted at the top of the folder view's context menu,
			// followed by a separator. It leaves the main menu first (Mono does not move it).
			this.mainMenu.MenuItems.Remove(folderViewAddMenuItem);
			this.folderView.ContextMenu.MenuItems.Add(0, folderViewAddMenuItem);
			this.folderView.ContextMenu.MenuItems.Add(1, new MenuItem("-"));
		}

		/// <summary>
		/// Marks the tool for recompiling at the next updateRemoteToolHost.
		/// </summary>
		private void currentEditor_OnChange(object sender, EventArgs e)
		{
			this.changeSinceLastCompile = true;
		}

		/// <summary>
		/// A failed Stop is logged and the save still goes ahead.
		/// </summary>
		private void currentEditor_OnBeforePersist(object sender, EventArgs e)
		{
			try
			{
				//We have to stop the tool domain. Otherwise the assemblies cannot be overwritten.
				if(this.remoteToolHost != null)
					remoteToolHost.Stop();
			}
			catch(Exception ex)
			{
				//Just ignore if failed.
				Console.WriteLine(ex.ToString());
			}
		}

		private void tasksListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(tasksListView.SelectedItems.Count > 0)
			{
				this.propertyGrid.SelectedObject = null;
				object tag = tasksListView.SelectedItems[0].Tag;
				if(tag != null && tag.GetType() == typeof(CompilerError))
				{
					CompilerError error = (CompilerError)tag;
					this.propertyGrid.SelectedObject = error;
					if(currentEditor == null)
						openFileInEditor(error.FileName, typeof(ScriptEditor), false);
					if(currentEditor != null)
					{
						currentEditor.SelectText(error.Line, error.Column, error.Column + 1);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds and restarts the tool after every save. updateRemoteToolHost compiles only if
		/// changes were flagged since the last start.
		/// </summary>
		private void currentEditor_OnPersist(object sender, EventArgs e)
		{
			this.updateRemoteToolHost();
		}

		private void stackTraceListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(stackTraceListView.SelectedItems.Count > 0)
			{
				this.propertyGrid.SelectedObject = null;
				ListViewItem item = stackTraceListView.SelectedItems[0];
				string filepath = item.SubItems[2].Text;
				this.propertyGrid.SelectedObject = item.Tag;
				openFileInEditor(filepath, typeof(ScriptEditor), false);

				int line = Convert.ToInt32(item.SubItems[3].Text) - 1;
				this.currentEditor.SelectLine(line);
			}
		}

		/// <summary>
		/// Stops and drops the host before the folder view deletes anything, so the next
		/// updateRemoteToolHost creates a fresh one.
		/// </summary>
		private void folderView_BeforeDelete(object sender, FolderViewEventArgs e)
		{
			if(remoteToolHost != null)
			{
				remoteToolHost.Stop();
				remoteToolHost = null;
				GC.Collect();
			}
		}

		private void closeMenuItem_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void openToolMenuItem_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.Description = "Select existing tool folder.";	
			// setCurrentTool rejects a folder without a tool and keeps the current tool.
			if(DialogResult.OK == dialog.ShowDialog())
			{
				this.setCurrentTool(dialog.SelectedPath);
			}
		}

		/// <summary>
		/// Creates an instance of the chosen type with its parameterless constructor and serialises
		/// it to Name.xml in the current folder. If that file exists, a save dialog offers another
		/// name, and cancelling writes nothing.
		/// </summary>
		private void addNewObjectMenuItem_Click(object sender, System.EventArgs e)
		{
			NewObjectForm dialog = new NewObjectForm();
			if(dialog.ShowDialog(this) == DialogResult.OK)
			{
				object obj = Activator.CreateInstance(dialog.SelectedType);
				string filename = Path.Combine(folderView.CurrentFolder, dialog.ObjectName + ".xml");
				if(File.Exists(filename) == true)
				{
					SaveFileDialog saveDialog = new SaveFileDialog();
					saveDialog.FileName = filename;
					if(saveDialog.ShowDialog(this) == DialogResult.OK)
					{
						filename = saveDialog.FileName;
					}
					else
					{
						return;
					}
				}
				LaxSerialization.LaxSerialize(obj, filename);
			}
		}

		private void addNewClassMenuItem_Click(object sender, System.EventArgs e)
		{
			StreamWriter writer = null;
			InputDialog inputDialog = new InputDialog();
			inputDialog.Text = "Create new class";
			inputDialog.Label = "Name:";
			if(DialogResult.OK == inputDialog.ShowDialog(this))
			{
				try
				{
					string filename = Path.Combine(folderView.CurrentFolder, inputDialog.Input) + ".cs";
					if(filename.ToLower().StartsWith(folderView.CurrentFolder.ToLower()) == false)
						throw new Exception(inputDialog.Input + " is not a valid name for a class.");

					StreamReader reader =
						new StreamReader(Assembly.GetAssembly(typeof(ToolBuilderForm)).GetManifestResourceStream("HotkeysToolBuilder.Template.Name.cs"));
					string templateCode = reader.ReadToEnd();
					reader.Close();
					// Every "<Name>" in the class template becomes the entered name.
					templateCode = templateCode.Replace("<Name>", inputDialog.Input);
					writer = new StreamWriter(filename, false);
					writer.Write(templateCode);
					writer.Close();
				}
				catch(Exception ex)
				{
					if(writer != null)
						writer.Close();
					MessageBox.Show(this, "Failed to create folder because: " + ex.Message, "Failed to create folder",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}									
		}

		private void addNewFolderMenuItem_Click(object sender, System.EventArgs e)
		{
			InputDialog inputDialog = new InputDialog();
			inputDialog.Text = "Create new folder";
			inputDialog.Label = "Name:";
			if(DialogResult.OK == inputDialog.ShowDialog(this))
			{
				try
				{
					string folderName = Path.Combine(folderView.CurrentFolder, inputDialog.Input);
					// Uses the same prefix test as new classes, so a rooted name is rejected.
					if(folderName.ToLower().StartsWith(folderView.CurrentFolder.ToLower()) == false)
						throw new Exception(inputDialog.Input + " is not a valid name for a folder.");
					Directory.CreateDirectory(folderName);
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, "Failed to create folder because: " + ex.Message, "Failed to create folder",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}							
		}

		private void addExistingFileMenuItem_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = "Select file(s)";
			dialog.Multiselect = true;
			if(DialogResult.OK == dialog.ShowDialog())
			{
				// Each selected file is copied into the current folder under its own name.
				// Answering No to the overwrite question skips only that file.
				foreach(string file in dialog.FileNames)
				{
					string newFilename = Path.Combine(folderView.CurrentFolder, Path.GetFileName(file));
					if(File.Exists(newFilename) == false
						|| DialogResult.No != MessageBox.Show(this, Path.GetFileName(file) + " already exists. Overwrite?", "Overwrite existing file?",
							MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						File.Copy(file, newFilename, true);
					}
				}
			}
		}

		private void addExistingFolderMenuItem_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.Description = ("Select thefolder to add to the project");
			if(DialogResult.OK == dialog.ShowDialog() && Directory.Exists(dialog.SelectedPath))
			{
				// The folder is copied into a subfolder named after its last segment; for example,
				// C:\src\lib goes to CurrentFolder\lib.
				FolderView.CopyDirectory(dialog.SelectedPath, 
					Path.Combine(folderView.CurrentFolder, Path.GetFileName(dialog.SelectedPath)));
			}
		}

		/// <summary>
		/// Enables each edit command only if the current editor reports it can run the matching
		/// verb, and disables all of them when no editor is open.
		/// </summary>
		private void editMenuItem_Popup(object sender, System.EventArgs e)
		{
			if(currentEditor == null)
			{
				copyMenuItem.Enabled = false;
				cutMenuItem.Enabled = false;
				deleteMenuItem.Enabled = false;
				findMenuItem.Enabled = false;
				pasteMenuItem.Enabled = false;
				redoMenuItem.Enabled = false;
				selectAllMenuItem.Enabled = false;
				undoMenuItem.Enabled = false;
			}
			else
			{
				copyMenuItem.Enabled = currentEditor.CanExecuteVerb(EditorVerb.Copy);
				cutMenuItem.Enabled = currentEditor.CanExecuteVerb(EditorVerb.Cut);
				deleteMenuItem.Enabled = currentEditor.CanExecuteVerb(EditorVerb.Delete);
				findMenuItem.Enabled = currentEditor.CanExecuteVerb(EditorVerb.FindAndReplace);
				pasteMenuItem.Enabled = currentEditor.CanExecuteVerb(EditorVerb.Paste);
				redoMenuItem.Enabled = currentEditor.CanExecuteVerb(EditorVerb.Redo);
				selectAllMenuItem.Enabled = currentEditor.CanExecuteVerb(EditorVerb.SelectAll);
				undoMenuItem.Enabled = currentEditor.CanExecuteVerb(EditorVerb.Undo);
			}
		}

		/// <summary>
		/// These handlers call currentEditor directly. editMenuItem_Popup disables them when no
		/// editor is open; it also runs when the window is made and when an editor is opened or closed.
		/// </summary>
		private void undoMenuItem_Click(object sender, System.EventArgs e)
		{
			currentEditor.ExecuteVerb(EditorVerb.Undo);
		}

		private void redoMenuItem_Click(object sender, System.EventArgs e)
		{
			currentEditor.ExecuteVerb(EditorVerb.Redo);
		}

		private void cutMenuItem_Click(object sender, System.EventArgs e)
		{
			currentEditor.ExecuteVerb(EditorVerb.Cut);
		}

		private void copyMenuItem_Click(object sender, System.EventArgs e)
		{
			currentEditor.ExecuteVerb(EditorVerb.Copy);
		}

		private void pasteMenuItem_Click(object sender, System.EventArgs e)
		{
			currentEditor.ExecuteVerb(EditorVerb.Paste);
		}

		private void deleteMenuItem_Click(object sender, System.EventArgs e)
		{
			currentEditor.ExecuteVerb(EditorVerb.Delete);
		}

		private void selectAllMenuItem_Click(object sender, System.EventArgs e)
		{
			currentEditor.ExecuteVerb(EditorVerb.SelectAll);
		}

		private void findMenuItem_Click(object sender, System.EventArgs e)
		{
			currentEditor.ExecuteVerb(EditorVerb.FindAndReplace);
		}

		private void preferenceMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void currentProjectSettingsMenuItem_Click(object sender, System.EventArgs e)
		{
			PropertiesForm form = new PropertiesForm();
			form.Text = "Current Project Settings";
			// The properties window edits the tool's ProjectSettings object itself and stays open
			// alongside the main window.
			form.SelectedObject = ProjectSettings.GetSettings(folderView.Path);
			form.Show();
		}

		private void syntaxColoringEditorMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void EnvironmentSettingsMenuItem_Click(object sender, System.EventArgs e)
		{
			PropertiesForm form = new PropertiesForm();
			form.Text = "Environment Settings";
			// Edits the shared Settings object itself, the same one that loadIDESettings and
			// saveIDESettings use.
			form.SelectedObject = Settings.GetSettings();			
			form.Show();
		}

		private void propertyGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{		
		}

		private void addIconMenu_Click(object sender, System.EventArgs e)
		{
		}
	}
}
