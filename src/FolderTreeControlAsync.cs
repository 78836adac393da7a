/*
 * Shows a shell folder tree and a bookmarks tree in one control, fills folder nodes on background
 * threads, and selects a requested path once the nodes along it exist. When a tree asks to prepare
 * a folder node, a placeholder child is added and the shell expansion runs either inline or on a
 * below-normal thread tracked in expandThreads. The finish step is marshalled to the UI thread,
 * where it swaps the placeholder for subfolder nodes and retries any pending selection. Setting
 * SelectedPath stores the target in _pathNeedToSelect and drills down from the root, so a drill
 * that stops at an unloaded level completes on a later finish. Disposal sets a shared manual-reset
 * event that every worker and callback polls, then joins or aborts the tracked threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Zaltenor.Toys;
using ShellDll;

namespace Zaltenor.Forms
{
    public class FolderTreeControlAsync : FolderTreeControlBase
    {
        private IContainer components;
        private TreeControl treeControl1;
        private TreeControl treeControlBkmks;

        /// <summary>
        /// Read by expansion threads as well as the UI thread. doDispose sets it, and it is checked
        /// together with m_CancelExpandTasksEvent before and after each expansion step.
        /// </summary>
        private volatile bool m_Disposed;
        /// <summary>
        /// Path still waiting to be selected. It is kept while a drill ends without a node and
        /// cleared once a drill returns a non-empty path, so each finished expansion can retry it.
        /// </summary>
        private string m_pathNeedToSelect;
        private bool bookmarks;

        /// <summary>
        /// Only one tree is visible at a time, as in FolderTreeControl.
        /// </summary>
        public override bool Bookmarks
        {
            get { return bookmarks; }
            // Switching also changes which tree subjectTreeControl returns, so the SelectedPath
            // getter, SelectedItem and RefreshFocusedTree follow the visible tree afterwards.
            set
            {
                Tree.Visible = !value;
                TreeBookMarks.Visible = value;
                bookmarks = value;
            }
        }
        public override List<DirectoryInfo> BookmarksList { get; set; }

        /// <summary>
        /// Initializes
        /// </summary>
        private void InitializeComponent()
        {
            treeControl1 = new TreeControl();
            treeControlBkmks = new TreeControl();
            SuspendLayout();
            // 
            // treeControl1
            // 
            treeControl1.Dock = DockStyle.Fill;
            treeControl1.Editable = true;
            treeControl1.Location = new Point(0, 0);
            treeControl1.Name = "treeControl1";
            treeControl1.PostBrowsable = true;
            treeControl1.Size = new Size(336, 695);
            treeControl1.TabIndex = 0;
            treeControl1.Bookmarks = false;
            // 
            // treeControlBkmks
            // 
            treeControlBkmks.Dock = DockStyle.Fill;
            treeControlBkmks.Editable = true;
            treeControlBkmks.Location = new Point(0, 0);
            treeControlBkmks.Name = "treeControlBkmks";
            treeControlBkmks.PostBrowsable = true;
            treeControlBkmks.Size = new Size(336, 695);
            treeControlBkmks.TabIndex = 0;
            treeControlBkmks.Bookmarks = true;
            //
            // this
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.AddRange(new Control[] { treeControl1, treeControlBkmks });
            Name = "FolderTreeControlAsync";
            Size = new Size(336, 695);
            Load += (sender, e) => InitializeTree();
            ResumeLayout(false);
        }

        /// <summary>
        /// 把線程隔離開，目前的已知問題
        /// 不同線程對visual_tree存取有時同時存在 CrossThreadException
        /// </summary>
        private readonly SortedList<int, Thread> expandThreads = new SortedList<int, Thread>();
        /// <summary>
        /// Manual-reset and created unsignalled, so once doDispose sets it, every later WaitOne(0,
        /// false) poll returns true at once. The same handle is passed to ShellItem.doExpand.
        /// </summary>
        private readonly ManualResetEvent m_CancelExpandTasksEvent;

        /// <summary>
        /// Every write to the pending path in this class goes through this setter, so each change
        /// shows in the debug trace when EnableLogging is on.
        /// </summary>
        private string _pathNeedToSelect
        {
            set
            {
                if (EnableLogging)
                    Tracer.TraceDebug("set to " + (String.IsNullOrEmpty(value) ? "empty string" : value));
                m_pathNeedToSelect = value;
            }
            get { return m_pathNeedToSelect; }
        }

        /// <summary>
        /// The cancel event exists before InitializeComponent runs. Both trees get the same four
        /// handlers, so each handler works out which tree it serves from its sender or from
        /// subjectTreeControl. Each tree gets its own image collection, kept in _images and
        /// _imagesBookmarks.
        /// </summary>
        public FolderTreeControlAsync()
            : base()
        {
            m_CancelExpandTasksEvent = new ManualResetEvent(false);
            InitializeComponent();
            if (!DesignMode)
            {
                _HandleControlDragging(treeControl1.TreeList);
                _HandleControlDragging(treeControlBkmks.TreeList);
                Tree.TreeList.SelectImageList = _images = new ImageCollection();

                Tree.PrepareNodeTree += _Tree_PrepareNodeTree;
                Tree.TreeList.AfterFocusNode += _TreeList_AfterFocusNode;
                Tree.TreeList.KeyUp += _TreeList_KeyUp;
                Tree.TreeList.MouseClick += _TreeList_MouseClick;

                TreeBookMarks.TreeList.SelectImageList = _imagesBookmarks = new ImageCollection();
                TreeBookMarks.PrepareNodeTree += _Tree_PrepareNodeTree;
                TreeBookMarks.TreeList.AfterFocusNode += _TreeList_AfterFocusNode;
                TreeBookMarks.TreeList.KeyUp += _TreeList_KeyUp;
                TreeBookMarks.TreeList.MouseClick += _TreeList_MouseClick;
            }
        }

        /// <summary>
        /// Selection and refresh work on the bookmarks tree when Bookmarks is true, and on the folder
        /// tree otherwise; drilling to a path always works on the folder tree.
        /// </summary>
        private TreeControl subjectTreeControl
        {
            get
            {
                return Bookmarks ? TreeBookMarks : Tree;
            }
        }

        /// <summary>
        /// finalizes
        /// </summary>
        ~FolderTreeControlAsync()
        {
            // Passes false, so doDispose still signals cancellation and waits for tracked threads,
            // but components is left alone.
            Dispose(false);
        }

        /// <summary>
        /// subclass overrides
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // must call doDispose first to release threads
            doDispose(disposing);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// dispose subclass code
        /// </summary>
        private void doDispose(bool disposing)
        {
            // Repeat calls return here, so cancellation and thread joining happen at most once.
            if (m_Disposed)
                return;

            // Signalled before m_Disposed is set and before any join, so running workers see the
            // cancellation before the loop below waits on them.
            m_CancelExpandTasksEvent.Set();

            m_Disposed = true;
            if (expandThreads.Count < 1)
                return;

            Tracer.TraceDebug("Begin");
            try
            {
                foreach (Thread thread in expandThreads.Values)
                {
                    try
                    {
                        if (thread != null)
                        {
                            // Each live thread gets up to 1000 ms to end on its own. One still
                            // running after that is aborted and then joined with no timeout.
                            if (thread.IsAlive && !thread.Join(1000))
                            {
                                thread.Abort();
                                thread.Join();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one thread is logged, and the loop moves on to the next
                        // thread.
                        if (EnableLogging)
                            Tracer.TraceDebug(string.Format("Release thread ID{0} error: {1}", thread.ManagedThreadId, ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                if (EnableLogging)
                    Tracer.TraceDebug(string.Format("Form1 doDispose Error: {0}", ex.Message));
            }

            m_Disposed = true;
            Tracer.TraceDebug("End");
        }

        public override string SelectedPath
        {
            // Reads the focused node of whichever tree is shown. With nothing focused, GetNodePath
            // gives an empty string.
            get { return GetNodePath(subjectTreeControl.TreeList.FocusedNode); }
            set
            {
                // Null or empty collapses the shown tree and leaves any pending path as it was. A
                // different path becomes the pending target before the drill, so a drill that
                // cannot reach it yet is retried when nodes finish loading. The path already
                // selected only clears the pending target.
                if (String.IsNullOrEmpty(value))
                    subjectTreeControl.TreeList.CollapseAll();
                else if (!string.Equals(SelectedPath, value, StringComparison.CurrentCulture))
                {
                    _pathNeedToSelect = value;
                    _DrillToFolder(_pathNeedToSelect);
                }
                else
                {
                    _pathNeedToSelect = String.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public override IFolderTreeNodeItem SelectedItem
        {
            get
            {
                TreeListNode node = subjectTreeControl.TreeList.FocusedNode;
                if (node == null)
                    return null;
                // The item is cast with as, so a focused node whose item is not an
                // IFolderTreeNodeItem also yields null.
                return TreeControl.GetNodeItem(node) as IFolderTreeNodeItem;
            }
        }

        /// <summary>
        /// Gets the tree bookmarks
        /// </summary>
        public override TreeControl TreeBookMarks
        {
            get { return treeControlBkmks; }
        }

        /// <summary>
        /// Gets the tree
        /// </summary>
        public override TreeControl Tree
        {
            get { return treeControl1; }
        }

        /// <summary>
        /// The root node maps to the desktop directory rather than to its item's Path. Any other
        /// node is expected to carry an IFolderTreeNodeItem.
        /// </summary>
        public override string GetNodePath(TreeListNode node)
        {
            string path;
            if (node == null)
                path = string.Empty;
            else if (_rootNode == node)
                path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            else
            {
                IFolderTreeNodeItem item = TreeControl.GetNodeItem(node) as IFolderTreeNodeItem;
                path = item.Path;
            }
            return path;
        }

        public override void RefreshFocusedTree()
        {
            // Does nothing when no node is focused.
            if (subjectTreeControl.TreeList.FocusedNode != null)
                _RefreshTree(subjectTreeControl.TreeList.FocusedNode);
        }

        private void _RefreshTree(TreeListNode node)
        {
            ITreeDataItem item = TreeControl.GetNodeItem(node);
            // The exact-type check skips subclasses of NodeItem and every other item kind. Only a
            // plain NodeItem has its shell item re-read and the subject tree's focused node
            // reloaded, which is the node RefreshFocusedTree passes in.
            if (item.GetType() == typeof(NodeItem))
            {
                // start updating subject tree
                NodeItem folder_node = item as NodeItem;
                // refresh it's shellitem information (etc. subfolders)
                folder_node.ShellItem.Update(true, true);
                subjectTreeControl.ReloadTree(subjectTreeControl.TreeList.FocusedNode);
            }
        }

        #region "Drill in the folder"

        private string _DrillToFolder(string path)
        {
            if (EnableLogging) Tracer.TraceDebug("Path is " + path);
            TreeListNode node = null;
            bool pathExists = false;

            try
            {
                // Used as an existence test for both files and folders. A missing path raises an
                // IOException-derived error and a malformed one an ArgumentException, and either
                // leaves pathExists false.
                File.GetAttributes(path);
                pathExists = true;
            }
            catch (IOException ex)
            {
                if (EnableLogging)
                    Tracer.TraceDebug(ex.ToString());
            }
            catch (ArgumentException ex)
            {
                if (EnableLogging)
                    Tracer.TraceDebug(ex.ToString());
            }

            // The drill works on the folder tree, which holds _rootNode, even while the bookmarks
            // tree is shown.
            if (pathExists)
            {
                // True only when the tree was not already in an update, so this call opens and
                // closes its own update and leaves an outer caller's update alone.
                bool updateLocked = !Tree.IsUpdateLocked;
                if (updateLocked)
                    Tree.BeginUpdate();

                try
                {
                    // Drops one trailing backslash except on a bare drive root: C:\Temp\ (8 chars)
                    // becomes C:\Temp, while C:\ (3 chars) keeps it.
                    if (path.Length > 3 && path.LastIndexOf("\\") == path.Length - 1)
                        path = path.Substring(0, path.Length - 1);

                    // Both sides are upper-cased, so matching ignores case. The search starts at
                    // the root's children because the root's own path is the desktop directory.
                    node = _DrillTree(_rootNode.Nodes, path.ToUpper());
                    if (node != null)
                    {
                        // Expands every ancestor from the found node up to, but not including, the
                        // root, so the focused node is visible.
                        for (TreeListNode expandNode = node; expandNode != _rootNode; expandNode = expandNode.ParentNode)
                            expandNode.Expanded = true;
                        Tree.TreeList.FocusedNode = node;

                    }
                }
                finally
                {
                    if (updateLocked)
                        Tree.EndUpdate();
                }
            }

            // When the path does not exist or no loaded node matches yet, focus falls back to the
            // root.
            if (node == null)
                Tree.TreeList.FocusedNode = _rootNode;



            String outPath = GetNodePath(node);
            if (EnableLogging)
                Tracer.TraceDebug("return " + (string.IsNullOrEmpty(outPath) ? "empty string" : outPath));
            // A miss returns an empty path, which keeps the pending target for the next retry; a
            // hit clears it.
            if (!String.IsNullOrEmpty(outPath) && !String.IsNullOrEmpty(_pathNeedToSelect))
                _pathNeedToSelect = String.Empty;
            return outPath;
        }

        /// <summary>
        /// Depth-first search. An exact match returns the node. A node whose path occurs anywhere
        /// in the target is loaded with Tree.LoadNode and searched in turn; for C:\TEMP\A that
        /// means C:\, then C:\TEMP, then the match. Null means no loaded node matched.
        /// </summary>
        private TreeListNode _DrillTree(TreeListNodes tnc, string path)
        {
            if (EnableLogging) Tracer.TraceDebug("Path is " + path);

            TreeListNode node = null;

            foreach (TreeListNode item in tnc)
            {
                string subPath = GetNodePath(item).ToUpper();
                if (EnableLogging) Tracer.TraceDebug("enumerate sub path " + subPath);

                // The node with this fixed shell path is expanded and its children are searched
                // first. If that finds nothing, the same node still goes through the comparisons
                // below.
                if (subPath == "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}")
                {
                    item.Expanded = true;
                    TreeListNode subResult = _DrillTree(item.Nodes, path);
                    if (subResult != null)
                    {
                        node = subResult;
                        break;
                    }
                }

                if (path == subPath)
                {
                    node = item;
                    break;
                }
                else if (path.IndexOf(subPath) > -1)
                {
                    Tree.LoadNode(item);
                    // A partial match that leads nowhere lets the loop go on to the next sibling.
                    if ((node = _DrillTree(item.Nodes, path)) != null)
                        break;
                }
            }

            return node;
        }
        #endregion

        #region Handles Controls events
        private void _TreeList_MouseClick(object sender, MouseEventArgs e)
        {
            // check mouse button
            if (e.Button == MouseButtons.Right)
            {
                // we have right click
                TreeList treeList = sender as TreeList;
                // Only a right click on a node reacts. The control takes focus, the node under the
                // pointer becomes focused, and the menu opens at the click position converted to
                // screen coordinates.
                TreeListHitInfo hitInfo = treeList.CalcHitInfo(e.Location);
                if (hitInfo.Node != null)
                {
                    Focus();
                    treeList.FocusedNode = hitInfo.Node;
                    Point screenPoint = treeList.PointToScreen(e.Location);
                    _OnPopupMenu(screenPoint);
                }
            }
        }

        private void _TreeList_KeyUp(object sender, KeyEventArgs e)
        {
            // Only unmodified Enter and F5 are handled. Enter passes the shown tree's focused node
            // to _OnPathSelect, and F5 re-reads it.
            if (e.KeyCode == Keys.Return && e.Modifiers == 0)
            {
                e.Handled = true;
                _OnPathSelect(subjectTreeControl.TreeList.FocusedNode);
            }
            else if (e.KeyCode == Keys.F5 && e.Modifiers == 0)
            {
                e.Handled = true;
                RefreshFocusedTree();
            }
        }

        private void _TreeList_AfterFocusNode(object sender, NodeEventArgs e)
        {
            if (ShowDefaultItemInFolder)
                _OnPathSelect(e.Node);

        }

        /// <summary>
        /// Handles folder nodes prepare event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _Tree_PrepareNodeTree(object sender, TreeNodeEventArgs e)
        {
            // Stops at once after disposal or cancellation. WaitOne(0, false) only polls the event
            // and never blocks the UI thread.
            if (m_Disposed || m_CancelExpandTasksEvent.WaitOne(0,false)) 
                return;
            if (EnableLogging) Tracer.TraceDebug("Prepare node tree begin");

            TreeListNode node = e.Node;
            // The tree that asks: the bookmarks tree is also built while the folder tree is shown.
            TreeControl subjectTreeControl = (TreeControl)sender;
            IFolderTreeNodeItem item = TreeControl.GetNodeItem(node) as IFolderTreeNodeItem;
            // Only exact NodeItem items are expanded from the shell. Anything else goes to
            // _OnPrepareUnboundNodes, and then the pending path is retried.
            if (item.GetType() == typeof(NodeItem))
            {
                // True when this handler opens the update. In the inline case the finish step then
                // finds the tree already locked and leaves ending the update to this finally
                // block.
                bool updateLocked = !subjectTreeControl.IsUpdateLocked;

                // update cursor
                Cursor cursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    // start updating subject tree
                    if (updateLocked)
                    {
                        if (EnableLogging) Tracer.TraceDebug("Tree.BeginUpdate()");
                        subjectTreeControl.BeginUpdate();
                    }

                    NodeItem folder_node = item as NodeItem;

                    // append pseudo node
                    TreeListNode fakeNode = subjectTreeControl.AppendTreeNode(node, new FakeNodeItem());

                    // The placeholder is added before the expansion starts. The finish step
                    // deletes it whether the expansion succeeded or not.
                    if (e.Async)
                    {
                        // create new thread
                        ThreadStart ts = new ThreadStart(() => _do_Tree_PrepareNodeTree_Async(folder_node, e.Node, fakeNode));
                        Thread thread = new Thread(ts);
                        thread.Priority = ThreadPriority.BelowNormal;
                        if (EnableLogging)
                            Tracer.TraceDebug("Start expand thread for node " + folder_node.ShellItem.Path);
                        // Registered before Start, using the id a Thread has from construction, so
                        // the finish step can find and remove it and doDispose can join it while
                        // it is still running.
                        expandThreads.Add(thread.ManagedThreadId, thread);
                        thread.Start();
                    }
                    else
                    {
                        // do expand 
                        _do_Tree_PrepareNodeTree_Async(folder_node, node, fakeNode);
                    }
                }
                finally
                {
                    if (updateLocked)
                    {
                        subjectTreeControl.EndUpdate();
                    }
                    Cursor.Current = cursor;
                }
            }
            else
            {
                _OnPrepareUnboundNodes(node);
                if (!String.IsNullOrEmpty(_pathNeedToSelect))
                    _DrillToFolder(_pathNeedToSelect);
            }
        }

        /// <summary>
        /// Runs on the worker thread in the async case and inline on the UI thread otherwise. It
        /// only enumerates the shell item, then hands any error, the result and its own thread id
        /// to the finish step, which does all tree changes.
        /// </summary>
        private void _do_Tree_PrepareNodeTree_Async(NodeItem folder_node, TreeListNode targetNode, TreeListNode fakeNode)
        {
            if (m_Disposed || m_CancelExpandTasksEvent.WaitOne(0,false)) 
                return;

            ShellItem.ExpandResult result = null;
            Exception expandError = null;
            try
            {
                if (EnableLogging)
                    Tracer.TraceDebug("Begin expand folder_node " + folder_node.ShellItem.Path);
                // The cancel event is handed to the expansion itself. The log callback is null
                // unless logging is on.
                result = ShellItem.doExpand(folder_node.ShellItem, false, true,
                    Handle, EnableLogging ? Tracer.TraceDebug : (ShellItem.LogCallback)null, m_CancelExpandTasksEvent);
                if (EnableLogging)
                    Tracer.TraceDebug(string.Format("End expand folder_node ShellItemExpandOk:{0}", result.expandReturnResult));

            }
            catch (Exception e)
            {
                expandError = e;
            }

            // Checked again after the possibly long expansion, so a control disposed meanwhile
            // gets no callback.
            if (m_Disposed || m_CancelExpandTasksEvent.WaitOne(0,false))
                return;
            // post back sub folder and files list to main thread
            _Tree_PrepareNodeTree_Async_Finish(expandError, folder_node, targetNode, fakeNode,
                result, Thread.CurrentThread.ManagedThreadId);
        }

        #region Thread delegate definition
        /// <summary>
        /// Matches the finish method's signature, so BeginInvoke can re-enter that method on the UI
        /// thread.
        /// </summary>
        private delegate void Delegate_Tree_PrepareNodeTree_Async_Finish(
            Exception expandError,
            NodeItem folder_node,
            TreeListNode targetNode,
            TreeListNode fakeNode,
            ShellItem.ExpandResult result,
            int expandThreadId
            );
        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <param name="folder_node"></param>
        /// <param name="targetNode"></param>
        /// <param name="fakeNode"></param>
        /// <param name="result"></param>
        /// <param name="expandThreadId"></param> 
        private void _Tree_PrepareNodeTree_Async_Finish(Exception expandError, NodeItem folder_node,
            TreeListNode targetNode, TreeListNode fakeNode, ShellItem.ExpandResult result, int expandThreadId)
        {
            // Cancellation is checked before marshalling and again after it, because disposal can
            // happen while the posted call waits in the message queue.
            if (m_Disposed || m_CancelExpandTasksEvent.WaitOne(0,false))
                return;
            if (EnableLogging)
                Tracer.TraceDebug("Begin");
            // Off the UI thread, the method re-posts itself with BeginInvoke and returns without
            // waiting. On the UI thread it does the tree work.
            if (InvokeRequired)
            {
                if (EnableLogging)
                    Tracer.TraceDebug("Invoke Required");
                Delegate_Tree_PrepareNodeTree_Async_Finish d = _Tree_PrepareNodeTree_Async_Finish;
                BeginInvoke(d, expandError, folder_node, targetNode, fakeNode, result, expandThreadId);
            }
            else
            {
                // The inline case passes the UI thread's id, which is not a key, so nothing is
                // removed then.
                if (expandThreads.ContainsKey(expandThreadId))
                    expandThreads.Remove(expandThreadId);

                if (m_Disposed || m_CancelExpandTasksEvent.WaitOne(0,false)) 
                    return;

                // The tree that holds the node; a node taken out meanwhile falls back to the shown tree.
                TreeControl subjectTreeControl = targetNode.TreeList != null ? (TreeControl)targetNode.TreeList.Parent : this.subjectTreeControl;
                // In the inline case the prepare handler already holds the update, so this stays
                // false and only the outer finally ends the update.
                bool updateLocked = !subjectTreeControl.IsUpdateLocked;

                // update cursor
                Cursor cursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    if (updateLocked)
                    {
                        if (EnableLogging) Tracer.TraceDebug("Tree.BeginUpdate()");
                        subjectTreeControl.BeginUpdate();
                    }

                    // delete the pseudo node (such as loading folder)
                    if (fakeNode != null)
                        subjectTreeControl.DeleteNode(fakeNode);

                    // On error the placeholder is already gone and no subfolder nodes are added;
                    // the error is only logged.
                    if (expandError != null)
                    {
                        if (EnableLogging)
                            Tracer.TraceDebug("Async prepare node tree error: " + expandError);

                    }
                    else
                    {
                        //注意是用局部变量，所以其它执行绪是不会做parent fill，这点应该是没什问题 :)
                        folder_node.ShellItem._subFolders = result.subFolders;
                        folder_node.ShellItem._foldersExpanded = result.foldersExpanded;
                        folder_node.ShellItem._subFiles = result.subFiles;
                        folder_node.ShellItem._filesExpanded = result.filesExpanded;

                        // SubFolders is enumerated after all four result fields are stored, so the
                        // nodes appended below come from this expansion.
                        if (EnableLogging)
                            Tracer.TraceDebug(String.Format("Begin append folder nodes of \"{0}\" to tree", folder_node.ShellItem.Path));
                        // append sub folders
                        foreach (ShellItem subFolder in folder_node.ShellItem.SubFolders)
                        {
                            // Each subfolder becomes a NodeItem child of targetNode, in SubFolders
                            // order, with its icon assigned.
                            _AssignIcon(subjectTreeControl.AppendTreeNode(targetNode, false, new NodeItem(subFolder)));
                        }

                        if (EnableLogging)
                            Tracer.TraceDebug("End append folder nodes to tree");

                        _OnPrepareUnboundNodes(targetNode);
                    }
                }
                finally
                {
                    if (updateLocked)
                    {
                        subjectTreeControl.EndUpdate();
                    }
                    Cursor.Current = cursor;
                }
                // Retried after EndUpdate, so a SelectedPath set before this level was loaded can
                // now go one level deeper through the new children.
                if (!String.IsNullOrEmpty(_pathNeedToSelect))
                    _DrillToFolder(_pathNeedToSelect);
            }
            if (EnableLogging)
                Tracer.TraceDebug("End");

        }

        #endregion

        /// <summary>
        /// One-shot handler. A Windows Forms timer sender is stopped and unhooked before the root
        /// is expanded, so each timer expands the root once.
        /// </summary>
        private void _OnFitTimer(object sender, EventArgs e)
        {
            if (sender is System.Windows.Forms.Timer)
            {
                System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)sender;
                timer.Enabled = false;
                timer.Stop();
                timer.Tick -= _OnFitTimer;
            }
            _rootNode.Expanded = true;
        }

        /// <summary>
        /// Runs on Load. It adds the desktop item as root of the tree shown at that moment,
        /// optionally selects it, and starts a best fit. It then schedules the root's expansion on
        /// a 20 ms Windows Forms timer, whose Tick comes from the message loop after Load returns.
        /// </summary>
        public override void InitializeTree()
        {
            if (!DesignMode)
            {
                // start updating
                subjectTreeControl.BeginUpdate();

                // append root node
                _rootNode = subjectTreeControl.AppendTreeNode(null, new NodeItem(_browser.DesktopItem));
                _AssignIcon(_rootNode);

                // end updating
                subjectTreeControl.EndUpdate();

                if (_selectRoot)
                    _OnPathSelect(_rootNode);

                subjectTreeControl.BeginBestFit();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Tick += _OnFitTimer;
                timer.Interval = 20;
                timer.Enabled = true;
                timer.Start();
            }
        }


    }


}
