using System;
using System.Drawing;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace Zaltenor.Forms
{
	public class PathSelectArgs : EventArgs
	{
		public PathSelectArgs(string path) { Path = path; }
		public string Path { get; }
	}

	public class PathsSelectArgs : EventArgs
	{
		public PathsSelectArgs(string[] paths) { Paths = paths; }
		public string[] Paths { get; }
	}

	public class PopupMenuEventArgs : EventArgs
	{
		public PopupMenuEventArgs(Point location) { Location = location; }
		public Point Location { get; }
		/// <summary>
		/// Set by a handler that shows its own menu, so the default one is not shown.
		/// </summary>
		public bool Handled { get; set; }
	}

	public class PrepareExtraNodesArgs : EventArgs
	{
		public PrepareExtraNodesArgs(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; }
	}

	public class TreeNodeEventArgs : EventArgs
	{
		public TreeNodeEventArgs(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; }
		/// <summary>
		/// Whether a handler may load the node's children in the background.
		/// </summary>
		public bool Async { get; set; } = true;
	}

	public class EditNodeEventArgs : EventArgs
	{
		public EditNodeEventArgs(TreeListNode node, string text)
		{
			Node = node;
			Value = text;
		}

		public TreeListNode Node { get; }
		public string Value { get; set; }
		/// <summary>
		/// A handler rejects the edit by setting it false.
		/// </summary>
		public bool Accept { get; set; } = true;
	}

	public class TreeSelectionEventArgs : EventArgs
	{
		public TreeSelectionEventArgs(TreeListNode[] nodes) { Nodes = nodes; }
		public TreeListNode[] Nodes { get; }
	}

	public class TreePopupMenuEventArgs : EventArgs
	{
		public TreePopupMenuEventArgs(TreeListNode hitNode, TreeListNode[] selection, Point point)
		{
			HitNode = hitNode;
			Selection = selection;
			Point = point;
		}

		public TreeListNode HitNode { get; }
		public TreeListNode[] Selection { get; }
		public Point Point { get; }
	}

	public class TreeDraggingEventArgs : EventArgs
	{
		public TreeDraggingEventArgs(TreeListHitInfo hitInfo, TreeListNode[] nodes)
		{
			HitInfo = hitInfo;
			Nodes = nodes;
		}

		public TreeListHitInfo HitInfo { get; }
		public TreeListNode[] Nodes { get; }
	}
}
