/*
 * Shows a shell folder tree rooted at the desktop and a separate bookmarks tree in the first panel
 * of a split container, and shows a file preview in the second panel. Only one tree is visible at
 * a time. The Bookmarks flag picks it, and SelectedPath, SelectedItem and the key handlers act on
 * whichever tree is shown. Nodes are filled lazily: when a node is prepared, _Tree_PrepareNodeTree
 * lists its shell subfolders and then its files, assigns icons and raises the base class's
 * unbound-nodes event. The desktop root is created on Load by InitializeTree, and setting
 * SelectedPath depends on it, because the drill searches the folder tree below that root with
 * upper-cased path comparison.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using DevExpress.XtraBars;
using DevExpress.Utils;
using Zaltenor.Toys;
using ShellDll;
using DevExpress.XtraTreeList.Nodes;
using Zaltenor.Forms.Controls;
using DevExpress.XtraEditors;
using log4net;
namespace Zaltenor.Forms
{
	/// <summary>
	/// TreeView for hierarchically listing paths and bookmarks,
	/// adding navigation functions, events, changing path and a preview of the clicked file
	/// </summary>
   public class FolderTreeControl : FolderTreeControlBase
    {
        /// <summary>
        ///commone logger for this class and its derived classes.
        /// </summary>
        private static readonly ILog Log;
        static FolderTreeControl()
        {
            Log  = LogManager.GetLogger(typeof(FolderTreeControl));
        }

		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Both trees are docked to fill the same panel, so the Bookmarks setter shows one by
        /// hiding the other.
        /// </summary>
        private TreeControl treeControl1;
        private TreeControl treeControlBkmks;
        /// <summary>
        /// To decide which tree to display either normal tree or Bookmarks
        /// </summary>
        private bool bookmarks = false;
        

        /// <summary>
        /// The first panel holds both trees; the second holds one preview control at a time,
        /// swapped by displayCorrectControl.
        /// </summary>
        private SplitContainerControl _splitContainer;
        /// <summary>
        /// Created in InitializeComponent but only placed in the second panel when a .msg or .eml
        /// file is clicked.
        /// </summary>
        private MailPreview _mailPreview;

		protected override void Dispose( bool disposing )
		{
            // The preview host is unloaded and released whether or not disposing is true; an
            // exception from unloading is ignored so disposal continues.
            if (_previewHandlerHost != null)
            {
                try
                {
                    _previewHandlerHost.UnloadPreviewHandler();
                }
                catch
                {
                }
                _previewHandlerHost.Dispose();
                _previewHandlerHost = null;
            }
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// Not in the control tree while the preview host shows in Panel2.
				_mailPreview.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderTreeControl));
            this.treeControl1 = new TreeControl();
            this.treeControlBkmks = new TreeControl();
            this.SuspendLayout();
                        
			// 
			// treeControl1
			//			
			this.treeControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeControl1.Editable = true;
			this.treeControl1.Location = new System.Drawing.Point(0, 0);
			this.treeControl1.Name = "treeControl1";
			this.treeControl1.PostBrowsable = true;
			this.treeControl1.Size = new System.Drawing.Size(336, 695);
			this.treeControl1.TabIndex = 0;
            this.treeControl1.Bookmarks = false;
            // 
            // treeControlBkmks
            // 
            this.treeControlBkmks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeControlBkmks.Editable = true;
            this.treeControlBkmks.Location = new System.Drawing.Point(0, 0);
            this.treeControlBkmks.Name = "treeControlBkmks";
            this.treeControlBkmks.PostBrowsable = true;
            this.treeControlBkmks.Size = new System.Drawing.Size(336, 695);
            this.treeControlBkmks.TabIndex = 0;
            this.treeControlBkmks.Bookmarks = true;
            // 
            // _mailPreview
            // 
            this._mailPreview = new Zaltenor.Forms.Controls.MailPreview();
            this._mailPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this._mailPreview.Enabled = true;
            this._mailPreview.Location = new System.Drawing.Point(0, 0);
            this._mailPreview.Name = "mailPreview1";
            this._mailPreview.Size = new System.Drawing.Size(628, 336);
            this._mailPreview.TabIndex = 0;
            this._mailPreview.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this._mailPreview_PreviewKeyDown);
            // 
            // _splitContainer
            // 
            this._splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
            this._splitContainer.Horizontal = false;
            this._splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._splitContainer.SuspendLayout();
            //
            //Panel1
            //
            this._splitContainer.Panel1.Controls.AddRange(new System.Windows.Forms.Control[] { this.treeControl1, this.treeControlBkmks });            
            this._splitContainer.ResumeLayout(true);            
			// 
			// FolderTreeControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;			
            this.Controls.Add(this._splitContainer);		
			this.Name = "FolderTreeControl";
			this.Size = new System.Drawing.Size(336, 695);
            this.Load += new EventHandler(_FolderTreeControl_Load);
			this.ResumeLayout(false);
		}
        #endregion

        /// <summary>
        /// Created in the constructor outside design mode and placed in the second panel first;
        /// Dispose sets it to null after releasing it.
        /// </summary>
        PreviewHandlerHost _previewHandlerHost;
        private void _mailPreview_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
           
        }
        /// <summary>
        /// Clearing before adding keeps exactly one control in the second panel; Controls.Clear
        /// removes without disposing, so both previews survive repeated swaps.
        /// </summary>
        private void displayCorrectControl(bool msg)
        {
            if (msg)
            {
                this._splitContainer.Panel2.Controls.Clear();
                this._splitContainer.Panel2.Controls.Add(this._mailPreview);
            }
            else
            {
                this._splitContainer.Panel2.Controls.Clear();
                this._splitContainer.Panel2.Controls.Add(this._previewHandlerHost);
            }
        }

        /// <summary>
        /// BookmarksList must be non-null before the base InitializeBookmarksTree runs, which
        /// appends one bookmark node per entry.
        /// </summary>
        public override List<DirectoryInfo> BookmarksList
        {
            get;
            set;
        }

        public override bool Bookmarks
        {
            get
            {
                return bookmarks;
            }
            set
            {
                // Only visibility changes here; the bookmark nodes come from
                // InitializeBookmarksTree. The stored flag also redirects subjectTreeControl and
                // turns off GetNodePath's desktop case for the root.
                Tree.Visible = !value;
                TreeBookMarks.Visible = value;
                this.bookmarks = value;
            }
        }


        protected override void OnResize(EventArgs e)
        {
            if (_splitContainer != null)
            {
                // The null check guards a resize raised before the split container exists.
                _splitContainer.Refresh();
            }
            base.OnResize(e);
        }
        protected override void OnLoad(EventArgs e)
        {
            // ResizeRedraw makes the control repaint entirely on every resize, not just the newly
            // exposed area.
            base.SetStyle(ControlStyles.ResizeRedraw, true);            
            base.OnLoad(e);
        }
        /// <summary>
		/// init tree, draw all device node
		/// </summary>
		public FolderTreeControl()
		{
			InitializeComponent();
			if(!DesignMode)
			{
				_HandleControlDragging( treeControl1.TreeList );
                _HandleControlDragging(treeControlBkmks.TreeList);
				
				#region init tree and handle event for node Tree 

                // Each tree gets its own image collection; _GetImageLazy picks the index table by
                // the tree's Bookmarks flag, so shell icon indexes are mapped separately per tree.
                Tree.TreeList.SelectImageList = _images = new ImageCollection();
				Tree.PrepareNodeTree += new EventHandler<TreeNodeEventArgs>(_Tree_PrepareNodeTree);
				Tree.TreeList.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler( _TreeList_AfterFocusNode );
				Tree.TreeList.KeyUp	+= new KeyEventHandler(_TreeList_KeyUp);
				Tree.TreeList.MouseClick += new MouseEventHandler(_TreeList_MouseClick);
				#endregion
                
                #region init tree and handle event for node bookmarks
 
                TreeBookMarks.TreeList.SelectImageList = _imagesBookmarks = new ImageCollection();
                // Both trees share the same handlers, which tell them apart through sender or
                // subjectTreeControl.
                TreeBookMarks.PrepareNodeTree += new EventHandler<TreeNodeEventArgs>(_Tree_PrepareNodeTree);
                TreeBookMarks.TreeList.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(_TreeList_AfterFocusNode);
                TreeBookMarks.TreeList.KeyUp += new KeyEventHandler(_TreeList_KeyUp);
                TreeBookMarks.TreeList.MouseClick += new MouseEventHandler(_TreeList_MouseClick);
                #endregion
                
                _previewHandlerHost = new PreviewHandlerHost();
                _previewHandlerHost.Dock = System.Windows.Forms.DockStyle.Fill;
                _previewHandlerHost.MinimumSize = new Size(100, 100);
                _previewHandlerHost.Height = 300;
                // The preview host starts in the second panel; the mail preview is swapped in only
                // on demand.
                this._splitContainer.Panel2.Controls.Add(this._previewHandlerHost);
               
                
            }
		}

#region properties
        
        /// <summary>
        /// return or set current full path of tree
        /// </summary>
        public override string SelectedPath
        {
            get
            {
                // With no focused node, GetNodePath yields an empty string.
                return GetNodePath(subjectTreeControl.TreeList.FocusedNode);
            }
            set
            {
                // Null or empty collapses the visible tree instead of drilling.
                if (string.IsNullOrEmpty(value))
                {
                    this.subjectTreeControl.TreeList.CollapseAll();
                    return;
                }

                // The comparison is case-sensitive, so a value differing only in case still
                // drills. Drilling dereferences _rootNode, so it requires InitializeTree to have
                // run.
                if (SelectedPath != value)
                {
                    _DrillToFolder(value);
                }
            }
        }

        /// <summary>
        /// return the selected tree which is either the bookmark or the tree
        /// </summary>
        private TreeControl subjectTreeControl
        {
            get
            {
                return this.Bookmarks ? TreeBookMarks : Tree;
            }
        }

        /// <summary>
        /// return current item in folder tree, it is IFolderTreeNodeItem
        /// </summary>		
        public override IFolderTreeNodeItem SelectedItem
        {
            get
            {
                DevExpress.XtraTreeList.Nodes.TreeListNode node = subjectTreeControl.TreeList.FocusedNode;
                if (node != null)
                {
                    return TreeControl.GetNodeItem(node) as IFolderTreeNodeItem;
                }

                return null;
            }
        }

        /// <summary>
        /// return tree object
        /// </summary>
        public override TreeControl Tree
        {
            get
            {
                return this.treeControl1;
            }
        }

        /// <summary>
        /// return TreeBookMarks object
        /// </summary>
        public override TreeControl TreeBookMarks
        {
            get
            {
                return this.treeControlBkmks;
            }
        }

#endregion

        /// <summary>
        /// return the full path of a node
        /// </summary>
        /// <param name="node"></param>
        /// <returns>Absoloute path of a node</returns>
        public override string GetNodePath(DevExpress.XtraTreeList.Nodes.TreeListNode node)
        {
            if (node == null)
                return string.Empty;

            // Only the folder tree's root maps to the desktop directory; with bookmarks shown, the
            // root falls through to its item's own Path.
            if (_rootNode == node && !(bookmarks))
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }


            // Every other node is expected to carry an IFolderTreeNodeItem, and its Path is
            // returned directly.
            IFolderTreeNodeItem item = TreeControl.GetNodeItem(node) as IFolderTreeNodeItem;
            return item.Path;
        }

        /// <summary>
        /// refresh the selected node's expand ,drilldown wise.
        /// </summary>
        public override void RefreshFocusedTree()
        {
            // Does nothing when no node has focus.
            if (subjectTreeControl.TreeList.FocusedNode != null)
            {
                _RefreshTree(subjectTreeControl.TreeList.FocusedNode);   // reload tree
            }
        }
        /// <summary>
        ///  collapse entire sub treeList and expand tree node and refresh
        /// </summary>
        /// <param name="node"></param> the node to be refreshed
        private void _RefreshTree(DevExpress.XtraTreeList.Nodes.TreeListNode node)
        {
            Log.Debug("_RefreshTree in");         
            ITreeDataItem dataItem = TreeControl.GetNodeItem(node);
            Log.Debug("_RefreshTree 1");
            // An exact type match: items of a NodeItem subclass or another ITreeDataItem type are
            // not refreshed.
            if (dataItem.GetType() == typeof(NodeItem))
            {
                Log.Debug("_RefreshTree 2");
                NodeItem item = dataItem as NodeItem;

                Log.Debug("_RefreshTree 3");
                // Update runs before ReloadTree, so the reload of the focused node follows the
                // refreshed shell item.
                item.ShellItem.Update(true, true);
                Log.Debug("_RefreshTree 4");
                subjectTreeControl.ReloadTree(subjectTreeControl.TreeList.FocusedNode);
                Log.Debug("_RefreshTree 5");
            }            
            Log.Debug("_RefreshTree out");
        }
		/// <summary>
		/// Set content in treeview, get full path, start from root_node 
		/// </summary>
		/// <param name="path"></param>
        ///<remarks>Drill the tree to the specified path, but this path must start from desk top</remarks>
		private string _DrillToFolder(string path)
        {
			if( EnableLogging ) Tracer.TraceDebug("Path is " + path);
						
			DevExpress.XtraTreeList.Nodes.TreeListNode result = null;
			bool exists = false;
			// The path counts as existing when its attributes can be read, so files pass too.
			// Only IOException is caught, so other errors such as access denied or a bad path
			// escape to the caller.
			try
			{
				File.GetAttributes(path);
				exists = true;
			}
			catch(IOException)
			{}
			// The drill works on the folder tree, which holds _rootNode, even while the bookmarks
			// tree is shown.
			if(exists)
			{
                // True only when no update is in progress yet; this call then owns the lock and
                // alone ends it in finally, so a drill inside an outer BeginUpdate leaves that
                // outer lock intact.
                bool updateLocked = !Tree.IsUpdateLocked;
				if( updateLocked )
					Tree.BeginUpdate();

				try
				{
					// Strips one trailing backslash except from drive roots: C:\DATA\ becomes
					// C:\DATA, while C:\ (length 3) is kept as is.
					if( path.Length > 3 && path.LastIndexOf("\\") == path.Length-1 )
						path = path.Substring(0, path.Length-1 ); // remove last \ 

                    // The target is upper-cased here and each node path in _DrillTree, so the
                    // match ignores case; the search starts at the root's children.
                    result = _DrillTree(_rootNode.Nodes, path.ToUpper());

                    if (result != null)
					{
                        // Expands every ancestor up to but not including the root, which the
                        // startup timer expands.
                        for( DevExpress.XtraTreeList.Nodes.TreeListNode parent_node = result; parent_node != _rootNode; parent_node = parent_node.ParentNode )
							parent_node.Expanded = true;

                        // Focusing the match fires AfterFocusNode, which raises PathSelected when
                        // ShowDefaultItemInFolder is on.
                        Tree.TreeList.FocusedNode = result;
					}
				}
				finally
				{
					if( updateLocked )
					{
						Tree.EndUpdate();
					}
				}
			}
			
			if( result == null )
			{
				// A path that does not exist, or that no node matches, leaves the folder tree
				// focused on its root.
				Tree.TreeList.FocusedNode = _rootNode;
			}
			
			// GetNodePath(null) is empty, so a failed drill returns an empty string even though
			// the root is focused; the SelectedPath setter ignores the result.
			string outpath = GetNodePath( result );
						
			if( EnableLogging ) Tracer.TraceDebug("return " + outpath);
			return outpath;
		}
		
		/// <summary>
		/// Depth-first search of one level of nodes. For C:\DATA\LOGS, a node C:\ is contained in
		/// the path, so it is loaded and searched; its child C:\DATA likewise; that node's child
		/// C:\DATA\LOGS is equal and returned.
		/// </summary>
		private DevExpress.XtraTreeList.Nodes.TreeListNode _DrillTree(DevExpress.XtraTreeList.Nodes.TreeListNodes tnc, string path)
		{
            if (EnableLogging) Tracer.TraceDebug("Path is " + path);
			
			DevExpress.XtraTreeList.Nodes.TreeListNode result = null;
			foreach( DevExpress.XtraTreeList.Nodes.TreeListNode node in tnc )
			{
				string sub_path = GetNodePath(node).ToUpper();
			
			
				if( EnableLogging ) Tracer.TraceDebug("enumerate sub path " + sub_path );
				
				// A node with this fixed shell path is always expanded and searched first, since
				// its path text would not be found inside a drive path, and the containment test
				// below would skip it.
				if( sub_path == "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}" )
				{
                    node.Expanded = true;
                    DevExpress.XtraTreeList.Nodes.TreeListNode sub_result = _DrillTree(node.Nodes, path);
                    if (sub_result != null)
                    {
                        result = sub_result;
                        break;
                    }
				}
				
				// Equality is checked before containment, so the exact node is returned without
				// loading its children.
				if( path == sub_path)
				{
                    result = node;
                    break;
				}
				else if( path.IndexOf( sub_path ) > -1 )
				{
                    // Containment is tested anywhere in the string, not only as a prefix: a
                    // sibling C:\DAT also matches C:\DATA\LOGS, is loaded and searched, and the
                    // loop moves on when that search returns null. LoadNode fills the children
                    // before the descent.
                    Tree.LoadNode( node );
					if( ( result = _DrillTree( node.Nodes, path) ) != null )
					{
                        break;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Right-click focuses the node under the pointer and opens the menu there in screen
		/// coordinates; left-click previews a file node.
		/// </summary>
		private void _TreeList_MouseClick(object sender, MouseEventArgs e)
		{
			DevExpress.XtraTreeList.TreeList tree = sender as DevExpress.XtraTreeList.TreeList;
			if (e.Button == MouseButtons.Right)
			{
				//show popup menu
				DevExpress.XtraTreeList.TreeListHitInfo hitInfo = tree.CalcHitInfo(e.Location);
				if(hitInfo.Node != null)
				{
					this.Focus(); // if i get rit there is a bug in an editor somewhere that prevent the foucs to change too early.
					// Setting FocusedNode fires AfterFocusNode before the menu opens.
					tree.FocusedNode = hitInfo.Node;
					Point location = tree.PointToScreen(e.Location);
					_OnPopupMenu( location );
				}
			}

            if (e.Button == MouseButtons.Left)
            {
                DevExpress.XtraTreeList.TreeListHitInfo hitInfo = tree.CalcHitInfo(e.Location);
                if (hitInfo.Node != null)
                {
                    NodeItem item = hitInfo.Node.Tag as NodeItem;
                    // File.Exists is false for directories, so clicking a folder leaves the
                    // preview unchanged.
                    if (System.IO.File.Exists(item.ShellItem.Path))
                    {                        
                        // Any exception while opening a preview is swallowed; the panel keeps
                        // whichever control was just swapped in.
                        try
                        {
                            string path = item.ShellItem.Path;
                            // The extension test ignores case, so both a.MSG and b.eml go to the
                            // mail preview.
                            if (System.IO.Path.GetExtension(path).ToLower() == ".msg" 
                                || System.IO.Path.GetExtension(path).ToLower() == ".eml")
                            {
                                this.displayCorrectControl(true);
                                _mailPreview.ShowMessage(path);

                            }
                            else 
                            {
                                this.displayCorrectControl(false);
                                _previewHandlerHost.Open(path);
                                // Invalidate makes the host repaint with the newly opened file.
                                _previewHandlerHost.Invalidate();                                
                            }
                        }
                        catch(Exception)
                        {
                        }
                    }
                }


            }
		}

        private void _TreeList_KeyUp(object sender, KeyEventArgs e)
		{
			// Enter with no modifiers raises PathSelected for the visible tree's focused node even
			// when ShowDefaultItemInFolder is off.
			if(e.KeyCode == Keys.Return && e.Modifiers == 0)
			{
				e.Handled = true;
				_OnPathSelect(subjectTreeControl.TreeList.FocusedNode);
			}
			else if( e.KeyCode == Keys.F5 && e.Modifiers == 0)
			{
				//refresh current node, i found a bug if node has not been expaned, and press f5
				//all subnode are disapear.				
				e.Handled = true;
				RefreshFocusedTree();
                
			}

        }

        private void _TreeList_AfterFocusNode(object sender, DevExpress.XtraTreeList.NodeEventArgs e)

		{
			// Fires on every focus change, including focus set by a drill or by the right-click
			// handler.
			if(ShowDefaultItemInFolder)
				_OnPathSelect(e.Node);

        }
		
		/// <summary>
		/// Sender is the tree that raised the event, so the children are added to that tree and
		/// locked on it.
		/// </summary>
		private void _Tree_PrepareNodeTree(object sender, TreeNodeEventArgs e)
		{
            Log.Debug("_Tree_PrepareNodeTree(object sender, TreeNodeEventArgs e) IN");
            TreeControl tree = sender as TreeControl;
			
			IFolderTreeNodeItem item = TreeControl.GetNodeItem(e.Node) as IFolderTreeNodeItem;
            
			if( EnableLogging )Tracer.TraceDebug( string.Format("Begin prepare node tree {0}", item.Path ) );

			Cursor cursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			// Same lock ownership rule as in _DrillToFolder: only the call that began the update
			// ends it.
			bool updateLocked = !tree.IsUpdateLocked;
			if( updateLocked )
			{
				if(EnableLogging) Tracer.TraceDebug("Tree need lock ...");
				tree.BeginUpdate();
			}
			
			try
			{
				// An exact type check: only plain NodeItem entries are filled from the shell, and
				// every item still gets the unbound-nodes event afterwards.
				if( item.GetType() == typeof( NodeItem ) )
				{
					NodeItem folderNodeItem = item as NodeItem;
					if(EnableLogging) Tracer.TraceDebug("Begin expand folder_node");
					
					//get subitem, if it had been expanded, it will not do anything now
					
					//Initialise a variable to hold information as to whether the node was successfully expanded
					bool ExpandOk = folderNodeItem.ShellItem.Expand(true, true,this.Handle, EnableLogging?new ShellItem.LogCallback( Tracer.TraceDebug ):null);
					if(EnableLogging) Tracer.TraceDebug(string.Format("End expand folder_node ShellItemExpandOk:{0}", ExpandOk));

					//append subitem to tree node
                    if (EnableLogging) Tracer.TraceDebug(string.Format("Begin append folder nodes of \"{0}\" to tree", folderNodeItem.ShellItem.Path));
                    // Subfolders are appended before files, so folders come first among the
                    // children.
                    foreach (ShellItem subItem in folderNodeItem.ShellItem.SubFolders)
                    {
                        
                        DevExpress.XtraTreeList.Nodes.TreeListNode subNode = tree.AppendTreeNode(e.Node, new NodeItem(subItem));
                        // Each child gets its icon right after it is created; _AssignIcon traces
                        // and swallows its own errors.
                        _AssignIcon(subNode);                                
                    }
                    foreach(ShellItem subItem in folderNodeItem.ShellItem.SubFiles)
                    {
                        DevExpress.XtraTreeList.Nodes.TreeListNode subNode = tree.AppendTreeNode(e.Node, new NodeItem(subItem));
                        _AssignIcon(subNode);
                    }
					if(EnableLogging) Tracer.TraceDebug("End append folder nodes to tree");
				}

			
				//prepare unbound nodes support -> notify users that you can extend node with extra nodes
				
				_OnPrepareUnboundNodes(e.Node);
				
			}
			catch(Exception excep)
			{
				if(EnableLogging) Tracer.TraceDebug("Expand tree item error: " + excep.ToString() );
				// The error is traced only when logging is on, then rethrown; the finally block
				// still ends the update and restores the cursor.
				throw;
			}
			finally
			{
				if(updateLocked)
				{
					tree.EndUpdate();
                }
				Cursor.Current = cursor;
			}
            Log.Debug("_Tree_PrepareNodeTree(object sender, TreeNodeEventArgs e) OUT");
            if (EnableLogging)Tracer.TraceDebug("Prepare node tree end");
		}


		/// <summary>
		/// A one-shot handler: it disables, stops and unsubscribes the timer so the tick is handled
		/// once, then expands the root.
		/// </summary>
		private void _OnFitTimer( object sender, EventArgs e )
		{			
			// With a sender that is not a Timer, the handler only expands the root.
			if( sender is Timer )
			{
				Timer t = (Timer)sender;
				t.Enabled = false;
				t.Stop();
				t.Tick -= new EventHandler( _OnFitTimer );
			}
			_rootNode.Expanded = true;
		}

        
		private void _FolderTreeControl_Load(object sender, System.EventArgs e)
		{

			InitializeTree();
	
		}

        /// <summary>
        /// Called on Load. It creates the desktop root, optionally raises PathSelected for it,
        /// starts best-fit sizing and leaves root expansion to the first timer tick, 20 ms later.
        /// </summary>
        public override void InitializeTree()
        {
            if (!DesignMode)
            {
                Tree.BeginUpdate();

                // The root wraps the shell browser's desktop item; GetNodePath reports it as the
                // desktop directory.
                _rootNode = Tree.AppendTreeNode(null, new NodeItem(_browser.DesktopItem)); // append root node

                _AssignIcon(_rootNode);

                Tree.EndUpdate();
                //select the node at start up if true
                if (_selectRoot)
                {
                    _OnPathSelect(_rootNode);
                }

                // Expansion happens on the first tick rather than here; _OnFitTimer stops the
                // timer after that tick.
                Tree.BeginBestFit();
                //expand the root node on timer
                Timer t = new Timer();
                t.Tick += new EventHandler(_OnFitTimer);
                t.Interval = 20;
                t.Enabled = true;
                t.Start();

            }

        }
        
    }
}
