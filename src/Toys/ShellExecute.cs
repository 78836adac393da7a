using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Zaltenor.Toys
{
	/// <summary>
	/// Hands files and folders to the desktop: the shell on Windows, xdg-open elsewhere.
	/// </summary>
	public static class ShellExecute
	{
		private static bool IsWindows
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		/// <summary>
		/// Opens a file in its default program, or a folder in the file manager.
		/// </summary>
		public static void Open(string path)
		{
			if (IsWindows)
				Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
			else
				Process.Start(new ProcessStartInfo("xdg-open", "\"" + path.Replace("\"", "\\\"") + "\"") { UseShellExecute = false });
		}

		/// <summary>
		/// Shows the path's properties: the shell's Properties sheet on Windows, elsewhere a message
		/// box with what the file system says of the path.
		/// </summary>
		public static void OpenProperties(string path)
		{
			if (IsWindows)
			{
				SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
				info.cbSize = Marshal.SizeOf(info);
				info.lpVerb = "properties";
				info.lpFile = path;
				info.nShow = 1; // SW_SHOWNORMAL
				info.fMask = 0x0000000C; // SEE_MASK_INVOKEIDLIST
				if (!ShellExecuteEx(ref info))
					throw new System.ComponentModel.Win32Exception();
				return;
			}

			StringBuilder text = new StringBuilder();
			FileSystemInfo entry = Directory.Exists(path) ? (FileSystemInfo)new DirectoryInfo(path) : new FileInfo(path);
			text.AppendLine("Path: " + entry.FullName);
			if (entry is DirectoryInfo)
			{
				text.AppendLine("Type: folder");
				text.AppendLine("Entries: " + ((DirectoryInfo)entry).GetFileSystemInfos().Length);
			}
			else
			{
				text.AppendLine("Type: file");
				text.AppendLine("Size: " + ((FileInfo)entry).Length + " bytes");
			}
			text.AppendLine("Created: " + entry.CreationTime);
			text.AppendLine("Modified: " + entry.LastWriteTime);
			MessageBox.Show(text.ToString(), "Properties");
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct SHELLEXECUTEINFO
		{
			public int cbSize;
			public uint fMask;
			public IntPtr hwnd;
			public string lpVerb;
			public string lpFile;
			public string lpParameters;
			public string lpDirectory;
			public int nShow;
			public IntPtr hInstApp;
			public IntPtr lpIDList;
			public string lpClass;
			public IntPtr hkeyClass;
			public uint dwHotKey;
			public IntPtr hIcon;
			public IntPtr hProcess;
		}

		[DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);
	}
}
