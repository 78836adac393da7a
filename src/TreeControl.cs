/*
 * Wraps a DevExpress TreeList in a user control that shows a lazily loaded hierarchy of
 * ITreeDataItem objects, keeping each item in its node's Tag and its name in the single column.
 * Folder children come from PrepareNodeTree subscribers; until they are needed, an expandable
 * folder holds one placeholder child tagged DummyIdentifier, which expansion or LoadNode replaces.
 * ReloadTree records which descendants are open as a string of moves, rebuilds the children and
 * replays the moves. Mouse and key handlers turn tree input into the control's own events for
 * focus, selection, browsing, deleting, renaming, dragging and popup menus.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using log4net;
using Zaltenor.Toys;

#endregion

namespace Zaltenor.Forms
{
	public class TreeControl : BaseControl 
	{
		#region Events

		public bool Bookmarks { get; set; }

		/// <summary>
		/// Every event stores its handlers in a private delegate field, so the control can test for
		/// subscribers before building arguments and raise the event with itself as sender.
		/// </summary>
		public event EventHandler<TreeDraggingEventArgs> StartDragging
		{
			add { _StartDraggingEvent = (EventHandler<TreeDraggingEventArgs>)Delegate.Combine(_StartDraggingEvent, value); }
			remove { _StartDraggingEvent = (EventHandler<TreeDraggingEventArgs>)Delegate.Remove(_StartDraggingEvent, value); }
		}

		public event EventHandler<TreeNodeEventArgs> PrepareNodeTree
		{
			add { _NeedPrepareNodeTreeEvent = (EventHandler<TreeNodeEventArgs>)Delegate.Combine(_NeedPrepareNodeTreeEvent, value); }
			remove { _NeedPrepareNodeTreeEvent = (EventHandler<TreeNodeEventArgs>)Delegate.Remove(_NeedPrepareNodeTreeEvent, value); }
		}

		public event EventHandler SelectionChanged
		{
			add { _SelectionChangedEvent = (EventHandler)Delegate.Combine(_SelectionChangedEvent, value); }
			remove { _SelectionChangedEvent = (EventHandler)Delegate.Remove(_SelectionChangedEvent, value); }
		}

		public event EventHandler<EditNodeEventArgs> EndEditing
		{
			add { _NodeEditedEvent = (EventHandler<EditNodeEventArgs>)Delegate.Combine(_NodeEditedEvent, value); }
			remove { _NodeEditedEvent = (EventHandler<EditNodeEventArgs>)Delegate.Remove(_NodeEditedEvent, value); }
		}

		public event EventHandler<TreeNodeEventArgs> ItemFocused
		{
			add { _ItemFocusedEvent = (EventHandler<TreeNodeEventArgs>)Delegate.Combine(_ItemFocusedEvent, value); }
			remove { _ItemFocusedEvent = (EventHandler<TreeNodeEventArgs>)Delegate.Remove(_ItemFocusedEvent, value); }
		}

		public event EventHandler<TreeSelectionEventArgs> ItemBrowsed
		{
			add { _ItemBrowsedEvent = (EventHandler<TreeSelectionEventArgs>)Delegate.Combine(_ItemBrowsedEvent, value); }
			remove { _ItemBrowsedEvent = (EventHandler<TreeSelectionEventArgs>)Delegate.Remove(_ItemBrowsedEvent, value); }
		}

		public event EventHandler<TreeSelectionEventArgs> ItemDelete
		{
			add { _ItemDeleteEvent = (EventHandler<TreeSelectionEventArgs>)Delegate.Combine(_ItemDeleteEvent, value); }
			remove { _ItemDeleteEvent = (EventHandler<TreeSelectionEventArgs>)Delegate.Remove(_ItemDeleteEvent, value); }
		}

		public event EventHandler<TreePopupMenuEventArgs> ShowPopupMenu
		{
			add { _ShowPopupMenuEvent = (EventHandler<TreePopupMenuEventArgs>)Delegate.Combine(_ShowPopupMenuEvent, value); }
			remove { _ShowPopupMenuEvent = (EventHandler<TreePopupMenuEventArgs>)Delegate.Remove(_ShowPopupMenuEvent, value); }
		}
		#endregion Events

		#region Fields

		private bool _editable = true;
		private bool _postBrowsable = true;
		private object _valueColumn = null;

		/// <summary>
		/// Tag of the placeholder child that marks a folder whose real children have not been
		/// requested yet; _IsNodeDummyNode compares child tags against it.
		/// </summary>
		public const string DummyIdentifier = "DUMMYNODE";

		private EventHandler<TreeDraggingEventArgs> _StartDraggingEvent;
		private EventHandler<TreeNodeEventArgs> _NeedPrepareNodeTreeEvent;
		private EventHandler _SelectionChangedEvent;
		private EventHandler<EditNodeEventArgs> _NodeEditedEvent;
		private EventHandler<TreeNodeEventArgs> _ItemFocusedEvent;
		private EventHandler<TreeSelectionEventArgs> _ItemBrowsedEvent;
		private EventHandler<TreeSelectionEventArgs> _ItemDeleteEvent;
		private EventHandler<TreePopupMenuEventArgs> _ShowPopupMenuEvent;

		private ImageCollection _imageList;
		/// <summary>
		/// Set by BeginUpdate and cleared by EndUpdate, so repeated BeginUpdate calls do not nest:
		/// one EndUpdate ends the update however many BeginUpdate calls came before.
		/// </summary>
		private bool _inUpdate;

		private static readonly ILog Log = log4net.LogManager.GetLogger(typeof(TreeControl));
		#endregion Fields

		#region Ctor

		public TreeControl()
		{
			InitializeComponent();

			// Skips image setup and handler wiring in the designer.
			if (!DesignMode)
			{
				_InitImageList();

				// The single column created in InitializeComponent.
				_valueColumn = this.TreeList.Columns[0];

				_HandleControlDragging(TreeList);

				TreeList.BeforeExpand += _TreeList_BeforeExpand;
				base.StartDragging += _BaseControl_StartDragging;
				TreeList.HiddenEditor += _TreeList_HiddenEditor;
				TreeList.FocusedNodeChanged += _TreeList_FocusedNodeChanged;
				this.TreeList.MouseDoubleClick += _TreeList_MouseDoubleClick;
				this.TreeList.SelectionChanged += _TreeList_SelectionChanged;
				this.TreeList.MouseClick += _TreeList_MouseClick;
			}
		}

		#endregion Ctor

		#region Properties

		public TreeList TreeList {
			get { return this.treeView1; }
		}

		public bool PostBrowsable
		{
			get { return _postBrowsable; }
			set { _postBrowsable = value; }
		}

		public bool Editable
		{
			get { return _editable; }
			set { _editable = value; }
		}

		public ImageCollection ImageList
		{
			get { return _imageList; }
		}

		public bool IsUpdateLocked
		{
			get { return _inUpdate; }
		}
		#endregion Properties
		
		#region Methods

		/// <summary>
		/// Only the first call reaches the TreeList, so BeginUpdate twice followed by EndUpdate
		/// once leaves the tree updating again.
		/// </summary>
		public void BeginUpdate()
		{
			if (!_inUpdate)
			{
				_inUpdate = true;
				this.treeView1.BeginUpdate();
			}
		}

		public void EndUpdate()
		{
			if (_inUpdate)
			{
				_inUpdate = false;
				this.treeView1.EndUpdate();
			}
		}

		public void AddIcon(Icon icon)
		{
			this.ImageList.AddImage(ImageHelper.ConvertIconToImage(icon));
		}

		public TreeListNode GetNodeByPoint(Point p)
		{
			return TreeList.CalcHitInfo(p).Node;
		}

		#region Node expanding

		/// <summary>
		/// Walks the open part of the subtree depth-first and returns the moves: D goes into the
		/// first child of an expanded node with real children, N to the next sibling, U up to the
		/// parent, ending back at the start node. Example: root R expanded with A (expanded, child
		/// A1) and collapsed B gives D, D, U from A1 to A, N to B, U to R, so "DDUNU". A collapsed
		/// start node gives an empty string.
		/// </summary>
		public static string CalcExpandModel(TreeListNode node)
		{
			TreeListNode n = node;

			String res = "";
			do
			{
				if (n.Expanded && n.Nodes.Count > 0 && !_IsNodeDummyNode(n))
				{
					res += 'D';
					n = n.Nodes[0];
					continue;
				}

				// Siblings and parents of the start node are never visited, because this loop
				// stops once it climbs back to it.
				while (n.Id != node.Id)
				{
					var nn = n.NextNode;
					if (nn == null)
					{
						n = n.ParentNode;
						res += 'U';
					}
					else
					{
						n = nn;
						res += 'N';
						break;
					}
				}

			} while (n.Id != node.Id);

			return res;
		}

		/// <summary>
		/// Replays a model from CalcExpandModel on a rebuilt subtree, expanding each node reached
		/// by a D. N is ignored while standing on the start node so the walk never leaves the
		/// subtree.
		/// </summary>
		public static void ApplyExpandModel(TreeListNode node, string model)
		{
			TreeListNode n = node;

			// If the rebuilt children no longer match the model, for example a D on a node with no
			// children, the exception is traced as a warning and the remaining moves are dropped.
			try
			{
				foreach (var c in model)
				{
					if ('D' == c)
					{
						n.Expanded = true;
						n = n.Nodes[0];
					}
					else if ('N' == c && n.Id != node.Id)
					{
						n = n.NextNode;
					}
					else if ('U' == c)
					{
						n = n.ParentNode;
					}

					if (n == null)
						break;
				}
			}
			catch (Exception x)
			{
				Tracer.TraceException(x, false, ErrorLevel.Warning);
			}
		}
		#endregion Node expanding

		#region Node load

		/// <summary>
		/// Only acts on a node still holding its placeholder and only when a PrepareNodeTree
		/// handler exists; otherwise the node is left as it is.
		/// </summary>
		public void LoadNode(TreeListNode node)
		{
			if (_IsNodeDummyNode(node) && _NeedPrepareNodeTreeEvent != null)
			{
				node.Nodes.Clear();
				_NeedPrepareNodeTreeEvent(this, new TreeNodeEventArgs(node));
			}
		}

		/// <summary>
		/// Rebuilds the parent's children so the node itself is recreated among its siblings; a
		/// root node rebuilds its own children instead.
		/// </summary>
		public void ReloadNode(TreeListNode node)
		{
			if (node.ParentNode != null)
				ReloadTree(node.ParentNode, true);
			else
				ReloadTree(node, true);
		}

		public void ReloadTree(TreeListNode node)
		{
			ReloadTree(node, true);
		}

		/// <summary>
		/// Does nothing for nodes that are not NodeItem folders or when no PrepareNodeTree handler
		/// exists. The expand model must be taken before the children are cleared, since clearing
		/// loses which descendants were open; reload only decides whether the TreeList update is
		/// bracketed here.
		/// </summary>
		public void ReloadTree(TreeListNode node, bool reload)
		{
			Log.Debug("ReloadTree in");
			if (!(node.Tag as NodeItem).IsFolder)
				return;

			if (_NeedPrepareNodeTreeEvent != null)
			{
				if (reload)
					node.TreeList.BeginUpdate();

				string expandModel = CalcExpandModel(node);

				node.Nodes.Clear();
				_NeedPrepareNodeTreeEvent(this, new TreeNodeEventArgs(node));
				ApplyExpandModel(node, expandModel);

				if (reload)
					node.TreeList.EndUpdate();
			}
			Log.Debug("ReloadTree out");
		}

		#endregion Node load

		#region Node manage

		/// <summary>
		/// StateImageIndex -1 leaves the node with no state image.
		/// </summary>
		public TreeListNode AppendTreeNode(TreeListNode parent, ITreeDataItem item, int imageIndex, int selImageIndex)
		{
			TreeListNode tln = AppendTreeNode(parent, item);
			tln.ImageIndex = imageIndex;
			tln.SelectImageIndex = selImageIndex;
			tln.StateImageIndex = -1;

			return tln;
		}

		public void DeleteNode(TreeListNode node)
		{
			this.TreeList.DeleteNode(node);
		}

		public TreeListNode AppendTreeNode(TreeListNode parent, ITreeDataItem item)
		{
			return AppendTreeNode(parent, parent != null ? parent.Expanded : false, item);
		}

		/// <summary>
		/// A root item is appended with parent id -1. A folder's children are loaded at once when a
		/// handler exists and post-browsing is off, the item is a root, or the parent is already
		/// expanded; otherwise an expandable shell item gets a placeholder child so the expand
		/// button shows and loading waits for expansion.
		/// </summary>
		public TreeListNode AppendTreeNode(TreeListNode parent, bool parentExpanded, ITreeDataItem item)
		{
			TreeListNode tln = this.TreeList.AppendNode(null, parent != null ? parent.Id : -1);
			SetNodeItem(tln, item);

			if (item.IsFolder)
			{
				Tracer.TraceDebug(string.Format("item:\"{0}\",_postBrowsable:{1}, parent==null:{2}, parent.Expanded:{3}", item.Name, _postBrowsable, parent == null, parentExpanded));
				if (_NeedPrepareNodeTreeEvent != null && (!_postBrowsable || parent == null || parentExpanded))
					_NeedPrepareNodeTreeEvent(this, new TreeNodeEventArgs(tln));
				else
				if ((item as NodeItem).ShellItem.IsExpandable)
				{
					TreeListNode d = tln.TreeList.AppendNode(null, tln.Id);
					d.Tag = DummyIdentifier;
				}
			}

			return tln;
		}

		/// <summary>
		/// Indexes are the image count before each add, so with 5 images and both icons given,
		/// normal is 5 and selected 6. A null normal icon uses index 0; a null selected icon reuses
		/// the normal index.
		/// </summary>
		public void AssignNodeIcons(TreeListNode node, Icon normal, Icon selected)
		{
			int normalIndex = 0;
			int selIndex = 0;
			if (normal != null)
			{
				normalIndex = this.ImageList.Images.Count;
				this.ImageList.Images.Add(ImageHelper.ConvertIconToImage(normal));
			}

			if (selected == null)
				selIndex = normalIndex;
			else
			{
				selIndex = this.ImageList.Images.Count;
				this.ImageList.Images.Add(ImageHelper.ConvertIconToImage(selected));
			}

			node.ImageIndex = normalIndex;
			node.SelectImageIndex = selIndex;
		}

		public static void SetNodeItem(TreeListNode node, ITreeDataItem item)
		{
			node.Tag = item;
			SetNodeText(node, item.Name);
		}

		public static ITreeDataItem GetNodeItem(TreeListNode node)
		{
			return node == null ? null : node.Tag as ITreeDataItem;
		}

		/// <summary>
		/// Column 0 is the only column, holding the displayed name.
		/// </summary>
		public static string GetNodeText(TreeListNode node)
		{
			return node.GetValue(0) as String;
		}

		public static void SetNodeText(TreeListNode node, string text)
		{
			node.SetValue(0, text);
		}

		public static void SyncNodeText(TreeListNode node)
		{
			ITreeDataItem item = GetNodeItem(node);
			SetNodeText(node, item.Name);
		}
		#endregion Node manage

		#region Node selection

		public TreeListNode[] CollectSelection()
		{
			TreeListMultiSelection selection = this.TreeList.Selection;
			TreeListNode[] res = new TreeListNode[selection.Count];
			for (int i = 0; i < selection.Count; i++)
			{
				res[i] = selection[i];
			}
			return res;
		}

		/// <summary>
		/// Adds the focused node when it is not already part of the selection, so a focused but
		/// unselected node is still included.
		/// </summary>
		public TreeListNode[] CollectSelectionWithFocused()
		{
			List<TreeListNode> l = new List<TreeListNode>();
			l.AddRange(this.CollectSelection());
			if (this.TreeList.FocusedNode != null && l.IndexOf(this.TreeList.FocusedNode) < 0)
				l.Add(this.TreeList.FocusedNode);
			return l.ToArray();
		}

		/// <summary>
		/// Keeps only selected nodes with no selected ancestor, so selecting folder F and its child
		/// x yields just F and an operation on F is not repeated on x.
		/// </summary>
		public TreeListNode[] PrepareUniqueSelection()
		{
			List<TreeListNode> res = new List<TreeListNode>();

			foreach (TreeListNode node in TreeList.Selection)
			{
				TreeListNode p = node.ParentNode;
				while (p != null)
				{
					if (p.Selected)
						break;

					p = p.ParentNode;
				}
				if (p == null)
					res.Add(node);
			}

			return res.ToArray();
		}

		#endregion Node selection

		#region Node edit

		public void BeginEditNode()
		{
			this.BeginEditNode(TreeList.FocusedNode);
		}

		/// <summary>
		/// Runs only if the control allows editing and the tree is not already in edit mode; the
		/// tree stays read-only otherwise, so editing is switched on just for this edit.
		/// </summary>
		public void BeginEditNode(TreeListNode node)
		{
			if (node != null && this.Editable && !this.treeView1.OptionsBehavior.Editable)
			{
				TreeList.OptionsBehavior.Editable = true;
				TreeList.FocusedNode = node;
				TreeList.ShowEditor();
			}
		}

		/// <summary>
		/// Called when the editor hides. Switches editing back off, then lets EndEditing
		/// subscribers accept or reject the typed name: a rejection restores the item's old name,
		/// and an accepted value that differs from the old name is written and the parent reloaded.
		/// </summary>
		private void _EndEditNode()
		{
			TreeListNode node = this.treeView1.FocusedNode;
			if (TreeList.OptionsBehavior.Editable && node != null)
			{
				TreeList.OptionsBehavior.Editable = false;

				if (_NodeEditedEvent != null)
				{
					String newName = GetNodeText(node);
					String oldName = GetNodeItem(node).Name;
					EditNodeEventArgs e = new EditNodeEventArgs(node, newName);
					_NodeEditedEvent(this, e);
					if (!e.Accept)
					{
						SetNodeText(node, oldName);
					}
					else
					{
						if (e.Value != oldName)
						{
							SetNodeText(node, e.Value);
							ReloadNode(node);
						}
					}
				}
			}
		}

		#endregion Node edit

		#endregion Methods

		#region Implementation

		private void _InitImageList()
		{
			// ImageIndex and SelectImageIndex values set on nodes index into this collection.
			_imageList = new ImageCollection();
			_imageList.ImageSize = new Size(16, 16);
			_imageList.TransparentColor = Color.Transparent;
			this.TreeList.SelectImageList = _imageList;
		}

		/// <summary>
		/// True only when the node has exactly one child whose tag text equals DummyIdentifier.
		/// </summary>
		private static bool _IsNodeDummyNode(TreeListNode node)
		{
			return node.Nodes.Count == 1 && (0 == string.Compare(TreeControl.DummyIdentifier, node.Nodes[0].Tag.ToString()));
		}

		/// <summary>
		/// Replaces a placeholder with real children. When post-browsing is off, the flag is set on
		/// while each child is visited, so those children load their own placeholders too and the
		/// tree stays one level ahead of what is shown; the nested calls do not recurse further
		/// because the flag is on.
		/// </summary>
		private void _PrepareNodeForVisualization(TreeListNode node)
		{
			if (_IsNodeDummyNode(node))
			{
				node.Nodes.Clear();
				_NeedPrepareNodeTreeEvent(this, new TreeNodeEventArgs(node));
			}

			if (!_postBrowsable)
			{
				_postBrowsable = true;
				foreach (TreeListNode n in node.Nodes)
					_PrepareNodeForVisualization(n);
				_postBrowsable = false;
			}
		}

		#region Events handling

		private void _BrowseItem()
		{
			List<TreeListNode> l = new List<TreeListNode>();
			foreach (TreeListNode n in TreeList.Selection)
				l.Add(n);
			_BrowseItem(l);
		}

		private void _BrowseItem(TreeListNode node)
		{
			_BrowseItem(new TreeListNode[] { node });
		}

		/// <summary>
		/// Passes on only items whose IsBrowsable is true, and raises nothing when none remain.
		/// </summary>
		private void _BrowseItem(IEnumerable<TreeListNode> nodes)
		{
			if (this._ItemBrowsedEvent != null)
			{
				var nl = new List<TreeListNode>();
				ITreeDataItem item;
				foreach (var n in nodes)
				{
					item = GetNodeItem(n);
					if (item.IsBrowsable)
					{
						nl.Add(n);
					}
				}

				if (nl.Count > 0)
				{
					TreeSelectionEventArgs e = new TreeSelectionEventArgs(nl.ToArray());
					this._ItemBrowsedEvent(this, e);
				}
			}
		}

		private void _DeleteSelectedItems()
		{
			if (_ItemDeleteEvent != null)
			{
				// Uses the top-level selection so deleting a folder does not also report its
				// selected descendants.
				TreeSelectionEventArgs e = new TreeSelectionEventArgs(PrepareUniqueSelection());
				this._ItemDeleteEvent(this, e);
			}
		}
		#endregion Events handling

		#region Menu

		/// <summary>
		/// With at most one selected node the selection is cleared, an empty array is passed and
		/// the clicked node is focused, so a single-item menu acts on the hit node. Callers check
		/// for a ShowPopupMenu subscriber first.
		/// </summary>
		private void _ShowPopupMenu(Point pos)
		{
			TreeListNode hit = GetNodeByPoint(pos);
			TreeListNode[] sel = CollectSelection();
			if (sel.Length <= 1)
			{
				TreeList.Selection.Clear();
				sel = new TreeListNode[] { };
				if (hit != null)
					TreeList.FocusedNode = hit;
			}
			TreePopupMenuEventArgs e = new TreePopupMenuEventArgs(hit, sel, pos);
			_ShowPopupMenuEvent(this, e);
		}
		#endregion Menu

		#endregion Implementation

		#region Handlers

		private void _TreeList_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			TreeListHitInfo info = TreeList.CalcHitInfo(e.Location);
			// Only double clicks on a cell of a node count; folders are not browsed, only focused.
			if (info.HitInfoType == HitInfoType.Cell && (info.Node != null))
			{
				TreeList.FocusedNode = info.Node;
				if (!GetNodeItem(info.Node).IsFolder)
				{
					this._BrowseItem(info.Node);
				}
			}
		}

		private void _TreeList_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && _ShowPopupMenuEvent != null)
			{
				this._ShowPopupMenu(e.Location);
			}
		}

		private void _TreeList_SelectionChanged(object sender, EventArgs e)
		{
			if (_SelectionChangedEvent != null)
			{
				this._SelectionChangedEvent(this, EventArgs.Empty);
			}
		}

		private void _TreeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			// A focus change without Ctrl or Shift drops the multi-selection, while modifier keys
			// keep it so it can grow.
			if (Control.ModifierKeys == Keys.None)
				TreeList.Selection.Clear();

			if (_ItemFocusedEvent != null)
			{
				this._ItemFocusedEvent(this, new TreeNodeEventArgs(e.Node));
			}
		}

		private void _TreeList_HiddenEditor(object sender, EventArgs e)
		{
			this._EndEditNode();
		}

		/// <summary>
		/// Placeholder replacement happens before expansion, inside an update bracket so the added
		/// children are drawn once; try/finally ends the update even if a handler throws.
		/// </summary>
		private void _TreeList_BeforeExpand(object sender, BeforeExpandEventArgs e)
		{
			if (this._NeedPrepareNodeTreeEvent != null)
			{
				e.Node.TreeList.BeginUpdate();
				try
				{
					this._PrepareNodeForVisualization(e.Node);
				}
				finally
				{
					e.Node.TreeList.EndUpdate();
				}
			}
		}

		private void _BaseControl_StartDragging(object sender, MouseEventArgs e)
		{
			if (_StartDraggingEvent != null)
			{
				// PointToClient treats the base event's location as screen coordinates before hit
				// testing.
				TreeListHitInfo hit = this.TreeList.CalcHitInfo(this.PointToClient(e.Location));
				TreeListNode[] uniqueSelection = this.PrepareUniqueSelection();

				// Dragging starts when there is a selection or the pointer is over a node.
				if (uniqueSelection.Length > 0 || hit.Node != null)
				{
					TreeDraggingEventArgs de = new TreeDraggingEventArgs(hit, uniqueSelection);
					this._StartDraggingEvent(this, de);
				}
			}
		}

		/// <summary>
		/// Escape clears the selection, F5 reloads the focused node's children, F2 starts renaming,
		/// Enter browses the selection, Delete reports it for deletion, and the menu key opens the
		/// popup menu; only unmodified keys count.
		/// </summary>
		private void _TreeList_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape && e.Modifiers == Keys.None)
			{
				e.Handled = true;
				TreeList.Selection.Clear();
			}
			else if (e.KeyCode == Keys.F5 && e.Modifiers == Keys.None)
			{
				e.Handled = true;
				if (TreeList.FocusedNode != null)
					ReloadTree(TreeList.FocusedNode);
			}
			else if (e.KeyCode == Keys.F2 && e.Modifiers == Keys.None)
			{
				e.Handled = true;
				BeginEditNode(TreeList.FocusedNode);
			}
			else if (e.KeyCode == Keys.Return && e.Modifiers == Keys.None)
			{
				e.Handled = true;
				_BrowseItem();
			}
			else if (e.KeyCode == Keys.Delete && e.Modifiers == Keys.None)
			{
				e.Handled = true;
				_DeleteSelectedItems();
			}
			else if (e.KeyCode == Keys.Apps && e.Modifiers == Keys.None && this.TreeList.FocusedNode != null && _ShowPopupMenuEvent != null)
			{
				e.Handled = true;
				// The menu opens at the centre of the focused row: bounds X 0, Y 40, width 200,
				// height 18 give the point (100, 49).
				Rectangle bounds = this.TreeList.ViewInfo.RowsInfo[this.treeView1.FocusedNode].Bounds;
				_ShowPopupMenu(new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
			}
		}

		#endregion Handlers

		#region Width adjusting

		private bool bfit = false;

		private void treeView1_AfterCollapse(object sender, NodeEventArgs e)
		{
			BestFit();
		}

		private void treeView1_AfterExpand(object sender, NodeEventArgs e)
		{
			BestFit();
		}

		/// <summary>
		/// Switches column sizing from filling the control to fitting visible rows, once; until
		/// then BestFit ignores expand and collapse.
		/// </summary>
		public void BeginBestFit()
		{
			if (!bfit)
			{
				this.TreeList.OptionsView.AutoWidth = false;
				this.TreeList.BestFitVisibleOnly = true;
				bfit = true;
			}
		}

		void BestFit()
		{
			if (!bfit)
				return;

			this.treeView1.Columns[0].BestFit();
		}
		#endregion Width adjusting

		#region UI

		private IContainer components;
		private TreeList treeView1;
		private TreeListColumn treeListColumn1;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Editing is off by default and only BeginEditNode turns it on; multi-select is on, and
		/// the KeyUp handler is wired here rather than in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.treeView1 = new TreeList();
			this.treeListColumn1 = new TreeListColumn();
			this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			((System.ComponentModel.ISupportInitialize)(this.treeView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.Columns.AddRange(new TreeListColumn[] { this.treeListColumn1 });
			this.treeView1.Dock = DockStyle.Fill;
			this.treeView1.Location = new Point(0, 0);
			this.treeView1.Name = "treeView1";
			this.treeView1.OptionsBehavior.Editable = false;
			this.treeView1.OptionsSelection.InvertSelection = true;
			this.treeView1.OptionsSelection.MultiSelect = true;
			this.treeView1.OptionsSelection.UseIndicatorForSelection = true;
			this.treeView1.OptionsView.ShowColumns = false;
			this.treeView1.OptionsView.ShowHorzLines = false;
			this.treeView1.OptionsView.ShowIndicator = false;
			this.treeView1.OptionsView.ShowVertLines = false;
			this.treeView1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
			this.repositoryItemTextEdit1});
			this.treeView1.Size = new Size(336, 695);
			this.treeView1.TabIndex = 0;
			this.treeView1.AfterCollapse += new NodeEventHandler(this.treeView1_AfterCollapse);
			this.treeView1.AfterExpand += new NodeEventHandler(this.treeView1_AfterExpand);
			this.treeView1.KeyUp += new KeyEventHandler(_TreeList_KeyUp);
			// 
			// treeListColumn1
			// 
			this.treeListColumn1.Caption = "treeListColumn1";
			this.treeListColumn1.ColumnEdit = repositoryItemTextEdit1;
			this.treeListColumn1.FieldName = "treeListColumn1";
			this.treeListColumn1.Name = "treeListColumn1";
			this.treeListColumn1.OptionsColumn.AllowSort = false;
			this.treeListColumn1.Visible = true;
			this.treeListColumn1.VisibleIndex = 0;
			// 
			// repositoryItemTextEdit1
			// 
			this.repositoryItemTextEdit1.AutoHeight = false;
			this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
			// 
			// TreeControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.treeView1);
			this.Name = "TreeControl";
			this.Size = new Size(336, 695);
			((System.ComponentModel.ISupportInitialize)(this.treeView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
