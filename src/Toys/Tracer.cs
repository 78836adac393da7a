using System;
using System.Windows.Forms;
using log4net;

namespace Zaltenor.Toys
{
	public enum ErrorLevel
	{
		Notify,
		Warning
	}

	/// <summary>
	/// The library's trace, written through log4net.
	/// </summary>
	public static class Tracer
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(Tracer));

		public static void TraceDebug(string message)
		{
			Log.Debug(message);
		}

		public static void TraceException(Exception ex)
		{
			Log.Error(ex.Message, ex);
		}

		/// <summary>
		/// Traces the exception at the given level; showMessage also tells the user.
		/// </summary>
		public static void TraceException(Exception ex, bool showMessage, ErrorLevel level)
		{
			if (level == ErrorLevel.Warning)
				Log.Warn(ex.Message, ex);
			else
				Log.Info(ex.Message, ex);
			if (showMessage)
				MessageBox.Show(ex.Message);
		}
	}
}
