// Stand-in for DevExpress XtraEditors and Utils (a commercial WinForms suite that no package registry
// serves): the split container, the repository items and the image collection, on plain Windows Forms,
// holding only the members that Zaltenor.Forms calls.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    /// <summary>Horizontal true puts Panel1 left of Panel2; false puts Panel1 above Panel2.</summary>
    public class SplitContainerControl : SplitContainer
    {
        public bool Horizontal
        {
            get { return Orientation == Orientation.Vertical; }
            set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public bool IsLoading { get; private set; }
        public void BeginInit() { IsLoading = true; }
        public void EndInit() { IsLoading = false; }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public bool AutoHeight { get; set; } = true;
    }
}

namespace DevExpress.Utils
{
    /// <summary>A list of images shown by a tree list, held in a Windows Forms ImageList.</summary>
    public class ImageCollection : Component
    {
        internal readonly ImageList List = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };

        public ImageList.ImageCollection Images => List.Images;

        public Size ImageSize
        {
            get { return List.ImageSize; }
            set { List.ImageSize = value; }
        }

        public Color TransparentColor
        {
            get { return List.TransparentColor; }
            set { List.TransparentColor = value; }
        }

        public void AddImage(Image image)
        {
            List.Images.Add(image);
        }
    }
}
