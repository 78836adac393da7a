namespace Zaltenor.Forms
{
	/// <summary>
	/// The captions of the library's controls.
	/// </summary>
	public static class Localizer
	{
		public static string CtrlFolderTree_RefreshTree { get { return "Refresh"; } }
		public static string CtrlFolderTree_OpenInExplorer { get { return "Open in Explorer"; } }
		public static string CtrlFolderTree_FolderProperties { get { return "Properties"; } }
		public static string CtrlFolderTree_Favorites { get { return "Favorites"; } }
		public static string CtrlFolderTree_OpenFile { get { return "Open"; } }
		public static string CtrlFolderTree_NewEmail { get { return "New e-mail"; } }
		public static string CtrlFolderTree_AddToBookmarks { get { return "Add to bookmarks"; } }
		public static string CtrlFolderTree_RemoveFromBookmarks { get { return "Remove from bookmarks"; } }
	}
}
