using System.Drawing;

namespace Zaltenor.Toys
{
	public static class ImageHelper
	{
		public static Image ConvertIconToImage(Icon icon)
		{
			return icon.ToBitmap();
		}
	}
}
