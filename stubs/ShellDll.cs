// Stand-in for ShellDll, a library over the Windows shell namespace (no package registry serves it, and
// the Windows shell is not here): the same namespace of items over the real file system. The Desktop
// folder is the root; its first sub-folder is a virtual "Computer" folder holding the file-system roots.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;

namespace ShellDll
{
    public class ShellBrowser
    {
        public ShellBrowser()
        {
            DesktopItem = new ShellItem(this, null, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Desktop", true);
        }

        public ShellItem DesktopItem { get; }
    }

    public class ShellItem
    {
        /// <summary>The parse name of the virtual Computer folder.</summary>
        public const string ComputerPath = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";

        public delegate void LogCallback(string message);

        public class ExpandResult
        {
            public List<ShellItem> subFolders = new List<ShellItem>();
            public bool foldersExpanded;
            public List<ShellItem> subFiles = new List<ShellItem>();
            public bool filesExpanded;
            public bool expandReturnResult;
        }

        public List<ShellItem> _subFolders = new List<ShellItem>();
        public bool _foldersExpanded;
        public List<ShellItem> _subFiles = new List<ShellItem>();
        public bool _filesExpanded;

        internal ShellItem(ShellBrowser browser, ShellItem parentItem, string path, string text, bool isFolder)
        {
            Browser = browser;
            ParentItem = parentItem;
            Path = path;
            Text = text;
            IsFolder = isFolder;
        }

        public ShellItem(ShellBrowser browser, ShellItem parentItem, DirectoryInfo directory, LogCallback log)
            : this(browser, parentItem, directory.FullName, directory.Name, true)
        {
            log?.Invoke("Shell item for " + directory.FullName);
        }

        public ShellBrowser Browser { get; }
        public ShellItem ParentItem { get; }
        public string Path { get; }
        public string Text { get; }
        public bool IsFolder { get; }
        public List<ShellItem> SubFolders => _subFolders;
        public List<ShellItem> SubFiles => _subFiles;
        public int ImageIndex => IsFolder ? ShellImageList.FolderIndex : ShellImageList.FileIndex;
        public int SelectedImageIndex => IsFolder ? ShellImageList.OpenFolderIndex : ShellImageList.FileIndex;

        /// <summary>A folder holding any entry; the Desktop and Computer always hold some.</summary>
        public bool IsExpandable
        {
            get
            {
                if (!IsFolder)
                    return false;
                if (Path == ComputerPath || this == Browser.DesktopItem)
                    return true;
                try
                {
                    using (IEnumerator<string> entries = Directory.EnumerateFileSystemEntries(Path).GetEnumerator())
                        return entries.MoveNext();
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        /// <summary>Lists the children not listed yet and keeps them; false when they could not be read.</summary>
        public bool Expand(bool files, bool folders, IntPtr hwnd, LogCallback log)
        {
            bool needFolders = folders && !_foldersExpanded;
            bool needFiles = files && !_filesExpanded;
            if (!needFolders && !needFiles)
                return true;

            ExpandResult result = doExpand(this, needFiles, needFolders, hwnd, log, null);
            if (needFolders)
            {
                _subFolders = result.subFolders;
                _foldersExpanded = result.foldersExpanded;
            }
            if (needFiles)
            {
                _subFiles = result.subFiles;
                _filesExpanded = result.filesExpanded;
            }
            return result.expandReturnResult;
        }

        /// <summary>Reads the children again.</summary>
        public void Update(bool files, bool folders)
        {
            if (files)
                _filesExpanded = false;
            if (folders)
                _foldersExpanded = false;
            Expand(files, folders, IntPtr.Zero, null);
        }

        /// <summary>Lists the item's children into a new result, leaving the item as it is; stops when cancelEvent is set.</summary>
        public static ExpandResult doExpand(ShellItem item, bool files, bool folders, IntPtr hwnd, LogCallback log, WaitHandle cancelEvent)
        {
            ExpandResult result = new ExpandResult();
            try
            {
                if (folders)
                {
                    if (item == item.Browser.DesktopItem)
                        result.subFolders.Add(new ShellItem(item.Browser, item, ComputerPath, "Computer", true));
                    if (item.Path == ComputerPath)
                    {
                        foreach (string drive in Directory.GetLogicalDrives())
                            result.subFolders.Add(new ShellItem(item.Browser, item, drive, drive, true));
                    }
                    else if (!_List(item, Directory.Exists(item.Path) ? Directory.GetDirectories(item.Path) : new string[0], true, result.subFolders, cancelEvent))
                        return result;
                    result.foldersExpanded = true;
                }
                if (files && item.Path != ComputerPath)
                {
                    if (!_List(item, Directory.Exists(item.Path) ? Directory.GetFiles(item.Path) : new string[0], false, result.subFiles, cancelEvent))
                        return result;
                    result.filesExpanded = true;
                }
                result.expandReturnResult = true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                log?.Invoke(string.Format("Cannot list {0}: {1}", item.Path, ex.Message));
                result = new ExpandResult();
            }
            return result;
        }

        private static bool _List(ShellItem parent, string[] paths, bool folders, List<ShellItem> into, WaitHandle cancelEvent)
        {
            Array.Sort(paths, StringComparer.OrdinalIgnoreCase);
            foreach (string path in paths)
            {
                if (cancelEvent != null && cancelEvent.WaitOne(0, false))
                    return false;
                into.Add(new ShellItem(parent.Browser, parent, path, System.IO.Path.GetFileName(path), folders));
            }
            return true;
        }
    }

    /// <summary>The shell's icons: blank placeholders, one for each index that ShellItem gives.</summary>
    public static class ShellImageList
    {
        public const int FolderIndex = 0;
        public const int OpenFolderIndex = 1;
        public const int FileIndex = 2;

        private static readonly Dictionary<int, Icon> _icons = new Dictionary<int, Icon>();

        public static Icon GetIcon(int index, bool small)
        {
            int key = small ? index : -1 - index;
            lock (_icons)
            {
                if (!_icons.TryGetValue(key, out Icon icon))
                {
                    int size = small ? 16 : 32;
                    using (Bitmap blank = new Bitmap(size, size))
                        _icons[key] = icon = Icon.FromHandle(blank.GetHicon());
                }
                return icon;
            }
        }
    }
}
