using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zaltenor.Forms
{
	/// <summary>
	/// Base of every control here: localizes its captions when it loads, and turns a left-button
	/// drag on a registered child control into StartDragging.
	/// </summary>
	public class BaseControl : UserControl
	{
		/// <summary>
		/// Raised once per press when the mouse leaves the system drag rectangle; the location is where
		/// the button went down, in screen coordinates.
		/// </summary>
		public event MouseEventHandler StartDragging;

		private Rectangle _dragBox = Rectangle.Empty;
		private Point _dragStart;

		protected override void OnLoad(EventArgs e)
		{
			if (!DesignMode)
				_UpdateLocalization();
			base.OnLoad(e);
		}

		/// <summary>
		/// Sets the control's captions from Localizer; a control with captions overrides it.
		/// </summary>
		protected virtual void _UpdateLocalization()
		{
		}

		protected void _HandleControlDragging(Control c)
		{
			c.MouseDown += delegate(object sender, MouseEventArgs e)
			{
				_dragBox = Rectangle.Empty;
				if (e.Button == MouseButtons.Left)
				{
					Size size = SystemInformation.DragSize;
					_dragStart = e.Location;
					_dragBox = new Rectangle(e.X - size.Width / 2, e.Y - size.Height / 2, size.Width, size.Height);
				}
			};
			c.MouseUp += delegate { _dragBox = Rectangle.Empty; };
			c.MouseMove += delegate(object sender, MouseEventArgs e)
			{
				if (e.Button == MouseButtons.Left && _dragBox != Rectangle.Empty && !_dragBox.Contains(e.Location))
				{
					_dragBox = Rectangle.Empty;
					Point screen = c.PointToScreen(_dragStart);
					StartDragging?.Invoke(this, new MouseEventArgs(e.Button, 0, screen.X, screen.Y, 0));
				}
			};
		}
	}
}
