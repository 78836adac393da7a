/*
 * Hosts a folder tree control of the generic argument's type under a toolbar and a context menu,
 * and turns tree selections and menu clicks into shell actions or outward events. Path selections
 * from the inner tree pass through a timer, so a burst of quick selections can be merged into one
 * PathSelected event. Drops on either of the inner control's two tree lists raise DragDropped and
 * then refresh the tree. Every menu and drop handler reads the inner control's Bookmarks flag to
 * pick the bookmarks tree or the normal tree, so the favorites toggle changes which selection they
 * act on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using Zaltenor.Toys;
using System.IO;

namespace Zaltenor.Forms
{
    public partial class BaseExplorerTreeControl<TFolderTreeControl> : BaseControl
        where TFolderTreeControl : FolderTreeControlBase, new()
    {
        /// <summary>
        /// The one timer used for delayed path selection; its Tag carries the most recent pending
        /// path from _FileTreeControl_PathSelected to _Timer_Tick.
        /// </summary>
        private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Read first by popupMenu1_BeforePopup; while false, every popup is cancelled before any
        /// link visibility is computed.
        /// </summary>
        private bool _menuEnabled = true;
		
		
        /// <summary>
        /// Raised with this control as sender, either at once or after the SelectTimeout delay.
        /// </summary>
        public event EventHandler<PathSelectArgs> PathSelected;
		public event EventHandler DragDropped;
		/// <summary>
		/// The array holds existing file paths only. It is null when nothing is selected in the
		/// tree list and the selected path is not an existing file, and it can be empty when a
		/// multi-selection holds no existing files.
		/// </summary>
		public event EventHandler<PathsSelectArgs> NewMailFromFiles;
        /// <summary>
        /// Follows the same null and empty rules as NewMailFromFiles, but carries existing
        /// directories instead of files; RemovedFromBookmarks works the same way.
        /// </summary>
        public event EventHandler<PathsSelectArgs> AddedToBookmarks;
        public event EventHandler<PathsSelectArgs> RemovedFromBookmarks;


		/// <summary>
		/// InitializeComponent must run first because it creates fileTreeControl1 and popupMenu1,
		/// which the wiring below uses.
		/// </summary>
		public BaseExplorerTreeControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			if (!DesignMode)
			{
                // need to add pathselected event
                fileTreeControl1.PathSelected += new EventHandler<PathSelectArgs>(this._FileTreeControl_PathSelected);
				// InitializeComponent leaves the inner control's PopupMenu null, so the context
				// menu is attached here at run time.
				fileTreeControl1.PopupMenu = this.popupMenu1;


                // This is the timer's only handler, and the timer is started only by
                // _FileTreeControl_PathSelected.
                this._timer.Tick += new EventHandler(this._Timer_Tick);

                // drag and drop events
                fileTreeControl1.Tree.TreeList.DragOver += new DragEventHandler(_TreeList_DragOver);
                // Both tree lists share these handlers, which find the active tree from the
                // Bookmarks flag instead of from the sender.
                fileTreeControl1.Tree.TreeList.DragDrop += new DragEventHandler(_TreeList_DragDrop);
                fileTreeControl1.Tree.TreeList.AllowDrop = true;

                fileTreeControl1.TreeBookMarks.TreeList.DragOver += new DragEventHandler(_TreeList_DragOver);
                fileTreeControl1.TreeBookMarks.TreeList.DragDrop += new DragEventHandler(_TreeList_DragDrop);
                fileTreeControl1.TreeBookMarks.TreeList.AllowDrop = true;

                this.popupMenu1.BeforePopup += new System.ComponentModel.CancelEventHandler(this.popupMenu1_BeforePopup);
			}
		}


        /// <summary>
        /// Runs before each popup opens and sets link visibility by position: 0 refresh, 1 open in
        /// Explorer, 2 properties, 3 open file, 4 new email, 5 add bookmark, 6 remove bookmark,
        /// matching popupMenu1's link order. With no multi-selection, the single SelectedItem
        /// decides. Otherwise every selected node must be a file, or every one a folder, and a
        /// mixed selection cancels the menu.
        /// </summary>
        private void popupMenu1_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !_menuEnabled;
            if (e.Cancel) return;
            // Selection count of whichever tree list is showing; zero means the handler falls back
            // to the inner control's SelectedItem.
            int nodeCount = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks.TreeList.Selection.Count : fileTreeControl1.Tree.TreeList.Selection.Count;
            if (nodeCount == 0)
            {
                if (!fileTreeControl1.SelectedItem.IsFolder)
                {
                    (sender as PopupMenu).ItemLinks[0].Visible = false; // CtrlFolderTree_RefreshTree
                    (sender as PopupMenu).ItemLinks[1].Visible = false; // CtrlFolderTree_OpenInExplorer
                    (sender as PopupMenu).ItemLinks[2].Visible = false; // CtrlFolderTree_FolderProperties

                    (sender as PopupMenu).ItemLinks[3].Visible = true; // CtrlFolderTree_OpenFile
                    (sender as PopupMenu).ItemLinks[4].Visible = true; // CtrlFolderTree_NewEmail
                    (sender as PopupMenu).ItemLinks[5].Visible = false; // CtrlFolderTree_AddToBookmarks
                    (sender as PopupMenu).ItemLinks[6].Visible = false; // CtrlFolderTree_RemoveFromBookmarks
                }
                else
                {
                    (sender as PopupMenu).ItemLinks[0].Visible = true;
                    (sender as PopupMenu).ItemLinks[1].Visible = true;
                    (sender as PopupMenu).ItemLinks[2].Visible = true;
                    (sender as PopupMenu).ItemLinks[3].Visible = false;
                    (sender as PopupMenu).ItemLinks[4].Visible = false;

                    // FolderTree returns fileTreeControl1, so this is the same Bookmarks flag used
                    // for nodeCount.
                    if (FolderTree.Bookmarks)
                    {
                        (sender as PopupMenu).ItemLinks[5].Visible = false;
                        // Remove is shown only for a browsable item whose shell item's parent is
                        // the browser's desktop item; a null NodeItem or shell item hides it.
                        NodeItem nodeItem = fileTreeControl1.SelectedItem as NodeItem;
                        (sender as PopupMenu).ItemLinks[6].Visible = nodeItem != null /* This is root */
                                                                        && nodeItem.ShellItem != null
                                                                        && nodeItem.ShellItem.ParentItem == nodeItem.ShellItem.Browser.DesktopItem
                                                                        && nodeItem.IsBrowsable;
                    }
                    else
                    {
                        // Add is shown for any browsable item other than the desktop item itself.
                        NodeItem nodeItem = fileTreeControl1.SelectedItem as NodeItem;

                            (sender as PopupMenu).ItemLinks[5].Visible = nodeItem != null /* This is root */
                                                                        && nodeItem.ShellItem != nodeItem.ShellItem.Browser.DesktopItem
                                                                        && nodeItem.IsBrowsable;
                        (sender as PopupMenu).ItemLinks[6].Visible = false;
                    }
                }
            }
            else
            {
                // Each flag starts true and is ANDed across the selection, so a single exception
                // turns it off. For example, one folder and one file selected leave both bAllFiles
                // and bAllFolders false, and the menu is cancelled in the last branch.
                bool bAllFiles = true;
                bool bAllFolders = true;
                bool bAllRoots = true;
                bool bAllBrowsable = true;

                for (int i = 0; i < nodeCount; i++)
                {
                    TreeListNode node = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks.TreeList.Selection[i] : fileTreeControl1.Tree.TreeList.Selection[i];
                    bAllFiles = bAllFiles && (node.Tag as NodeItem).IsFolder == false;
                    bAllFolders = bAllFolders && (node.Tag as NodeItem).IsFolder;
                    NodeItem nodeItem = node.Tag as NodeItem;
                    // Same root test as the single-item case, applied to every selected node;
                    // bAllRoots later decides whether Remove is shown for a multi-selection in the
                    // bookmarks tree.
                    bAllRoots = bAllRoots && (nodeItem != null /* This is root */
                                                && nodeItem.ShellItem != null 
                                                && nodeItem.ShellItem.ParentItem == nodeItem.ShellItem.Browser.DesktopItem);
                    bAllBrowsable = bAllBrowsable && nodeItem.IsBrowsable;
                }

                if (bAllFiles)
                {
                    (sender as PopupMenu).ItemLinks[0].Visible = false; // CtrlFolderTree_RefreshTree
                    (sender as PopupMenu).ItemLinks[1].Visible = false; // CtrlFolderTree_OpenInExplorer
                    (sender as PopupMenu).ItemLinks[2].Visible = false; // CtrlFolderTree_FolderProperties

                    (sender as PopupMenu).ItemLinks[3].Visible = true; // CtrlFolderTree_OpenFile
                    (sender as PopupMenu).ItemLinks[4].Visible = true; // CtrlFolderTree_NewEmail
                    (sender as PopupMenu).ItemLinks[5].Visible = false; // CtrlFolderTree_AddToBookmarks
                    (sender as PopupMenu).ItemLinks[6].Visible = false; // CtrlFolderTree_RemoveFromBookmarks
                }
                else if (bAllFolders)
                {
                    (sender as PopupMenu).ItemLinks[0].Visible = true;
                    (sender as PopupMenu).ItemLinks[1].Visible = true;
                    (sender as PopupMenu).ItemLinks[2].Visible = true;
                    (sender as PopupMenu).ItemLinks[3].Visible = false;
                    (sender as PopupMenu).ItemLinks[4].Visible = false;

                    if (FolderTree.Bookmarks)
                    {
                        (sender as PopupMenu).ItemLinks[5].Visible = false;
                        (sender as PopupMenu).ItemLinks[6].Visible = bAllRoots;
                    }
                    else
                    {
                        (sender as PopupMenu).ItemLinks[5].Visible = bAllBrowsable;
                        (sender as PopupMenu).ItemLinks[6].Visible = false;
                    }
                }
                else
                {
                    // Mixed file and folder selection: no links are changed and the menu does not
                    // open.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Opens each selected path that exists as a file through the shell, skipping folders. Each
        /// node has its own try block, so one failing open is traced and the remaining nodes are
        /// still processed.
        /// </summary>
        private void barItem_OpenFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            int nodeCount = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks.TreeList.Selection.Count : fileTreeControl1.Tree.TreeList.Selection.Count;
            if (nodeCount == 0)
            {
                // With no multi-selection, only the single selected path is tried.
                string path = this.SelectedFolder;
                try
                {
                    if (File.Exists(path))
                        ShellExecute.Open(path);
                }
                catch (Exception ex)
                {
                    Tracer.TraceException(ex);
                }
            }
            else
            {
                for (int i = 0; i < nodeCount; i++)
                {
                    TreeListNode node = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks.TreeList.Selection[i] : fileTreeControl1.Tree.TreeList.Selection[i];
                    try
                    {
                        string path = (node.Tag as NodeItem).Path;
                        if (File.Exists(path))
                            ShellExecute.Open(path);
                    }
                    catch (Exception ex)
                    {
                        Tracer.TraceException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Collects existing file paths from the selection and raises NewMailFromFiles once with
        /// all of them. Nothing is done when no handler is attached.
        /// </summary>
        private void barItem_NewEmail_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (this.NewMailFromFiles != null)
            {
                string[] files = null;

                int nodeCount = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks.TreeList.Selection.Count : fileTreeControl1.Tree.TreeList.Selection.Count;
                if (nodeCount == 0)
                {
                    string path = this.SelectedFolder;
                    try
                    {
                        if (File.Exists(path))
							files = new string[] { path };
					    // Raised even when the path is not an existing file; files is then still
					    // null.
					    NewMailFromFiles.Invoke(sender, new PathsSelectArgs(files));
                    }
                    catch (Exception ex)
                    {
                        Tracer.TraceException(ex);
                    }
                }
                else
                {
                    // For example, three selected nodes of which one is a folder yield two paths,
                    // and a two-element array is raised.
                    List<string> paths = new List<string>();
                    for (int i = 0; i < nodeCount; i++)
                    {
                        TreeListNode node = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks.TreeList.Selection[i] : fileTreeControl1.Tree.TreeList.Selection[i];
                        try
                        {
                            string path = (node.Tag as NodeItem).Path;
                            if (File.Exists(path))
                                paths.Add(path);
                        }
                        catch (Exception ex)
                        {
                            Tracer.TraceException(ex);
                        }
                    }
                    NewMailFromFiles.Invoke(sender, new PathsSelectArgs(paths.ToArray()));
                }
            }
        }

        /// <summary>
        /// Mirrors the new-email handler but keeps only existing directories and raises
        /// AddedToBookmarks once per click.
        /// </summary>
        private void barItem_AddToBookmarks_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (this.AddedToBookmarks != null)
            {
                string[] folders = null;

                int nodeCount = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks.TreeList.Selection.Count : fileTreeControl1.Tree.TreeList.Selection.Count;
                if (nodeCount == 0)
                {
                    string path = this.SelectedFolder;
                    try
                    {
                        if (Directory.Exists(path))
                            folders = new string[] { path };
                        // Raised even when the path is not a directory, with folders left null.
                        AddedToBookmarks.Invoke(sender, new PathsSelectArgs(folders));
                    }
                    catch (Exception ex)
                    {
                        Tracer.TraceException(ex);
                    }
                }
                else
                {
                    List<string> paths = new List<string>();
                    for (int i = 0; i < nodeCount; i++)
                    {
                        TreeListNode node = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks.TreeList.Selection[i] : fileTreeControl1.Tree.TreeList.Selection[i];
                        try
                        {
                            string path = (node.Tag as NodeItem).Path;
                            if (Directory.Exists(path))
                                paths.Add(path);
                        }
                        catch (Exception ex)
                        {
                            Tracer.TraceException(ex);
                        }
                    }
                    AddedToBookmarks.Invoke(sender, new PathsSelectArgs(paths.ToArray()));
                }
            }
        }

        /// <summary>
        /// Same collection rules as AddToBookmarks, with the result raised through
        /// RemovedFromBookmarks.
        /// </summary>
        private void barItem_RemoveFromBookmarks_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (this.RemovedFromBookmarks != null)
            {
                string[] folders = null;

                int nodeCount = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks.TreeList.Selection.Count : fileTreeControl1.Tree.TreeList.Selection.Count;
                if (nodeCount == 0)
                {
                    string path = this.SelectedFolder;
                    try
                    {
                        if (Directory.Exists(path))
                            folders = new string[] { path };
                        RemovedFromBookmarks.Invoke(sender, new PathsSelectArgs(folders));
                    }
                    catch (Exception ex)
                    {
                        Tracer.TraceException(ex);
                    }
                }
                else
                {
                    List<string> paths = new List<string>();
                    for (int i = 0; i < nodeCount; i++)
                    {
                        TreeListNode node = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks.TreeList.Selection[i] : fileTreeControl1.Tree.TreeList.Selection[i];
                        try
                        {
                            string path = (node.Tag as NodeItem).Path;
                            if (Directory.Exists(path))
                                paths.Add(path);
                        }
                        catch (Exception ex)
                        {
                            Tracer.TraceException(ex);
                        }
                    }
                    RemovedFromBookmarks.Invoke(sender, new PathsSelectArgs(paths.ToArray()));
                }
            }
        }
		
		
		/// <summary>
		/// Forwards to the inner control, so the designer's this.AllowDrop = true is stored on
		/// fileTreeControl1 rather than on this control.
		/// </summary>
		public override bool AllowDrop
		{
			get { return fileTreeControl1.AllowDrop; }
			set { fileTreeControl1.AllowDrop = value; }
		}

        private int _interval;
        /// <summary>
        /// Delay in milliseconds before PathSelected is raised. A value of zero or less stops the
        /// timer, which drops any pending path, and makes later selections raise at once. A
        /// positive value only sets the interval; the countdown starts with the next selection.
        /// </summary>
        public int SelectTimeout
        {
            get { return _interval; }
            set
            {
                this._interval = value;

                if (this._interval <= 0)
                    this._timer.Stop();
                else
                    this._timer.Interval = this._interval;
            }
        }

        /// <summary>
        /// Forwards to the inner control; InitializeComponent sets it to true.
        /// </summary>
        public bool SelectedRootAtStart
        {
            set { fileTreeControl1.SelectRootAtStart = value; }
            get { return fileTreeControl1.SelectRootAtStart; }
        }

        public bool ShowDefaultItemInFolder
        {
            set { fileTreeControl1.ShowDefaultItemInFolder = value; }
            get { return fileTreeControl1.ShowDefaultItemInFolder; }
        }

        /// <summary>
        /// Reads and writes the inner control's SelectedPath, which may name a file as well as a
        /// folder; the menu handlers check which kind it is themselves.
        /// </summary>
        public string SelectedFolder
        {
            get { return fileTreeControl1.SelectedPath; }
            set { fileTreeControl1.SelectedPath = value; }
        }

        /// <summary>
        /// Takes effect the next time the popup opens, through the check in popupMenu1_BeforePopup.
        /// </summary>
        public bool MenuEnabled
        {
            get { return this._menuEnabled; }
            set { this._menuEnabled = value; }
        }

        /// <summary>
        /// Shows or hides only the Tools bar; the main-menu and status bars stay hidden, as set in
        /// InitializeComponent.
        /// </summary>
        public bool ToolBarEnabled
        {
            get { return bar1.Visible; }
            set { bar1.Visible = value; }
        }

        public TFolderTreeControl FolderTree
		{
			get { return this.fileTreeControl1; }
		}

        /// <summary>
        /// Inserts the item into the context menu, the toolbar, or both; a negative index skips
        /// that target. Because popupMenu1_BeforePopup addresses links 0 to 6 by position,
        /// inserting into the menu at any index below 7 shifts the links it toggles.
        /// </summary>
        public void AddBarItem(BarItem item, int toMenuIndex, int toToolBarIndex)
        {
            if (toMenuIndex >= 0)
                this.Menu.ItemLinks.Insert(toMenuIndex, item);
            if (toToolBarIndex >= 0)
                this.bar1.ItemLinks.Insert(toToolBarIndex, item);
        }

        public PopupMenu Menu 
        {
            get { return this.popupMenu1; }
        }
        
        /// <summary>
        /// Builds the inner tree through its public parameterless constructor, found by reflection;
        /// the new() constraint on TFolderTreeControl requires that constructor to exist. It is
        /// called from InitializeComponent, so the hosted control has the concrete generic type.
        /// </summary>
        private static TFolderTreeControl createCorrespondingFolderTreeControl()
        {
            Type baseType = typeof(TFolderTreeControl);
            ConstructorInfo constructor = baseType.GetConstructor(new Type[0]);
            return (TFolderTreeControl)constructor.Invoke(new object[0]);
        }



        /// <summary>
        /// The inner control and the timer are disposed here by hand; components holds the bar
        /// manager and the popup menu, both created with it as their container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.fileTreeControl1 != null)
                    this.fileTreeControl1.Dispose();

                // Drops a delayed path selection that is still pending.
                this._timer.Dispose();

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Nothing is raised when no handler is attached; the sender is this control, not the inner
        /// tree.
        /// </summary>
        private void _OnPathSelect(string path)
        {
            if (PathSelected != null)
                PathSelected.Invoke(this, new PathSelectArgs(path));
        }

        /// <summary>
        /// Replaces the placeholder captions set in InitializeComponent with localized text, one
        /// for each of the eight bar items.
        /// </summary>
        protected override void _UpdateLocalization()
        {
            this.barItem_RefreshTree.Caption = Localizer.CtrlFolderTree_RefreshTree;
            this.barItem_OpenInExplorer.Caption = Localizer.CtrlFolderTree_OpenInExplorer;
            this.barItem_FolderProperties.Caption = Localizer.CtrlFolderTree_FolderProperties;
            this.barItem_FavoritesTogButton.Caption = Localizer.CtrlFolderTree_Favorites;
            this.barItem_OpenFile.Caption = Localizer.CtrlFolderTree_OpenFile;
            this.barItem_NewEmail.Caption = Localizer.CtrlFolderTree_NewEmail;
            this.barItem_AddToBookmarks.Caption = Localizer.CtrlFolderTree_AddToBookmarks;
            this.barItem_RemoveFromBookmarks.Caption = Localizer.CtrlFolderTree_RemoveFromBookmarks;
        }

        /// <summary>
        /// Entry point for every selection in the inner tree. For example, with SelectTimeout 400,
        /// selections at 0 ms and 250 ms each restart the countdown, so only the second path is
        /// raised, at about 650 ms.
        /// </summary>
        private void _FileTreeControl_PathSelected(object sender, PathSelectArgs e)
        {
            Tracer.TraceDebug(e.Path);

            if (this._interval <= 0)
                this._OnPathSelect(e.Path);
            else
            {
                // Tag is overwritten before the restart, so the tick always reads the newest path.
                this._timer.Tag = e.Path;
                // Stopping and then starting restarts the countdown from zero instead of keeping
                // the earlier start time.
                this._timer.Stop();
                this._timer.Start();
            }
        }

        private void _Timer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped before raising, so it fires once per burst of selections
            // instead of repeating at the interval.
            string path = this._timer.Tag as string;
            this._timer.Stop();
            this._OnPathSelect(path);
        }

        /// <summary>
        /// Acts only on SelectedFolder, not on a multi-selection. Nothing happens unless that path
        /// is an existing directory, and exceptions are traced rather than rethrown.
        /// </summary>
        private void barItem_OpenInExplorer_ItemClick(object sender, ItemClickEventArgs e)
        {
            string path = this.SelectedFolder;
            try
            {
                if (Directory.Exists(path))
                    ShellExecute.Open(path);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Uses the same guard as the open-in-Explorer handler, but shows the shell properties for
        /// the selected directory.
        /// </summary>
        private void barItem_FolderProperties_ItemClick(object sender, ItemClickEventArgs e)
        {
            string path = this.SelectedFolder;
            try
            {
                if (Directory.Exists(path))
                    ShellExecute.OpenProperties(path);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex);
            }
        }

        /// <summary>
        /// The inner control chooses which tree to refresh; the drop handler calls this same method
        /// after DragDropped.
        /// </summary>
        private void _BarItem_RefreshTree_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.fileTreeControl1.RefreshFocusedTree();
        }

        /// <summary>
        /// Copies the toggle's checked state into the inner control's Bookmarks flag, which
        /// switches the tree that every selection and drop handler here reads.
        /// </summary>
        private void _barItem_FavoritesTogButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.FolderTree.Bookmarks = this.barItem_FavoritesTogButton.Checked;
        }


        /// <summary>
        /// Process drag over event
        /// </summary>
        private void _TreeList_DragOver(object sender, DragEventArgs e)
        {
            // Copy is offered over the whole tree list, including empty space and file nodes.
            e.Effect = DragDropEffects.Copy;

            // The tree is picked by the Bookmarks flag, not by the sender.
            TreeControl tree = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks : fileTreeControl1.Tree;

            // correct folder selection
            DevExpress.XtraTreeList.TreeListHitInfo hitInfo = tree.TreeList.CalcHitInfo(tree.TreeList.PointToClient(new Point(e.X, e.Y)));
            // Focusing the node under the pointer on every drag-over makes the tree's focus follow
            // the drag, so at the drop the focused node is the last one hovered.
            if (hitInfo.Node != null)
            {
                Focus();
                tree.TreeList.FocusedNode = hitInfo.Node;
            }
        }

        /// <summary>
        /// Process drag drop event
        /// </summary>
        private void _TreeList_DragDrop(object sender, DragEventArgs e)
        {
            object draggedData = e.Data.GetData("RenPrivateMessages");
            e.Effect = DragDropEffects.Copy;

            TreeControl tree = fileTreeControl1.Bookmarks ? fileTreeControl1.TreeBookMarks : fileTreeControl1.Tree;

            // correct folder selection
            DevExpress.XtraTreeList.TreeListHitInfo hitInfo = tree.TreeList.CalcHitInfo(tree.TreeList.PointToClient(new Point(e.X, e.Y)));
            // A drop on empty space, or with no handler attached, does nothing beyond setting the
            // effect.
            if (hitInfo.Node != null && this.DragDropped != null)
            {
                NodeItem nodeItem = hitInfo.Node.Tag as NodeItem;
                // A drop onto a file node is ignored, while a node whose Tag is not a NodeItem
                // still raises the event.
                if (nodeItem != null && !nodeItem.IsFolder)
                    return;

                object[] args = new object[] { this, null };
                // The handler finishes before the refresh below, so the refresh sees its result.
                // The handlers receive this control as sender and null as EventArgs.
                base.Invoke(this.DragDropped, args);
                fileTreeControl1.RefreshFocusedTree();
            }
        }

        private void _BaseExplorerTreeControl_Load(object sender, EventArgs e)
        {

        }
    }
}
