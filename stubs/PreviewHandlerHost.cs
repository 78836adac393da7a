// Stand-in for a Windows preview-handler host (preview handlers are COM renderers that exist only on
// Windows): the pane shows the opened file's path in place of a rendered preview.
using System.Windows.Forms;

namespace Zaltenor.Forms.Controls
{
    public class PreviewHandlerHost : Control
    {
        public void Open(string path)
        {
            Text = path;
            Invalidate();
        }

        public void UnloadPreviewHandler()
        {
            Text = string.Empty;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
        }
    }
}
