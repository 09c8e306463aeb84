/*
 * A user control shows a folder and everything under it as a tree, where each node's tag holds the
 * item's full path, and keeps that tree in step with the disk. Setting Path loads the whole tree
 * and points a FileSystemWatcher at the folder. The watcher's Created, Deleted and Renamed
 * handlers then add, remove or rename single nodes, and they run on the UI thread because the
 * control is the watcher's SynchronizingObject. Label rename, cut, copy, paste and delete change
 * only the disk and leave the tree update to those watcher events. Selection changes are reported
 * through SelectedPathChanged, and BeforeDelete is raised before a paste or delete touches the
 * disk.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Hotkeys.Tools.Builder
{
	public class FolderView : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.ImageList systemImageList;
		private System.ComponentModel.IContainer components;
		private System.IO.FileSystemWatcher fileSystemWatcher;
		/// <summary>
		/// Maps a file extension, as given by Path.GetExtension and compared case-sensitively, to
		/// the index of its icon in systemImageList; getImageIndexForFileName fills it lazily.
		/// </summary>
		private Hashtable extensionIconIndexTable = new Hashtable();
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem deleteMenuItem;
		private System.Windows.Forms.MenuItem copyMenuItem;
		private System.Windows.Forms.MenuItem cutMenuItem;
		private System.Windows.Forms.MenuItem pasteMenuItem;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		/// <summary>
		/// Full paths whose Created and Renamed watcher events are skipped; entries match only by
		/// exact, case-sensitive string equality.
		/// </summary>
		private System.Collections.ArrayList ignoreEventsForFiles = new ArrayList();
		private String path = "";
		/// <summary>
		/// clipboardFile and clipboardMode remember what this control last cut or copied, so a
		/// paste can tell its own clipboard text from text any other program placed there.
		/// </summary>
		private String clipboardFile = "";
		private ClipboardMode clipboardMode = ClipboardMode.None;
		/// <summary>
		/// Private backing events; the public SelectedPathChanged and BeforeDelete accessors below
		/// only forward subscriptions to them.
		/// </summary>
		private event SelectedPathChangedEventHandler SelectedPathChangedEvent;
		private event BeforeDeleteEventHandler BeforeDeleteEvent;
		public event SelectedPathChangedEventHandler SelectedPathChanged
		{
			add{ SelectedPathChangedEvent += value; }
			remove{ SelectedPathChangedEvent -= value; }
		}
		public event BeforeDeleteEventHandler BeforeDelete
		{
			add{ BeforeDeleteEvent += value; }
			remove{ BeforeDeleteEvent -= value; }
		}

		public String Path
		{
			get{ return path; }
			// Setting the same value does nothing. A new value first clears the tree and stops the
			// watcher, and only an existing folder then updates path, the tree and the watcher.
			// For a missing folder the tree stays empty, the watcher stays off and Path keeps its
			// old value.
			set
			{
				if(path != value)
				{
					this.fileSystemWatcher.EnableRaisingEvents = false;
					this.treeView.Nodes.Clear();
				}
				else{ return; }

				if(System.IO.Directory.Exists(value))
				{
					path = value;
					populateTreeView(path);
					this.fileSystemWatcher.Path = path;
					this.fileSystemWatcher.EnableRaisingEvents = true;
				}
			}
		}
		
		public String SelectedPath
		{
			get
			{ 
				// Tags are set to full paths wherever nodes are created; with no selection the
				// empty string is returned.
				if(this.treeView.SelectedNode != null)
					return (String)this.treeView.SelectedNode.Tag; 
				else
					return "";
			}
			set
			{
				// Only an existing file that already has a loaded node gets selected; folders and
				// unknown paths leave the selection unchanged. A successful selection raises
				// AfterSelect and so SelectedPathChanged.
				selectFilePathInTreeView(value);
			}
		}

		/// <summary>
		/// The field's own list is returned, so callers add and remove paths on it directly.
		/// </summary>
		public System.Collections.ArrayList IgnoreEventsForFiles
		{
			get{ return ignoreEventsForFiles; }
		}

		public FolderView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Copies a folder tree recursively, creating the destination as needed and overwriting
		/// files already there. For example, src holding x.txt and folder sub copies x.txt to
		/// dest\x.txt and recurses into dest\sub. Files at the destination that the source lacks
		/// stay.
		/// </summary>
		public static void CopyDirectory(String sourcePath, String destinationPath)
		{
			if(!System.IO.Directory.Exists(destinationPath))
				System.IO.Directory.CreateDirectory(destinationPath);

			String[] entries = System.IO.Directory.GetFileSystemEntries(sourcePath);
			foreach(String path in entries)
			{
				if(System.IO.Directory.Exists(path))
				{
					CopyDirectory(path, System.IO.Path.Combine(destinationPath, System.IO.Path.GetFileName(path)));
				}
				else
				{
					System.IO.File.Copy(path, System.IO.Path.Combine(destinationPath, System.IO.Path.GetFileName(path)), true);
				}
			}
		}

		/// <summary>
		/// Rebuilds the tree from scratch: a root node for the folder with image 0, then the entire
		/// hierarchy below it, loaded at once by addPathToTreeNode with addChildren true.
		/// </summary>
		private void populateTreeView(String path)
		{
			treeView.Nodes.Clear();

			TreeNode rootNode = new TreeNode(System.IO.Path.GetFileName(path), 0, 0);
			rootNode.Tag = path;
			treeView.Nodes.Add(rootNode);
			addPathToTreeNode(path, rootNode, true);
			rootNode.Expand();
		}

		/// <summary>
		/// Checks only the node's direct children, not deeper levels, and compares tags without
		/// regard to case.
		/// </summary>
		private bool nodeHasPath(String path, TreeNode nodeToSearch)
		{
			foreach(TreeNode tn in nodeToSearch.Nodes)
			{
				if(tn.Tag.ToString().ToLower() == path.ToLower())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For a folder path, adds a node for each subfolder; when addChildren is true it also
		/// recurses into each one and adds the folder's non-hidden files, otherwise only subfolder
		/// nodes are added. For a file path, adds one node under rootNode. Nothing is added if
		/// rootNode already has a child with that path, which keeps watcher events from creating
		/// duplicates.
		/// </summary>
		private void addPathToTreeNode(String path, TreeNode rootNode, bool addChildren)
		{
			if(nodeHasPath(path, rootNode))
				return;

			String[] directories = null;
			String[] files = null;

			// A folder being written to can make listing throw IOException. The loop retries up to
			// 20 times, 100 ms apart, so it blocks the UI thread for about 2 s at most. If every
			// retry fails, or the folder may not be read, the arrays stay null and its items are
			// not shown.
			int numberofretries = 20;
			int retrydelay = 100;
			for(int i = 0; i < numberofretries; i++)
			{
				try
				{ 
					if(System.IO.Directory.Exists(path))
					{
						directories = System.IO.Directory.GetDirectories(path);
						files = System.IO.Directory.GetFiles(path);
					}
					break;
				}
				catch(System.IO.IOException)
				{
					System.Threading.Thread.Sleep(retrydelay);
					continue;
				}
				catch(System.UnauthorizedAccessException)
				{
					break;
				}
			}
			
			// Both arrays are filled together, so a non-null files means directories is set too.
			if(System.IO.Directory.Exists(path) && files != null)
			{
				foreach(String dirPath in directories)
				{
					int imageIndex = this.getImageIndexForFileName(dirPath);
					TreeNode dirNode = new TreeNode(System.IO.Path.GetFileName(dirPath), imageIndex, imageIndex);
					dirNode.Tag = dirPath;
					rootNode.Nodes.Add(dirNode);
					if(addChildren == true)
						addPathToTreeNode(dirPath, dirNode, true);
				}

				if(addChildren == true)
				{
					foreach(String file in files)
					{
						// Only files are tested for the hidden attribute; subfolders are listed
						// whatever their attributes.
						bool hidden = (System.IO.File.GetAttributes(file) & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden;
						if(hidden == false)
							this.addPathToTreeNode(file, rootNode, false);
					}
				}
			}
			else if(System.IO.File.Exists(path))
			{
				int imageIndex = this.getImageIndexForFileName(path);
				TreeNode fileNode = new TreeNode(System.IO.Path.GetFileName(path), imageIndex, imageIndex);
				fileNode.Tag = path;
				rootNode.Nodes.Add(fileNode);
			}
		}

		/// <summary>
		/// Folders always get image 0, the first image of the list loaded from resources. Files get
		/// one icon per extension: the first .txt seen adds its shell icon at index Count-1, say 5,
		/// and each later .txt reuses 5 without asking the shell again.
		/// </summary>
		private int getImageIndexForFileName(String path)
		{
			if(System.IO.Directory.Exists(path))
				return 0;
			
			String ext = System.IO.Path.GetExtension(path);

			if(extensionIconIndexTable.ContainsKey(ext) == false)
			{
				Icon systemIcon = null;
				// A shortcut takes its own small icon, but because the cache is keyed by
				// extension, every later .lnk file reuses the first shortcut's icon.
				if(path.EndsWith(".lnk"))
				{
					HotKeysLib.ShellLink sl = new HotKeysLib.ShellLink(path);
					systemIcon = sl.SmallIcon;
				}
				else
				{
					HotKeysLib.FileIcon fi = new HotKeysLib.FileIcon(path);
					systemIcon = fi.ShellIcon;
				}
				
				this.systemImageList.Images.Add(systemIcon);
				int index = this.systemImageList.Images.Count - 1;
				extensionIconIndexTable.Add(ext, index);
				return index;
			}
			else
				return (int)extensionIconIndexTable[ext];
		}

        /// <summary>
        /// Gives the selected folder itself, or the folder that contains the selected file. With
        /// nothing selected it is the shown folder (Path).
        /// </summary>
        public String CurrentFolder
		{
			get 
			{ 
				if(this.treeView.SelectedNode != null)
				{
					String path = (String)this.treeView.SelectedNode.Tag; 
					if(System.IO.Directory.Exists(path))
						return path;
					else
						return System.IO.Path.GetDirectoryName(path);
				}
				else
					return this.path;
			}
		}

		private void selectFilePathInTreeView(String filePath)
		{
			if(System.IO.File.Exists(filePath))
			{
				TreeNode node = getNodeWithPath(filePath, treeView.Nodes);
				if(node != null)
					treeView.SelectedNode = node;
			}
		}

		/// <summary>
		/// Depth-first search over the loaded nodes only, comparing tags case-insensitively; it
		/// returns the first match or null.
		/// </summary>
		private TreeNode getNodeWithPath(String filePath, System.Windows.Forms.TreeNodeCollection nodesToSearch)
		{
			foreach(TreeNode node in nodesToSearch)
			{
				if(((String)node.Tag).ToLower() == filePath.ToLower())
					return node;
				else
				{
					if(node.Nodes.Count > 0)
					{
						TreeNode retNode = getNodeWithPath(filePath, node.Nodes);
						if(retNode != null)
							return retNode;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Removes the node for a path if one is loaded; if none is found, nothing changes.
		/// </summary>
		private void deleteTreeViewItem(String path)
		{
			TreeNode nodeToDelete = getNodeWithPath(path, treeView.Nodes);
			if(nodeToDelete != null)
			{
				TreeNode parentNode = nodeToDelete.Parent;
				parentNode.Nodes.Remove(nodeToDelete);
				treeView.Update();
			}
		}

		/// <summary>
		/// Points the node for oldPath at newPath by updating its tag, label and icon; nothing
		/// happens when no loaded node has oldPath.
		/// </summary>
		private void renameTreeViewItem(String oldPath, String newPath)
		{
			TreeNode nodeToRename = getNodeWithPath(oldPath, treeView.Nodes);
			if(nodeToRename != null)
			{
				nodeToRename.Tag = newPath;
				nodeToRename.Text = System.IO.Path.GetFileName(newPath);
				int imageIndex = this.getImageIndexForFileName(newPath);
				nodeToRename.ImageIndex = imageIndex;
				nodeToRename.SelectedImageIndex = imageIndex;
				// A folder's items are listed again, so that their nodes carry the new paths.
				if(System.IO.Directory.Exists(newPath))
				{
					nodeToRename.Nodes.Clear();
					addPathToTreeNode(newPath, nodeToRename, true);
				}
			}
		}

        #region FileSystemWatcher Events

		private void fileSystemWatcher_Changed(object sender, System.IO.FileSystemEventArgs e)
		{
		}

		/// <summary>
		/// Adds a node for a newly created item under its parent folder's node, skipping ignored
		/// paths, the selected path and hidden items. Any exception, such as an item gone again
		/// before its attributes are read or a parent folder with no loaded node, ends the handler
		/// without changes.
		/// </summary>
		private void fileSystemWatcher_Created(object sender, System.IO.FileSystemEventArgs e)
		{
			try
			{
				bool hidden = (System.IO.File.GetAttributes(e.FullPath) & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden;
				if(	this.ignoreEventsForFiles.Contains(e.FullPath) ||
					this.SelectedPath == e.FullPath ||
					hidden == true)
				{
					return;
				}

				Console.WriteLine("{0}, {1}: {2}", e.ChangeType, e.Name, e.FullPath);

				String parentFolder = System.IO.Path.GetDirectoryName(e.FullPath);
				TreeNode parentNode = getNodeWithPath(parentFolder, treeView.Nodes);
				// A new folder gets its own node and its full contents. Anything else, including a
				// folder already listed, goes through addPathToTreeNode, which skips paths the
				// parent already has.
				if(System.IO.Directory.Exists(e.FullPath) && nodeHasPath(e.FullPath, parentNode) == false)
				{
					int imageIndex = this.getImageIndexForFileName(e.FullPath);
					TreeNode createdNode = new TreeNode(System.IO.Path.GetFileName(e.FullPath), imageIndex, imageIndex);
					createdNode.Tag = e.FullPath;
					parentNode.Nodes.Add(createdNode);
					addPathToTreeNode(e.FullPath, createdNode, true);
				}
				else
				{
					addPathToTreeNode(e.FullPath, parentNode, false);
				}

				treeView.Update();
			}
			catch
			{
			}
			
		}

		private void fileSystemWatcher_Deleted(object sender, System.IO.FileSystemEventArgs e)
		{
			// The item is already gone from disk, so no attributes are read and the node is found
			// by its tag alone.
			deleteTreeViewItem(e.FullPath);
		}

		private void fileSystemWatcher_Renamed(object sender, System.IO.RenamedEventArgs e)
		{
			// An item that is already gone again has no attributes to read; its node is still
			// renamed, so that the Deleted event that follows finds it.
			if(ignoreEventsForFiles.Contains(e.FullPath) ||
				(System.IO.File.Exists(e.FullPath) || System.IO.Directory.Exists(e.FullPath)) &&
				(System.IO.File.GetAttributes(e.FullPath) & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden)
				return;
            
			Console.WriteLine("{0}, {1}: {2}", e.ChangeType, e.Name, e.FullPath);
			renameTreeViewItem(e.OldFullPath, e.FullPath);
		}

        #endregion

        #region treeView Events

		private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
            // Handlers receive the tag of the newly selected node.
            if(SelectedPathChangedEvent != null)
				this.SelectedPathChangedEvent(this, new FolderViewEventArgs(SelectedPath));
		}

		/// <summary>
		/// An edited name renames the item on disk; the watcher's Renamed event then gives the node
		/// its new path. The root, the shown folder itself, keeps its name.
		/// </summary>
		private void treeView_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// Label is null when the edit is cancelled; the node then keeps its text.
			if(e.Label == null)
				return;
			String oldPath = (String)e.Node.Tag;
			// The new name stays in the same folder: old dir\a.txt with label b.txt gives
			// dir\b.txt.
			String newPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(oldPath), e.Label);
			try
			{
				if(e.Node.Parent == null)
					e.CancelEdit = true;
				else if(System.IO.Directory.Exists(oldPath))
					System.IO.Directory.Move(oldPath, newPath);
				else
					System.IO.File.Move(oldPath, newPath);
			}
			catch(Exception ex)
			{
				// Cancelling restores the old label, so the node and the disk keep the same name.
				e.CancelEdit = true;
				System.Windows.Forms.MessageBox.Show(this, 
					"Failed to rename item because: " + ex.Message, 
					"Failed to rename item",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// A node with no children is listed when it expands. Because the whole tree is loaded up
		/// front, this matters for nodes whose earlier listing came back empty; for an empty folder
		/// it repeats on every expand and adds nothing.
		/// </summary>
		private void treeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{		
			if(e.Node.Nodes.Count == 0)
			{
				String rootPath = (String)e.Node.Tag;
				addPathToTreeNode(rootPath, e.Node, true);			
			}
		}

        #endregion

        #region InitializeComponent, Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The watcher is not held in components, so it is disposed here on its own.
				fileSystemWatcher.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FolderView));
			this.treeView = new System.Windows.Forms.TreeView();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.cutMenuItem = new System.Windows.Forms.MenuItem();
			this.copyMenuItem = new System.Windows.Forms.MenuItem();
			this.pasteMenuItem = new System.Windows.Forms.MenuItem();
			this.deleteMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.systemImageList = new System.Windows.Forms.ImageList(this.components);
			this.fileSystemWatcher = new System.IO.FileSystemWatcher();
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).BeginInit();
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.AllowDrop = true;
			this.treeView.ContextMenu = this.contextMenu;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.FullRowSelect = true;
			this.treeView.HideSelection = false;
			this.treeView.ImageList = this.systemImageList;
			this.treeView.ItemHeight = 18;
			this.treeView.LabelEdit = true;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.Name = "treeView";
			this.treeView.Size = new System.Drawing.Size(416, 440);
			this.treeView.TabIndex = 0;
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_AfterLabelEdit);
			this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.cutMenuItem,
																						 this.copyMenuItem,
																						 this.pasteMenuItem,
																						 this.deleteMenuItem,
																						 this.menuItem1,
																						 this.menuItem2});
			// 
			// cutMenuItem
			// 
			this.cutMenuItem.Index = 0;
			this.cutMenuItem.Text = "Cu&t";
			this.cutMenuItem.Click += new System.EventHandler(this.cutMenuItem_Click);
			// 
			// copyMenuItem
			// 
			this.copyMenuItem.Index = 1;
			this.copyMenuItem.Text = "Cop&y";
			this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
			// 
			// pasteMenuItem
			// 
			this.pasteMenuItem.Index = 2;
			this.pasteMenuItem.Text = "&Paste";
			this.pasteMenuItem.Click += new System.EventHandler(this.pasteMenuItem_Click);
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Index = 3;
			this.deleteMenuItem.Text = "&Delete";
			this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 4;
			this.menuItem1.Text = "-";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 5;
			this.menuItem2.Text = "P&roperties";
			// 
			// systemImageList
			// 
			this.systemImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.systemImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.systemImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("systemImageList.ImageStream")));
			this.systemImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// fileSystemWatcher
			// 
			this.fileSystemWatcher.EnableRaisingEvents = true;
			this.fileSystemWatcher.IncludeSubdirectories = true;
			this.fileSystemWatcher.SynchronizingObject = this;
			this.fileSystemWatcher.Deleted += new System.IO.FileSystemEventHandler(this.fileSystemWatcher_Deleted);
			this.fileSystemWatcher.Renamed += new System.IO.RenamedEventHandler(this.fileSystemWatcher_Renamed);
			this.fileSystemWatcher.Changed += new System.IO.FileSystemEventHandler(this.fileSystemWatcher_Changed);
			this.fileSystemWatcher.Created += new System.IO.FileSystemEventHandler(this.fileSystemWatcher_Created);
			// 
			// FolderView
			// 
			this.ContextMenu = this.contextMenu;
			this.Controls.Add(this.treeView);
			this.Name = "FolderView";
			this.Size = new System.Drawing.Size(416, 440);
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        #endregion

		
		/// <summary>
		/// Cut and Copy both put the selected path on the clipboard as text and remember it; they
		/// differ only in the mode, which decides whether the next paste moves or copies.
		/// </summary>
		private void cutMenuItem_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.DataObject ido = new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.Text, this.SelectedPath);
			System.Windows.Forms.Clipboard.SetDataObject(ido);
			this.clipboardFile = this.SelectedPath;
			this.clipboardMode = ClipboardMode.Cut;
		}

		private void copyMenuItem_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.DataObject ido = new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.Text, this.SelectedPath);
			System.Windows.Forms.Clipboard.SetDataObject(ido);
			this.clipboardFile = this.SelectedPath;
			this.clipboardMode = ClipboardMode.Copy;
		}

		private void pasteMenuItem_Click(object sender, System.EventArgs e)
		{
            IDataObject ido = System.Windows.Forms.Clipboard.GetDataObject();
			// Mono gives null for an empty clipboard.
			if(ido != null && ido.GetDataPresent(DataFormats.Text))
			{
				String filePath = (String)ido.GetData(DataFormats.Text);
				// Subscribers hear of the paste, with the selected path, before anything is moved
				// or copied.
				if(BeforeDeleteEvent != null)
					this.BeforeDeleteEvent(this, new FolderViewEventArgs(this.SelectedPath));
				try
				{
					// The target is the current folder plus the source's name: source d\x.txt
					// pasted while folder e is selected gives e\x.txt.
					String destinationFilePath = System.IO.Path.Combine(this.CurrentFolder, System.IO.Path.GetFileName(filePath));

					if(System.IO.File.Exists(filePath))
					{
						// Comparing against the remembered path and mode separates this control's
						// own cut or copy from text another program put on the clipboard; such
						// foreign text resets the remembered state and is always copied.
						if(filePath == this.clipboardFile && 
							this.clipboardMode == ClipboardMode.Cut)
						{
							System.IO.File.Move(filePath, destinationFilePath);
							// After a move the mode becomes Copy, so a repeated paste of the same
							// text does not move again.
							this.clipboardMode = ClipboardMode.Copy;
						}
						else if(	filePath == this.clipboardFile && 
									this.clipboardMode == ClipboardMode.Copy)
						{
							// This single-file copy does not overwrite, so an existing target,
							// including a paste into the source's own folder, throws and is
							// reported below.
							System.IO.File.Copy(filePath, destinationFilePath);
						}
						else
						{
							clipboardMode = ClipboardMode.None;
							this.clipboardFile = "";
							System.IO.File.Copy(filePath, destinationFilePath);
						}
					}
					else if(System.IO.Directory.Exists(filePath))
					{
						// A folder is not pasted into itself: its copy would be copied again without end.
						if((destinationFilePath + System.IO.Path.DirectorySeparatorChar).ToLower().StartsWith((filePath + System.IO.Path.DirectorySeparatorChar).ToLower()))
							throw new Exception("the destination folder is inside the source folder.");
						// For the separator check: folder d\a pasted into d\a gives target d\a\a,
						// and d\a\a\ starts with d\a\; pasting it into d gives d\a, which is
						// refused the same way.
						if(filePath == this.clipboardFile && 
							this.clipboardMode == ClipboardMode.Cut)
						{
							System.IO.Directory.Move(filePath, destinationFilePath);
							this.clipboardMode = ClipboardMode.Copy;
						}
						else if( filePath == this.clipboardFile &&
							this.clipboardMode == ClipboardMode.Copy)
						{
							// CopyDirectory overwrites files already at the target, unlike the
							// single-file copy.
							CopyDirectory(filePath, destinationFilePath);
						}
						else
						{
							clipboardMode = ClipboardMode.None;
							this.clipboardFile = "";
							CopyDirectory(filePath, destinationFilePath);
						}
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show("Failed to paste: " + filePath + "because: " + ex.Message, 
									"Paste failure", 
									MessageBoxButtons.OK, 
									MessageBoxIcon.Asterisk
									);
				}
			}
		}

		/// <summary>
		/// Asks for confirmation, raises BeforeDelete, then deletes the selected file, or the
		/// selected folder with all its contents. The tree is not touched here; the watcher's
		/// Deleted event removes the node.
		/// </summary>
		private void deleteMenuItem_Click(object sender, System.EventArgs e)
		{
			DialogResult result = System.Windows.Forms.MessageBox.Show(
				this, 
				"Are you sure you want to permanently delete the selected item?", 
				"Permanently delete item?",
				System.Windows.Forms.MessageBoxButtons.YesNo,
				System.Windows.Forms.MessageBoxIcon.Question
				);

            if(result == System.Windows.Forms.DialogResult.Yes)
			{
				if(BeforeDeleteEvent != null)
					this.BeforeDeleteEvent(this, new FolderViewEventArgs(this.SelectedPath));
				try
				{
					if(System.IO.File.Exists(this.SelectedPath))
						System.IO.File.Delete(this.SelectedPath);
					else if(System.IO.Directory.Exists(this.SelectedPath))
						System.IO.Directory.Delete(this.SelectedPath, true);
				}
				catch(Exception ex)
				{
					Console.WriteLine("Failed to delete item because: {0}", ex.ToString());
					System.Windows.Forms.MessageBox.Show(this, 
						"Failed to delete item because: " + ex.Message, 
						"Failed to delete item",
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Asterisk);
				}
			}
		}
	}

	 /// <summary>
	 /// Carries one path to SelectedPathChanged and BeforeDelete handlers.
	 /// </summary>
	 public class FolderViewEventArgs : EventArgs
	{
		 private String selectedPath = "";
		 public FolderViewEventArgs(String selectedPath)
		 {
			 this.selectedPath = selectedPath;
		 }

		 public string SelectedPath
		 {
			 get { return selectedPath; }
			 set { selectedPath = value; }
		 }
	}
	
}
