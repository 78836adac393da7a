using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraBars;
using Zaltenor.Toys;
using ShellDll;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Nodes;

namespace Zaltenor.Forms
{
	/// <summary>
	/// Shared base for the folder panel: holds the popup menu, the two image collections with their
	/// shell-index caches, and raises PathSelected, ShowPopupMenu and PrepareUnboundNodes for
	/// subclasses.
	/// </summary>
	public abstract class FolderTreeControlBase: BaseControl
	{
		public bool EnableLogging;

		protected DevExpress.XtraBars.PopupMenu _popup			= null;
		protected DevExpress.Utils.ImageCollection _images		= null;
		protected DevExpress.Utils.ImageCollection _imagesBookmarks = null;

		protected DevExpress.XtraTreeList.Nodes.TreeListNode _rootNode;
		/// <summary>
		/// Maps a shell image index to its position in an ImageCollection, so each shell icon is
		/// converted and added only once per collection.
		/// </summary>
		private Dictionary<int, int> _imageTable = new Dictionary<int, int>();
		private Dictionary<int, int> _imageTableBookmarks = new Dictionary<int, int>();
		protected ShellBrowser _browser = new ShellBrowser();
		
		protected bool _selectRoot = true;
		protected bool _showItem = true;

		public abstract List<System.IO.DirectoryInfo> BookmarksList{ get; set; }

		public abstract bool Bookmarks { get; set; }

		public bool SelectRootAtStart
		{
			get { return _selectRoot; }
			set { _selectRoot = value; }
		}

		public DevExpress.XtraBars.PopupMenu PopupMenu
		{
			get { return _popup; }
			set { _popup = value; }
		}

		public bool ShowDefaultItemInFolder
		{
			get { return _showItem; }
			set { _showItem = value; }
		}

		public DevExpress.Utils.ImageCollection ImageList
		{
			get { return _images; }
		}

		public DevExpress.Utils.ImageCollection ImageListBookmarks
		{
			get { return _imagesBookmarks; }
		}

		public abstract void InitializeTree();

		public abstract string SelectedPath
		{
			get;
			set;
		}

		/// <summary>
		/// return current item in folder tree, it is IFolderTreeNodeItem
		/// </summary>		
		public abstract IFolderTreeNodeItem SelectedItem
		{
			get;
		}

		
		/// <summary>
		/// return tree object
		/// </summary>
		public abstract TreeControl Tree
		{
			get;
		}
				
		public abstract TreeControl TreeBookMarks
		{
			get;
		}
		/// <summary>
		/// return the full path of a node
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public abstract string GetNodePath(DevExpress.XtraTreeList.Nodes.TreeListNode node);
		/// <summary>
		/// refresh tree
		/// </summary>
		public abstract void RefreshFocusedTree();
		/// <summary>
		/// event is raised when user select an item in tree
		/// </summary>
		public event EventHandler<PathSelectArgs> PathSelected;
		/// <summary>
		/// event is raised when  tree want to show default popup menu
		/// </summary>
		public event EventHandler<PopupMenuEventArgs> ShowPopupMenu;
		/// <summary>
		/// event is raised when tree expand a node and before draw children nodes
		/// </summary>
		public event EventHandler<PrepareExtraNodesArgs> PrepareUnboundNodes;

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region event handler
		/// <summary>
		/// raised this event if someone listener it		
		/// </summary>
		/// <param name="node"></param>
		protected void _OnPathSelect(DevExpress.XtraTreeList.Nodes.TreeListNode node)
		{
			// With no PathSelected listener the node path is never computed, so GetNodePath is not
			// called and nothing is traced.
			if( PathSelected != null )
			{
				string path = GetNodePath( node );
				if(EnableLogging)
				{
					Tracer.TraceDebug( path );
				}
				PathSelected(this, new PathSelectArgs( path ) );
			}
		}
        
