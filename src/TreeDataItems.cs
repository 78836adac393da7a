using System;
using System.IO;
using ShellDll;

namespace Zaltenor.Forms
{
	/// <summary>
	/// The data behind a tree node.
	/// </summary>
	public interface ITreeDataItem
	{
		string Name { get; }
		bool IsFolder { get; }
		bool IsBrowsable { get; }
	}

	public interface IFolderTreeNodeItem : ITreeDataItem
	{
		string Path { get; }
	}

	/// <summary>
	/// A node for a shell item: a folder, a file or a virtual folder such as Computer.
	/// </summary>
	public class NodeItem : IFolderTreeNodeItem
	{
		public NodeItem(ShellItem shellItem)
		{
			ShellItem = shellItem;
		}

		public ShellItem ShellItem { get; }
		public string Name { get { return ShellItem.Text; } }
		public string Path { get { return ShellItem.Path; } }
		public bool IsFolder { get { return ShellItem.IsFolder; } }

		/// <summary>
		/// A real file-system file or folder.
		/// </summary>
		public bool IsBrowsable
		{
			get { return IsFolder ? Directory.Exists(Path) : File.Exists(Path); }
		}
	}

	/// <summary>
	/// The placeholder shown under a folder while its children load in the background.
	/// </summary>
	public class FakeNodeItem : IFolderTreeNodeItem
	{
		public string Name { get { return "Loading..."; } }
		public string Path { get { return string.Empty; } }
		public bool IsFolder { get { return false; } }
		public bool IsBrowsable { get { return false; } }
	}
}
