/*
 * Tests of TreeControl's behaviour, each run on the shared UI thread through Ui.Run inside a fresh
 * Explorer hosting a FolderTreeControl over a temporary folder tree. Every test subscribes to
 * events on x.Control.FolderTree.Tree, navigates with Go, then drives the tree with real X-server
 * clicks, key-up events or protected mouse handlers raised by reflection, and asserts on the event
 * arguments the tree reports. Because Explorer builds a new form and a new folder tree for each
 * test, no state carries over between tests.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace Zaltenor.Forms.Tests
{
    /// <summary>
    /// What TreeControl does, driven through the folder tree that FolderTreeControl holds.
    /// </summary>
    public class TreeControlTests
    {
        /// <summary>
        /// Enter and a double click on the same file each raise ItemBrowsed once with that file
        /// alone, while Enter on the virtual Computer node raises nothing.
        /// </summary>
        [Fact]
        public void DoubleClickOrEnterBrowsesOnlyBrowsableNodes()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    var browsed = new List<TreeListNode[]>();
                    // Every raise is kept, so the list's count shows how many times ItemBrowsed
                    // fired, not only what the last raise carried.
                    x.Control.FolderTree.Tree.ItemBrowsed += (s, e) => browsed.Add(e.Nodes);
                    TreeListNode root = x.Go();
                    TreeListNode file = Ui.Child(root, "b.txt");
                    // A plain left click through the X server, without Ctrl, makes b.txt the
                    // focused and only selected node before the key is sent.
                    Ui.Click(file, false);
                    Ui.Key(x.Tree, Keys.Return);
                    // Single().Single() checks both that there was exactly one raise and that it
                    // carried exactly one node.
                    Assert.Same(file, browsed.Single().Single());
                    Point p = Ui.Center(file);
                    // Two clicks at the node's centre, raised on the protected handler so that no
                    // X-server timing is involved.
                    Ui.Raise(x.Tree, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, p.X, p.Y, 0));
                    Assert.Same(file, browsed[1].Single());

                    Ui.Click(x.Root.Nodes[0], false); // Computer: a virtual folder
                    Ui.Key(x.Tree, Keys.Return);
                    // The count stays at 2, so Enter on Computer added no third raise.
                    Assert.Equal(2, browsed.Count);
                }
            });
        }

        /// <summary>
        /// Delete reports the selected nodes with any of them that lie under another selected node
        /// dropped.
        /// </summary>
        [Fact]
        public void DeleteReportsTheSelectionLessNodesUnderASelectedNode()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode[] deleted = null;
                    x.Control.FolderTree.Tree.ItemDelete += (s, e) => deleted = e.Nodes;
                    TreeListNode alpha = x.Go("alpha");
                    TreeListNode root = alpha.ParentNode;
                    TreeListNode file = Ui.Child(alpha, "a.txt");
                    Ui.Click(file, false);
                    Ui.Key(x.Tree, Keys.Delete);
                    // With only a.txt selected, the report is that single file.
                    Assert.Equal(new[] { file }, deleted);

                    // Ctrl-clicks add alpha and beta while a.txt stays selected, so the selection
                    // is {a.txt, alpha, beta}; a.txt lies under alpha and is left out, giving
                    // {alpha, beta}.
                    Ui.Click(alpha, true);
                    Ui.Click(Ui.Child(root, "beta"), true);
                    Ui.Key(x.Tree, Keys.Delete);
                    Assert.Equal(new[] { alpha, Ui.Child(root, "beta") }, deleted);
                }
            });
        }

        [Fact]
        public void RenameReportsTheTypedTextAndARejectedEditKeepsTheOldName()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    bool accept = false;
                    string value = null;
                    // The handler records the typed text, and the captured accept flag decides
                    // whether the edit is kept.
                    x.Control.FolderTree.Tree.EndEditing += (s, e) =>
                    {
                        value = e.Value;
                        e.Accept = accept;
                    };
                    TreeListNode alpha = x.Go("alpha");
                    TreeListNode file = Ui.Child(alpha, "a.txt");
                    x.Tree.FocusedNode = file;
                    // F2 opens an in-place editor, which the test finds as the tree's only TextBox
                    // child.
                    Ui.Key(x.Tree, Keys.F2);
                    x.Tree.Controls.OfType<TextBox>().Single().Text = "renamed.txt";
                    file.EndEdit(false);
                    Assert.Equal("renamed.txt", value);
                    // With accept false the edit is rejected, so the node keeps its old text even
                    // though the typed value was reported.
                    Assert.Equal("a.txt", file.Text);

                    accept = true;
                    // The paths recorded so far are dropped, so the assert below sees only what
                    // the accepted rename causes.
                    x.Paths.Clear();
                    // file is still focused, so this reopens the editor on the same node without a
                    // key press.
                    x.Control.FolderTree.Tree.BeginEditNode();
                    x.Tree.Controls.OfType<TextBox>().Single().Text = "other.txt";
                    file.EndEdit(false);
                    Assert.Equal("other.txt", value);
                    // An accepted edit reports alpha, the parent folder, exactly once through
                    // PathSelected.
                    Assert.Equal(new[] { x.Disk.P("alpha") }, x.Paths);
                    // The old node has left the tree because alpha's children were rebuilt.
                    // Nothing renames the file on disk, so the rebuilt list still reads inner then
                    // a.txt.
                    Assert.Null(file.TreeList);
                    Assert.Equal(new[] { "inner", "a.txt" }, Ui.Texts(alpha));
                }
            });
        }

        /// <summary>
        /// A one-pixel move does not start a drag. Moves of 20 and 40 pixels start exactly one
        /// drag, not one per move, carrying the pressed node and the selection.
        /// </summary>
        [Fact]
        public void DraggingPastTheDragDistanceStartsDraggingWithTheUniqueSelection()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    var drags = new List<TreeDraggingEventArgs>();
                    x.Control.FolderTree.Tree.StartDragging += (s, e) => drags.Add(e);
                    TreeListNode alpha = x.Go("alpha");
                    TreeListNode file = Ui.Child(alpha, "a.txt");
                    Point p = Ui.Center(file);
                    // The press and the moves go straight to the protected handlers, so the
                    // distance is exact and no real pointer moves.
                    Ui.Raise(x.Tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                    Ui.Raise(x.Tree, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y + 1, 0));
                    Assert.Empty(drags);
                    Ui.Raise(x.Tree, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y + 20, 0));
                    Ui.Raise(x.Tree, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y + 40, 0));
                    // HitInfo.Node is the node under the press, and Nodes holds the selection that
                    // the press left.
                    Assert.Same(file, drags.Single().HitInfo.Node);
                    Assert.Equal(new[] { file }, drags.Single().Nodes);
                }
            });
        }

        [Fact]
        public void RightClickAndTheAppsKeyRaiseShowPopupMenuAndEscapeClearsTheSelection()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode root = x.Go();
                    Ui.Key(x.Tree, Keys.Apps); // with no subscriber, nothing happens
                    var popups = new List<TreePopupMenuEventArgs>();
                    x.Control.FolderTree.Tree.ShowPopupMenu += (s, e) => popups.Add(e);
                    TreeListNode file = Ui.Child(root, "b.txt");
                    // A right click raises ShowPopupMenu with the clicked node as HitNode, an
                    // empty Selection, and moves the focus to that node.
                    Ui.Click(file, MouseButtons.Right);
                    Assert.Same(file, popups[0].HitNode);
                    Assert.Empty(popups[0].Selection);
                    Assert.Same(file, x.Tree.FocusedNode);

                    Ui.Key(x.Tree, Keys.Apps);
                    Rectangle row = x.Tree.ViewInfo.RowsInfo[file].Bounds;
                    // The Apps key places the menu at the centre of the focused row. For example,
                    // a row at (0, 20) that is 480 wide and 18 high gives (240, 29).
                    Assert.Equal(new Point(row.X + row.Width / 2, row.Y + row.Height / 2), popups[1].Point);

                    // Setting Selected directly builds a two-node selection, which Escape must
                    // empty.
                    Ui.Child(root, "alpha").Selected = true;
                    file.Selected = true;
                    Ui.Key(x.Tree, Keys.Escape);
                    Assert.Equal(0, x.Tree.Selection.Count);
                }
            });
        }

        [Fact]
        public void TheExpandModelWalksExpandedNodesAndIsReplayedOnAFreshTree()
        {
            Ui.Run(() =>
            {
                using (var x = new Explorer<FolderTreeControl>())
                {
                    TreeListNode root = x.Go();
                    Ui.Child(root, "alpha").Expanded = true;
                    // The expected string fixes the exact walk CalcExpandModel makes over root
                    // when only alpha is expanded.
                    string model = TreeControl.CalcExpandModel(root);
                    Assert.Equal("DDNUNNNNU", model);

                    x.Tree.FocusedNode = root;
                    // Refreshing with root focused rebuilds it, yet alpha comes back expanded and
                    // the model is unchanged, so the saved model was replayed.
                    x.Control.FolderTree.RefreshFocusedTree();
                    Assert.True(Ui.Child(root, "alpha").Expanded);
                    Assert.Equal(model, TreeControl.CalcExpandModel(root));
                    // No assert follows: this only shows that applying a model to beta, an empty
                    // folder, does not throw.
                    TreeControl.ApplyExpandModel(Ui.Child(root, "beta"), "DDD");
                }
            });
        }
    }
}