		/// <summary>
		/// raise event if someone listener it, else show popup menu defined in popup property
		/// </summary>
		/// <param name="location"></param>
		protected void _OnPopupMenu( System.Drawing.Point location )
		{
			// args stays null when nobody listens, which the check below reads as not handled, so
			// the default popup still shows.
			PopupMenuEventArgs args = null;
			if(ShowPopupMenu != null)
			{
				args = new PopupMenuEventArgs(location);
				ShowPopupMenu(this, args);
			}

			if(_popup != null)
			{
				// A listener sets Handled to suppress the default menu; without a listener the
				// default menu is shown whenever one is assigned.
				if(args == null || !args.Handled)
				{
					_popup.ShowPopup( location );
				}
			}
		}
		/// <summary>
		/// raise event if someone listener "PrepareUnboundNodes"
		/// </summary>
		/// <param name="node"></param>
		protected void _OnPrepareUnboundNodes(DevExpress.XtraTreeList.Nodes.TreeListNode node)
		{
			if(PrepareUnboundNodes != null)
			{
				if(this.EnableLogging)
				{
					Tracer.TraceDebug("Begin PrepareUnboundNodes");
				}

				PrepareExtraNodesArgs args = new PrepareExtraNodesArgs(node);
				PrepareUnboundNodes(this, args);

				if(this.EnableLogging)
				{
					Tracer.TraceDebug("End PrepareUnboundNodes");
				}
			}
		}
		#endregion

        /// <summary>
        /// Initialize tree for bookmarks
        /// </summary>
        public void InitializeBookmarksTree()
        {
            TreeBookMarks.BeginUpdate();
            TreeBookMarks.TreeList.ClearNodes();
            foreach(DirectoryInfo f in this.BookmarksList)
            {
                DevExpress.XtraTreeList.Nodes.TreeListNode subNode = TreeBookMarks.AppendTreeNode(null, new NodeItem(new ShellItem(_browser, _browser.DesktopItem, f, new ShellItem.LogCallback(Tracer.TraceDebug))));
                _AssignIcon(subNode);
            }
            TreeBookMarks.EndUpdate();
            TreeBookMarks.BeginBestFit(); 

        }

		protected void _AssignIcon(DevExpress.XtraTreeList.Nodes.TreeListNode node)
		{
			try
			{
				ITreeDataItem dataItem = TreeControl.GetNodeItem( node );
				// Exact type match: subclasses of NodeItem and other ITreeDataItem kinds keep
				// whatever icon they already have.
				if( dataItem.GetType() == typeof(NodeItem) )
				{
					NodeItem item = dataItem as NodeItem;
					//assign a key name from imaghandle
					int index = item.ShellItem.ImageIndex;
					// A negative shell index means no icon, so the node keeps its current image
					// index.
					if( index >= 0 )
						node.ImageIndex = _GetImageLazy(index, node);
				
					index = item.ShellItem.SelectedImageIndex;
					if( index >= 0 )
						node.SelectImageIndex = _GetImageLazy(index, node);

                    // Clears the state image, so only the normal and selected images are shown for
                    // shell nodes.
                    node.StateImageIndex = -1;
				}
			}
			catch(Exception excep)
			{
				// Icon failures are reported but swallowed, so one bad item does not stop the
				// caller from adding the remaining nodes.
				Tracer.TraceException(excep, false, ErrorLevel.Notify);
			}		
		}

		/// <summary>
		/// Returns the position of the shell icon in the tree's SelectImageList, adding it on first
		/// use; returns -1 when the shell gives no icon, and the failed index is not cached, so it
		/// is retried next time.
		/// </summary>
		protected int _GetImageLazy(int index, DevExpress.XtraTreeList.Nodes.TreeListNode node)
		{
			TreeControl treeControl = node.TreeList.Parent as TreeControl;
			DevExpress.Utils.ImageCollection images = node.TreeList.SelectImageList as DevExpress.Utils.ImageCollection;

			// The cache is picked from the Bookmarks flag of the TreeControl holding this node, so
			// each tree's cache matches its own ImageCollection.
			Dictionary<int, int> imageTable = treeControl.Bookmarks ? _imageTableBookmarks : _imageTable;

			int outIndex = -1;
			if( !imageTable.ContainsKey(index ) )
			{
				// The new icon's position is the count before adding, e.g. 5 images present puts
				// the new one at 5.
				int newIndex = images.Images.Count;
				
				Icon icon = ShellImageList.GetIcon(index, true);
				if( icon != null )
				{
					images.AddImage( icon.ToBitmap() );
					imageTable[index] = newIndex;
					outIndex = newIndex;
				}
			}
			else
				outIndex = imageTable[index];
			return outIndex;
		}
	}
}
