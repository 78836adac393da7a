/*
 * Drives the folder-tree controls through an Explorer<T> harness, one test per task: each test
 * runs its body through Ui.Run, builds the harness in a using block, moves the tree to a path with
 * Go or SelectedFolder, then acts on nodes, menu links, bar items or keys and checks the reported
 * paths, node texts, recorded menus or launched files. The assertions expect the harness's disk
 * folder to hold the folders alpha (with inner and a.txt) and beta, and the files b.txt, mail.eml
 * and mail.msg. Most tests use FolderTreeControl; the bookmark test also runs
 * FolderTreeControlAsync, and one test covers that async tree's worker loading alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList.Nodes;
using Xunit;
using Zaltenor.Forms.Controls;

namespace Zaltenor.Forms.Tests
{
    /// <summary>
    /// What BaseExplorerTreeControl does with its folder trees, one test for each task.
    /// </summary>
    public class ExplorerTests
    {
        /// <summary>
        /// The path the control is expected to report first, because the tree opens on the Desktop
        /// node.
        /// </summary>
        private static readonly string Desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

        [Fact]
        public void ShowingTheControlLoadsTheDesktopRootAndSelectsIt()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    // The Desktop root's first child is the Computer folder, so drives sit one
                    // level below the root.
                    Assert.Equal("Desktop", x.Root.Text);
                    Assert.Equal("Computer", x.Root.Nodes[0].Text);
                    // Paths records each path the control reports; index 0 is the report made when
                    // the control was shown.
                    Assert.Equal(Desktop, x.Paths[0]);
                }
            });
        }

        [Fact]
        public void ExpandingAFolderListsFoldersThenFilesOnceWithIcons()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    var extra = new List<TreeListNode>();
                    // Records every node whose children are prepared, so the test can check that
                    // expanding alpha raised the event.
                    x.Control.FolderTree.PrepareUnboundNodes += (s, e) => extra.Add(e.Node);
                    TreeListNode root = x.Go();
                    // Folders come before files, and each group is in name order, which is why
                    // beta precedes b.txt.
                    Assert.Equal(new[] { "alpha", "beta", "b.txt", "mail.eml", "mail.msg" }, Ui.Texts(root));

                    TreeListNode alpha = Ui.Child(root, "alpha");
                    // Before a folder is expanded it holds a single placeholder child tagged
                    // DummyIdentifier, which lets the tree draw an expand button without reading
                    // the folder.
                    Assert.Equal(TreeControl.DummyIdentifier, alpha.Nodes.Single().Tag);
                    // Expanding, collapsing and expanding again must read the folder only once: a
                    // second read would leave duplicate children, and the exact list below would
                    // fail.
                    alpha.Expanded = true;
                    alpha.Expanded = false;
                    alpha.Expanded = true;
                    Assert.Equal(new[] { "inner", "a.txt" }, Ui.Texts(alpha));
                    Assert.Contains(alpha, extra);
                    // Every child must get both a normal and a selected icon index, so neither may
                    // be left at a negative value.
                    Assert.All(alpha.Nodes, n => Assert.True(n.ImageIndex >= 0 && n.SelectImageIndex >= 0));
                }
            });
        }

        [Fact]
        public void SelectedFolderDrillsToThePathAndFallsBackToTheRoot()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    // Created after the tree has loaded, so drilling to beta\deep below has to
                    // load beta's children at that point.
                    Directory.CreateDirectory(x.Disk.P("beta", "deep"));
                    TreeListNode inner = x.Go("alpha", "inner");
                    Assert.Equal("inner", inner.Text);
                    // Drilling to alpha\inner expands each ancestor along the way, here alpha and
                    // the disk root.
                    Assert.True(inner.ParentNode.Expanded && inner.ParentNode.ParentNode.Expanded);
                    // The tree's update lock is taken while drilling and must be released once the
                    // path is reached.
                    Assert.False(x.Control.FolderTree.Tree.IsUpdateLocked);

                    // A folder that fails to load while drilling leaves the tree unlocked.
                    x.Control.FolderTree.PrepareUnboundNodes += (s, e) => throw new IOException("unreadable");
                    // The handler's exception reaches the caller of the SelectedFolder setter
                    // unchanged, and the next line checks that the lock was still released.
                    Assert.Throws<IOException>(() => x.Control.SelectedFolder = x.Disk.P("beta", "deep"));
                    Assert.False(x.Control.FolderTree.Tree.IsUpdateLocked);

                    x.Control.SelectedFolder = x.Disk.P("missing");
                    // A path that does not exist leaves the focus on the root instead of on a
                    // partly matched node.
                    Assert.Same(x.Root, x.Tree.FocusedNode);

                    x.Control.SelectedFolder = "";
                    // An empty path collapses the root.
                    Assert.False(x.Root.Expanded);
                }
            });
        }

        [Fact]
        public void FocusAndEnterReportThePathAndATimeoutReportsOnlyTheLast()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode root = x.Go();
                    // Go focuses the disk folder, and focusing a node reports its path, so the
                    // last reported path is the disk root.
                    Assert.Equal(x.Disk.Root, x.Paths.Last());
                    x.Paths.Clear();
                    Ui.Key(x.Tree, Keys.Return);
                    // Enter reports the focused path once more, even though the focus did not
                    // change.
                    Assert.Equal(new[] { x.Disk.Root }, x.Paths);

                    x.Paths.Clear();
                    // With a 200 ms timeout, a focus change is reported only after the focus has
                    // stayed put for that long.
                    x.Control.SelectTimeout = 200;
                    foreach (string name in new[] { "alpha", "beta", "b.txt" })
                        x.Tree.FocusedNode = Ui.Child(root, name);
                    // Three focus changes in a row report nothing right away.
                    Assert.Empty(x.Paths);
                    Ui.Wait(600);
                    // After waiting 600 ms, three times the timeout, only the last focused node,
                    // b.txt, has been reported; the earlier two were dropped.
                    Assert.Equal(new[] { x.Disk.P("b.txt") }, x.Paths);
                }
            });
        }

        [Fact]
        public void RefreshRereadsTheFocusedFolderAndKeepsExpandedFolders()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode root = x.Go();
                    Ui.Child(root, "alpha").Expanded = true;
                    // Refresh rereads the focused node's folder, so focusing the root makes the
                    // refresh below cover the disk folder.
                    x.Tree.FocusedNode = root;
                    File.WriteAllText(x.Disk.P("new.txt"), "");
                    File.Delete(x.Disk.P("b.txt"));
                    x.Control.barItem_RefreshTree.PerformClick();
                    // The new file appears and the deleted b.txt is gone, while the names stay in
                    // folder-then-file name order.
                    Assert.Equal(new[] { "alpha", "beta", "mail.eml", "mail.msg", "new.txt" }, Ui.Texts(root));
                    // Rereading the children keeps the expanded state of a folder that still
                    // exists.
                    Assert.True(Ui.Child(root, "alpha").Expanded);

                    File.WriteAllText(x.Disk.P("f5.txt"), "");
                    // F5 in the tree does the same as the refresh bar item.
                    Ui.Key(x.Tree, Keys.F5);
                    Assert.Contains("f5.txt", Ui.Texts(root));
                }
            });
        }

        [Fact]
        public void OpenInExplorerHandsTheFolderToTheFileManager()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode alpha = x.Go("alpha");
                    // Link 1 is Open in Explorer, following the link order given on the
                    // right-click test.
                    x.Control.Menu.ItemLinks[1].Item.PerformClick(); // Open in Explorer
                    // The test expects exactly one launch, carrying the focused folder's path.
                    Assert.Equal(new[] { x.Disk.P("alpha") }, Ui.Opened(1));

                    x.Tree.FocusedNode = Ui.Child(alpha, "a.txt");
                    x.Control.Menu.ItemLinks[1].Item.PerformClick();
                    Ui.Wait(300);
                    // For a file the link launches nothing; the 300 ms wait gives a late launch
                    // time to show up before the empty check.
                    Assert.Empty(Ui.Opened(0));
                }
            });
        }

        [Fact]
        public void OpenHandsTheSelectedFilesToTheirPrograms()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode root = x.Go();
                    x.Tree.FocusedNode = Ui.Child(root, "b.txt");
                    x.Control.barItem_OpenFile.PerformClick();
                    // With a single file focused, Open launches that file.
                    Assert.Equal(new[] { x.Disk.P("b.txt") }, Ui.Opened(1));

                    foreach (string name in new[] { "b.txt", "beta", "mail.eml" })
                        Ui.Child(root, name).Selected = true;
                    x.Control.barItem_OpenFile.PerformClick();
                    // Of a mixed selection, only the files are launched and the folder beta is
                    // skipped. The order of the launches is not fixed, so the result is sorted
                    // before it is compared.
                    Assert.Equal(new[] { x.Disk.P("b.txt"), x.Disk.P("mail.eml") }, Ui.Opened(2).OrderBy(p => p));
                }
            });
        }

        [Fact]
        public void PropertiesShowTheFolderDetails()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    x.Go("alpha");
                    // Link 2 is Properties; MessageBoxText returns the text of the message box
                    // that the click shows.
                    string text = Ui.MessageBoxText(() => x.Control.Menu.ItemLinks[2].Item.PerformClick());
                    Assert.Contains("Path: " + x.Disk.P("alpha"), text);
                    Assert.Contains("Type: folder", text);
                    // alpha holds inner and a.txt, so both a folder and a file count as entries.
                    Assert.Contains("Entries: 2", text);

                    x.Tree.FocusedNode = Ui.Child(x.Tree.FocusedNode, "a.txt");
                    // For a file, Properties shows no message box at all, so the captured text is
                    // null.
                    Assert.Null(Ui.MessageBoxText(() => x.Control.Menu.ItemLinks[2].Item.PerformClick()));
                }
            });
        }

        [Fact]
        public void NewEmailGetsTheSelectedExistingFiles()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    string[] files = null;
                    x.Control.NewMailFromFiles += (s, e) => files = e.Paths;
                    TreeListNode root = x.Go();
                    // The first click starts the selection with b.txt; the next two clicks, passed
                    // true, add mail.eml and alpha to it.
                    Ui.Click(Ui.Child(root, "b.txt"), false);
                    Ui.Click(Ui.Child(root, "mail.eml"), true);
                    Ui.Click(Ui.Child(root, "alpha"), true);
                    x.Control.barItem_NewEmail.PerformClick();
                    // The folder alpha is left out of the mail's paths, and the files stay in the
                    // order they were selected.
                    Assert.Equal(new[] { x.Disk.P("b.txt"), x.Disk.P("mail.eml") }, files);
                }
            });
        }

        [Fact]
        public void BookmarksAreAddedShownByTheToggleAndRemoved()
        {
            // Both the sync and the async tree must handle bookmarks the same way.
            Bookmarks<FolderTreeControl>();
            Bookmarks<FolderTreeControlAsync>();
        }

        private static void Bookmarks<T>() where T : FolderTreeControlBase, new()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<T>())
                {
                    FolderTreeControlBase folders = x.Control.FolderTree;
                    folders.BookmarksList = new List<DirectoryInfo>();
                    // The control only raises AddedToBookmarks; this handler keeps the bookmark
                    // list itself and rebuilds the bookmarks tree from it.
                    x.Control.AddedToBookmarks += (s, e) =>
                    {
                        folders.BookmarksList.AddRange(e.Paths.Select(p => new DirectoryInfo(p)));
                        folders.InitializeBookmarksTree();
                    };
                    string[] removed = null;
                    x.Control.RemovedFromBookmarks += (s, e) => removed = e.Paths;

                    x.Go("alpha");
                    x.Control.barItem_AddToBookmarks.PerformClick();
                    TreeListNode bookmark = (TreeListNode)folders.TreeBookMarks.TreeList.Nodes.Cast<TreeListNode>().Single();
                    Assert.Equal("alpha", bookmark.Text);
                    // Waits until the bookmark node has loaded its children, because the async
                    // tree fills them in on a worker.
                    Ui.Pump(() => Ui.Texts(bookmark).Contains("inner"), "the bookmark's folders");
                    x.Control.barItem_FavoritesTogButton.PerformClick();
                    // The toggle swaps the trees: the bookmarks tree is shown and the folder tree
                    // is hidden.
                    Assert.True(folders.Bookmarks && folders.TreeBookMarks.Visible && !folders.Tree.Visible);
                    // The folder tree drills to a path while the bookmarks tree is shown, and keeps its nodes to itself.
                    string[] children = Ui.Texts(bookmark);
                    x.Control.SelectedFolder = x.Disk.P("beta");
                    // The hidden folder tree still follows SelectedFolder, and its focused node
                    // now resolves to beta.
                    Assert.Equal(x.Disk.P("beta"), folders.GetNodePath(folders.Tree.TreeList.FocusedNode));
                    // The bookmarks tree keeps the same node instance; it is not rebuilt by the
                    // drill.
                    Assert.Same(bookmark, folders.TreeBookMarks.TreeList.Nodes.Cast<TreeListNode>().Single());
                    Assert.Equal(children, Ui.Texts(bookmark));

                    folders.TreeBookMarks.TreeList.FocusedNode = bookmark;
                    x.Control.barItem_RemoveFromBookmarks.PerformClick();
                    // Remove reports the focused bookmark's path. No handler here removes it from
                    // BookmarksList, so the check is on the event only.
                    Assert.Equal(new[] { x.Disk.P("alpha") }, removed);

                    x.Control.barItem_FavoritesTogButton.PerformClick();
                    Assert.True(folders.Tree.Visible && !folders.TreeBookMarks.Visible);
                }
            });
        }

        /// <summary>
        /// Menu links: refresh, open in Explorer, properties, open file, new mail, add bookmark, remove bookmark.
        /// </summary>
        [Fact]
        public void RightClickShowsTheMenuItemsForFilesFoldersAndBookmarkRoots()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode root = x.Go();
                    Ui.Click(Ui.Child(root, "b.txt"), MouseButtons.Right);
                    // Right-clicking a node also focuses it, so SelectedFolder becomes the file's
                    // path.
                    Assert.Equal(x.Disk.P("b.txt"), x.Control.SelectedFolder);
                    Ui.Click(Ui.Child(root, "alpha"), MouseButtons.Right);
                    Ui.Child(root, "beta").Selected = true;
                    Ui.Child(root, "alpha").Selected = true;
                    Ui.Click(Ui.Child(root, "alpha"), MouseButtons.Right);
                    Ui.Child(root, "b.txt").Selected = true;
                    Ui.Click(Ui.Child(root, "alpha"), MouseButtons.Right);
                    // Each digit follows the link order in the summary, with 1 for a link the menu
                    // offers. For a lone file, 0001100 offers Open file and New mail; for one
                    // folder or two folders, 1110010 offers Refresh, Open in Explorer, Properties
                    // and Add bookmark. For a selection that mixes a file and a folder, the menu
                    // is recorded as cancel.
                    Assert.Equal(new[] { "0001100", "1110010", "1110010", "cancel" }, x.Menus);

                    x.Control.FolderTree.BookmarksList = new List<DirectoryInfo> { new DirectoryInfo(x.Disk.P("beta")) };
                    x.Control.FolderTree.InitializeBookmarksTree();
                    x.Control.barItem_FavoritesTogButton.PerformClick();
                    x.Menus.Clear();
                    Ui.Click((TreeListNode)x.Control.FolderTree.TreeBookMarks.TreeList.Nodes[0], MouseButtons.Right);
                    // A bookmark root offers Refresh, Open in Explorer and Properties plus Remove
                    // bookmark, in place of Add bookmark.
                    Assert.Equal(new[] { "1110001" }, x.Menus);
                }
            });
        }

        [Fact]
        public void MenuEnabledFalseOrAHandledShowPopupMenuSuppressesTheMenu()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode root = x.Go();
                    x.Control.MenuEnabled = false;
                    Ui.Click(Ui.Child(root, "alpha"), MouseButtons.Right);
                    // With MenuEnabled false, the right click still records an entry, as a
                    // cancelled menu.
                    Assert.Equal(new[] { "cancel" }, x.Menus);

                    x.Control.MenuEnabled = true;
                    x.Menus.Clear();
                    x.Control.FolderTree.ShowPopupMenu += (s, e) => e.Handled = true;
                    Ui.Click(Ui.Child(root, "alpha"), MouseButtons.Right);
                    // Setting Handled in ShowPopupMenu stops the menu before anything is recorded,
                    // not even cancel.
                    Assert.Empty(x.Menus);
                }
            });
        }

        [Fact]
        public void LeftClickPreviewsMailInTheMailPaneAndOtherFilesInTheHandlerPane()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode root = x.Go();
                    // The preview controls are placed in the right-hand panel of the
                    // SplitContainer that is the tree control's first child.
                    var panel = ((SplitContainer)x.Control.FolderTree.Controls[0]).Panel2;

                    Ui.Click(Ui.Child(root, "mail.eml"), MouseButtons.Left);
                    // A mail file is previewed by a MailPreview, whose first child holds the
                    // sender, the headers and the body as text.
                    string eml = panel.Controls.OfType<MailPreview>().Single().Controls[0].Text;
                    Assert.Contains("ann@example.org", eml);
                    Assert.Contains("Subject: Hello eml", eml);
                    Assert.Contains("The eml body.", eml);

                    Ui.Click(Ui.Child(root, "mail.msg"), MouseButtons.Left);
                    string msg = panel.Controls.OfType<MailPreview>().Single().Controls[0].Text;
                    // The msg preview must show two addresses, a sender and a recipient, alongside
                    // its subject and body.
                    Assert.Contains("carl@example.org", msg);
                    Assert.Contains("dora@example.org", msg);
                    Assert.Contains("Subject: Hello msg", msg);
                    Assert.Contains("The msg body.", msg);

                    Ui.Click(Ui.Child(root, "b.txt"), MouseButtons.Left);
                    // Other files go to the PreviewHandlerHost; its Open stores the path in Text,
                    // so Text equals the clicked file's path.
                    Assert.Equal(x.Disk.P("b.txt"), panel.Controls.OfType<PreviewHandlerHost>().Single().Text);
                }
            });
        }

        [Fact]
        public void ADropOnAFolderRaisesDragDroppedAndRefreshesIt()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode root = x.Go();
                    int drops = 0;
                    x.Control.DragDropped += (s, e) =>
                    {
                        drops++;
                        // The handler writes into SelectedFolder, so the drop must focus the
                        // target folder before it raises DragDropped.
                        File.WriteAllText(Path.Combine(x.Control.SelectedFolder, "dropped.txt"), "");
                    };
                    Action<TreeListNode, int> drop = (node, dy) =>
                    {
                        var p = x.Tree.PointToScreen(Ui.Center(node));
                        // dy moves the drop point below the node's center; 2000 pixels puts it
                        // past every node.
                        var e = new DragEventArgs(new DataObject("x"), 0, p.X, p.Y + dy, DragDropEffects.Copy, DragDropEffects.Copy);
                        // DragOver is raised before DragDrop with the same arguments, as in a real
                        // drag.
                        Ui.Raise(x.Tree, "OnDragOver", e);
                        Ui.Raise(x.Tree, "OnDragDrop", e);
                    };
                    drop(Ui.Child(root, "b.txt"), 0);
                    drop(Ui.Child(root, "b.txt"), 2000);
                    // Neither a file nor an empty spot takes a drop.
                    Assert.Equal(0, drops);

                    drop(Ui.Child(root, "beta"), 0);
                    Assert.Equal(1, drops);
                    // After the drop, beta is refreshed, so the file written by the handler shows
                    // up as beta's only child.
                    Assert.Equal(new[] { "dropped.txt" }, Ui.Texts(Ui.Child(root, "beta")));
                }
            });
        }

        [Fact]
        public void TheAsyncTreeLoadsOnWorkersAndCompletesAPendingPath()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControlAsync>())
                {
                    // The async tree loads the Desktop's children on a worker, so the test pumps
                    // messages until Computer appears.
                    Ui.Pump(() => x.Root.Nodes.Any(n => n.Text == "Computer"), "the desktop's folders");
                    x.Control.SelectedFolder = x.Disk.Root;
                    // The setter returns before the path is loaded, so SelectedFolder does not yet
                    // read as the new path.
                    Assert.NotEqual(x.Disk.Root, x.Control.SelectedFolder);
                    // The pending path is completed once the workers have loaded the nodes along
                    // it.
                    Ui.Pump(() => x.Control.SelectedFolder == x.Disk.Root, "the pending path");
                    Assert.False(x.Control.FolderTree.Tree.IsUpdateLocked);

                    // The async tree lists folders only, so b.txt and the mail files never appear.
                    Ui.Pump(() => Ui.Texts(x.Tree.FocusedNode).SequenceEqual(new[] { "alpha", "beta" }), "the folders only");
                    TreeListNode alpha = Ui.Child(x.Tree.FocusedNode, "alpha");
                    alpha.Expanded = true;
                    // Expanding an unloaded folder first shows a Loading... child, which is
                    // replaced once the worker returns.
                    Assert.Equal(new[] { "Loading..." }, Ui.Texts(alpha));
                    Ui.Pump(() => Ui.Texts(alpha).SequenceEqual(new[] { "inner" }), "the placeholder to go");

                    x.Tree.FocusedNode = alpha;
                    x.Control.FolderTree.RefreshFocusedTree();
                    // Disposing the tree right after a refresh starts must stop the worker's
                    // result from being applied.
                    x.Control.FolderTree.Dispose();
                    Ui.Wait(300);
                    // 300 ms later the placeholder is still there, so the late result was dropped,
                    // not added to the disposed tree.
                    Assert.Equal(new[] { "Loading..." }, Ui.Texts(alpha));
                }
            });
        }

        [Fact]
        public void HostItemsJoinMenuAndToolbarAndCaptionsAreLocalized()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    var item = new BarButtonItem { Caption = "Mine" };
                    int clicks = 0;
                    item.ItemClick += (s, e) => clicks++;
                    // The item is inserted at menu link 0 and at toolbar position 1.
                    x.Control.AddBarItem(item, 0, 1);
                    ToolStrip bar = x.Control.Controls.OfType<BarDockControl>().SelectMany(d => d.Controls.OfType<ToolStrip>()).Single(s => s.Visible);
                    // The toolbar holds Refresh, Properties, Open in Explorer and Favorites, and
                    // the new item sits right after Refresh.
                    Assert.Equal(new[] { "Refresh", "Mine", "Properties", "Open in Explorer", "Favorites" }, bar.Items.Cast<ToolStripItem>().Select(i => i.Text));
                    Assert.Same(item, x.Control.Menu.ItemLinks[0].Item);
                    // The insert at link 0 shifts the built-in links by one, so New mail moves
                    // from link 4 to link 5.
                    Assert.Equal(Localizer.CtrlFolderTree_NewEmail, x.Control.Menu.ItemLinks[5].Item.Caption);
                    // Clicking the toolbar copy raises the item's own ItemClick, so the toolbar
                    // and the menu share one item.
                    bar.Items[1].PerformClick();
                    Assert.Equal(1, clicks);

                    x.Control.ToolBarEnabled = false;
                    // ToolBarEnabled false hides the toolbar, which was found earlier as the one
                    // visible ToolStrip.
                    Assert.False(bar.Visible);
                }
            });
        }
    }
}
