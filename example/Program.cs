using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Zaltenor.Forms;

namespace Example
{
	/// <summary>
	/// Hosts the explorer control in a form: Example.exe [--async] [folder]
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			bool async = Array.IndexOf(args, "--async") >= 0;
			string folder = Array.Find(args, a => a != "--async");
			Form form = new Form { Text = "Zaltenor.Forms example", Width = 500, Height = 700 };
			if (async)
				form.Controls.Add(KeepBookmarks(Host(new BaseExplorerTreeControl<FolderTreeControlAsync>(), folder)));
			else
				form.Controls.Add(KeepBookmarks(Host(new BaseExplorerTreeControl<FolderTreeControl>(), folder)));
			Application.Run(form);
		}

		static BaseExplorerTreeControl<T> Host<T>(BaseExplorerTreeControl<T> explorer, string folder) where T : FolderTreeControlBase, new()
		{
			explorer.Dock = DockStyle.Fill;
			explorer.PathSelected += (s, e) => Console.WriteLine("PathSelected " + e.Path);
			explorer.NewMailFromFiles += (s, e) => Print("NewMailFromFiles", e.Paths);
			explorer.DragDropped += (s, e) => Console.WriteLine("DragDropped " + explorer.SelectedFolder);
			if (folder != null)
				explorer.HandleCreated += (s, e) => explorer.BeginInvoke((Action)(() => explorer.SelectedFolder = folder));
			return explorer;
		}

		/// <summary>
		/// The host keeps the bookmarks list and rebuilds the bookmarks tree when it changes.
		/// </summary>
		static BaseExplorerTreeControl<T> KeepBookmarks<T>(BaseExplorerTreeControl<T> explorer) where T : FolderTreeControlBase, new()
		{
			FolderTreeControlBase tree = explorer.FolderTree;
			tree.BookmarksList = new List<DirectoryInfo>();
			tree.InitializeBookmarksTree();
			explorer.AddedToBookmarks += (s, e) =>
			{
				Print("AddedToBookmarks", e.Paths);
				foreach (string path in e.Paths ?? new string[0])
					tree.BookmarksList.Add(new DirectoryInfo(path));
				tree.InitializeBookmarksTree();
			};
			explorer.RemovedFromBookmarks += (s, e) =>
			{
				Print("RemovedFromBookmarks", e.Paths);
				foreach (string path in e.Paths ?? new string[0])
					tree.BookmarksList.RemoveAll(d => d.FullName == new DirectoryInfo(path).FullName);
				tree.InitializeBookmarksTree();
			};
			return explorer;
		}

		static void Print(string name, string[] paths)
		{
			Console.WriteLine(name + " " + string.Join(" ", paths ?? new string[0]));
		}
	}
}
