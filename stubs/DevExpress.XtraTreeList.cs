// Stand-in for DevExpress XtraTreeList (a commercial WinForms suite that no package registry serves):
// a small working tree list built on System.Windows.Forms.TreeView, holding only the members that
// Zaltenor.Forms calls. Columns, options and repository items are kept as set; a TreeView shows no columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public enum HitInfoType { None, Cell }

    public class TreeListHitInfo
    {
        public TreeListHitInfo(TreeListNode node)
        {
            Node = node;
            HitInfoType = node != null ? HitInfoType.Cell : HitInfoType.None;
        }

        public TreeListNode Node { get; }
        public HitInfoType HitInfoType { get; }
    }

    public delegate void NodeEventHandler(object sender, NodeEventArgs e);
    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public class BeforeExpandEventArgs : NodeEventArgs
    {
        public BeforeExpandEventArgs(TreeListNode node) : base(node) { }
        public bool CanExpand { get; set; } = true;
    }

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
    }

    /// <summary>The nodes the user focused or Ctrl+clicked (or Selected = true), highlighted in the tree.</summary>
    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> _nodes = new List<TreeListNode>();
        private readonly TreeList _tree;

        internal TreeListMultiSelection(TreeList tree) { _tree = tree; }

        public int Count => _nodes.Count;
        public TreeListNode this[int index] => _nodes[index];
        internal bool Contains(TreeListNode node) => _nodes.Contains(node);

        public void Clear()
        {
            if (_nodes.Count == 0)
                return;
            foreach (TreeListNode node in _nodes.ToArray())
                Set(node, false);
        }

        internal void Set(TreeListNode node, bool selected)
        {
            if (selected == _nodes.Contains(node))
                return;
            if (selected)
                _nodes.Add(node);
            else
                _nodes.Remove(node);
            node.BackColor = selected ? SystemColors.Highlight : Color.Empty;
            node.ForeColor = selected ? SystemColors.HighlightText : Color.Empty;
            _tree.RaiseSelectionChanged();
        }

        public IEnumerator<TreeListNode> GetEnumerator() => new List<TreeListNode>(_nodes).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RowInfo
    {
        public Rectangle Bounds { get; internal set; }
    }

    public class TreeListViewInfo
    {
        private readonly TreeList _tree;
        internal TreeListViewInfo(TreeList tree) { _tree = tree; }
        public RowsInfoCollection RowsInfo => new RowsInfoCollection(_tree);
    }

    public class RowsInfoCollection
    {
        private readonly TreeList _tree;
        internal RowsInfoCollection(TreeList tree) { _tree = tree; }

        /// <summary>The node's whole row: the tree's client width at the node's height.</summary>
        public RowInfo this[TreeListNode node] =>
            new RowInfo { Bounds = new Rectangle(0, node.Bounds.Y, _tree.ClientSize.Width, node.Bounds.Height) };
    }

    public class TreeListOptionsBehavior { public bool Editable { get; set; } = true; }

    public class TreeListOptionsSelection
    {
        public bool InvertSelection { get; set; }
        public bool MultiSelect { get; set; }
        public bool UseIndicatorForSelection { get; set; }
    }

    public class TreeListOptionsView
    {
        public bool ShowColumns { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool AutoWidth { get; set; } = true;
    }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
        private readonly TreeList _tree;
        internal TreeListColumnCollection(TreeList tree) { _tree = tree; }

        public void AddRange(TreeListColumn[] columns)
        {
            foreach (TreeListColumn column in columns)
                Add(column);
        }

        protected override void InsertItem(int index, TreeListColumn item)
        {
            item.TreeList = _tree;
            base.InsertItem(index, item);
        }
    }

    public class TreeList : TreeView, ISupportInitialize
    {
        // Weak, so nodes taken out of the tree (say by Nodes.Clear) can still be collected.
        private readonly Dictionary<int, WeakReference> _nodesById = new Dictionary<int, WeakReference>();
        private int _nextId;
        private ImageCollection _selectImageList;
        private TreeListNode _lastFocused;
        private int _updateDepth;
        private bool _ensureFocusedVisible;

        public TreeList()
        {
            HideSelection = false;
            Columns = new TreeListColumnCollection(this);
            Selection = new TreeListMultiSelection(this);
            ViewInfo = new TreeListViewInfo(this);
        }

        public new event BeforeExpandEventHandler BeforeExpand;
        public new event NodeEventHandler AfterExpand;
        public new event NodeEventHandler AfterCollapse;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event NodeEventHandler AfterFocusNode;
        public event EventHandler SelectionChanged;
        public event EventHandler HiddenEditor;

        public TreeListColumnCollection Columns { get; }
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public bool BestFitVisibleOnly { get; set; }
        public TreeListMultiSelection Selection { get; }
        public TreeListViewInfo ViewInfo { get; }

        public ImageCollection SelectImageList
        {
            get { return _selectImageList; }
            set
            {
                _selectImageList = value;
                ImageList = value != null ? value.List : null;
            }
        }

        public TreeListNode FocusedNode
        {
            get { return SelectedNode as TreeListNode; }
            set
            {
                SelectedNode = value;
                // Inside an update the rows are not laid out yet, so the scroll waits for EndUpdate.
                _ensureFocusedVisible = _updateDepth > 0;
                if (!_ensureFocusedVisible)
                    value?.EnsureVisible();
            }
        }

        /// <summary>Adds a node under the node with the given Id, or at the top level for -1.</summary>
        public TreeListNode AppendNode(object nodeData, int parentNodeId)
        {
            TreeListNode node = new TreeListNode(_nextId++);
            if (nodeData is object[] values && values.Length > 0)
                node.SetValue(0, values[0]);
            _nodesById[node.Id] = new WeakReference(node);
            if (parentNodeId < 0)
                Nodes.Add(node);
            else
                ((TreeNode)_nodesById[parentNodeId].Target).Nodes.Add(node);
            return node;
        }

        public void DeleteNode(TreeListNode node)
        {
            node.Selected = false;
            FocusParentOfRemoved(node.ParentNode, node);
            _nodesById.Remove(node.Id);
            node.Remove();
        }

        public void ClearNodes()
        {
            Selection.Clear();
            FocusedNode = null;
            _nodesById.Clear();
            Nodes.Clear();
        }

        /// <summary>The node whose row holds the point; the whole row counts as its cell.</summary>
        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            for (TreeNode node = TopNode; node != null && node.Bounds.Top < ClientSize.Height; node = node.NextVisibleNode)
            {
                if (pt.Y >= node.Bounds.Top && pt.Y < node.Bounds.Bottom)
                    return new TreeListHitInfo(node as TreeListNode);
            }
            return new TreeListHitInfo(null);
        }

        /// <summary>Edits the focused node's text in place; HiddenEditor is raised when the edit ends.</summary>
        public void ShowEditor()
        {
            if (OptionsBehavior.Editable && FocusedNode != null)
            {
                LabelEdit = true;
                FocusedNode.BeginEdit();
            }
        }

        public new void BeginUpdate()
        {
            _updateDepth++;
            base.BeginUpdate();
        }

        public new void EndUpdate()
        {
            base.EndUpdate();
            _updateDepth = Math.Max(0, _updateDepth - 1);
            if (_updateDepth == 0 && _ensureFocusedVisible)
            {
                _ensureFocusedVisible = false;
                FocusedNode?.EnsureVisible();
            }
        }

        public void BeginInit() { SuspendLayout(); }
        public void EndInit() { ResumeLayout(); }

        /// <summary>
        /// Before nodes are taken out (the given one, or with null all of parent's children): when the
        /// focused node is one of them or lies under one, focus moves once, to parent.
        /// </summary>
        internal void FocusParentOfRemoved(TreeListNode parent, TreeNode removed)
        {
            for (TreeNode n = SelectedNode; n != null; n = n.Parent)
            {
                if (removed == null ? n.Parent == parent : n == removed)
                {
                    FocusedNode = parent;
                    return;
                }
            }
        }

        /// <summary>A node that the user focuses is selected too; without Ctrl it is the only one.</summary>
        private void _SelectFocusedByUser()
        {
            Selection.Clear();
            FocusedNode.Selected = true;
        }

        internal void RaiseSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            if (!e.CancelEdit && e.Label != null)
                e.Node.Text = e.Label;
            // The text is set above, so the tree must not set it again after HiddenEditor's handlers.
            e.CancelEdit = true;
            LabelEdit = false;
            HiddenEditor?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            BeforeExpandEventArgs args = new BeforeExpandEventArgs(e.Node as TreeListNode);
            BeforeExpand?.Invoke(this, args);
            e.Cancel = !args.CanExpand;
            base.OnBeforeExpand(e);
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            AfterExpand?.Invoke(this, new NodeEventArgs(e.Node as TreeListNode));
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            AfterCollapse?.Invoke(this, new NodeEventArgs(e.Node as TreeListNode));
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            TreeListNode old = _lastFocused;
            _lastFocused = e.Node as TreeListNode;
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, _lastFocused));
            AfterFocusNode?.Invoke(this, new NodeEventArgs(_lastFocused));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A left press focuses the node under it at once (its expander aside). Ctrl+click adds the
            // node to the multi-selection, or takes it out again.
            TreeListNode node = CalcHitInfo(e.Location).Node;
            if (e.Button == MouseButtons.Left && node != null && HitTest(e.Location).Location != TreeViewHitTestLocations.PlusMinus)
            {
                bool ctrl = (ModifierKeys & Keys.Control) != 0;
                if (ctrl)
                    node.Selected = !node.Selected;
                FocusedNode = node;
                if (!ctrl)
                    _SelectFocusedByUser();
            }
            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // A node that the arrow keys (or the like) move the focus to is the user's pick.
            TreeListNode old = FocusedNode;
            base.OnKeyDown(e);
            if (FocusedNode != old && FocusedNode != null && !e.Control)
                _SelectFocusedByUser();
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode : TreeNode
    {
        internal TreeListNode(int id) { Id = id; }

        public int Id { get; }
        public TreeList TreeList => TreeView as TreeList;
        public new TreeListNodes Nodes => new TreeListNodes(this);
        public TreeListNode ParentNode => Parent as TreeListNode;
        public new TreeListNode NextNode => base.NextNode as TreeListNode;

        public bool Expanded
        {
            get { return IsExpanded; }
            set
            {
                if (value)
                    Expand();
                else
                    Collapse();
            }
        }

        public int SelectImageIndex
        {
            get { return SelectedImageIndex; }
            set { SelectedImageIndex = value; }
        }

        public bool Selected
        {
            get { return TreeList != null && TreeList.Selection.Contains(this); }
            set
            {
                if (TreeList != null)
                    TreeList.Selection.Set(this, value);
            }
        }

        /// <summary>The node has one column: its shown text.</summary>
        public object GetValue(object column) => Text;
        public void SetValue(object column, object value) { Text = value as string; }
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly TreeListNode _owner;
        private readonly TreeNodeCollection _nodes;
        internal TreeListNodes(TreeListNode owner) { _owner = owner; _nodes = ((TreeNode)owner).Nodes; }

        public int Count => _nodes.Count;
        public TreeListNode this[int index] => (TreeListNode)_nodes[index];
        public void Clear()
        {
            _owner.TreeList?.FocusParentOfRemoved(_owner, null);
            _nodes.Clear();
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            for (int i = 0; i < _nodes.Count; i++)
                yield return (TreeListNode)_nodes[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumnOptions { public bool AllowSort { get; set; } = true; }

    public class TreeListColumn
    {
        public string Caption { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public TreeListColumnOptions OptionsColumn { get; } = new TreeListColumnOptions();
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
        public int Width { get; set; }
        public TreeList TreeList { get; internal set; }

        /// <summary>Sets Width to the right edge of the widest visible row.</summary>
        public void BestFit()
        {
            int width = 0;
            for (TreeNode node = TreeList.TopNode; node != null; node = node.NextVisibleNode)
                width = Math.Max(width, node.Bounds.Right);
            Width = width;
        }
    }
}
