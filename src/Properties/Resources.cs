using System.Drawing;

namespace Zaltenor.Forms.Properties
{
	/// <summary>
	/// The toolbar glyphs. The art is missing, so each is a blank 16x16 placeholder.
	/// </summary>
	internal static class Resources
	{
		internal static Bitmap RefreshFolder16x16 { get { return new Bitmap(16, 16); } }
		internal static Bitmap bookmarks { get { return new Bitmap(16, 16); } }
		internal static Bitmap Properties16x16 { get { return new Bitmap(16, 16); } }
		internal static Bitmap OpenInExplorer16x16 { get { return new Bitmap(16, 16); } }
	}
}
