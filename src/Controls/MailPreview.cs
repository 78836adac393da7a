using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MsgReader.Outlook;

namespace Zaltenor.Forms.Controls
{
	/// <summary>
	/// Shows an .eml or .msg message: from, to, subject, date and the plain-text body.
	/// </summary>
	public class MailPreview : UserControl
	{
		private readonly TextBox _text = new TextBox();

		public MailPreview()
		{
			_text.Multiline = true;
			_text.ReadOnly = true;
			_text.ScrollBars = ScrollBars.Both;
			_text.Dock = DockStyle.Fill;
			Controls.Add(_text);
		}

		/// <summary>
		/// Replaces the shown message with the one in the file.
		/// </summary>
		public void ShowMessage(string path)
		{
			string from, to, subject, date, body;
			if (Path.GetExtension(path).ToLower() == ".msg")
			{
				using (Storage.Message msg = new Storage.Message(path))
				{
					from = msg.Sender == null ? string.Empty : (msg.Sender.DisplayName + " <" + msg.Sender.Email + ">");
					to = msg.GetEmailRecipients(RecipientType.To, false, false);
					subject = msg.Subject;
					date = msg.SentOn.HasValue ? msg.SentOn.Value.ToString() : string.Empty;
					body = msg.BodyText;
				}
			}
			else
			{
				MsgReader.Mime.Message eml = MsgReader.Mime.Message.Load(new FileInfo(path));
				from = eml.Headers.From == null ? string.Empty : eml.Headers.From.ToString();
				to = string.Join("; ", eml.Headers.To.ConvertAll(a => a.ToString()));
				subject = eml.Headers.Subject;
				date = eml.Headers.DateSent.ToString();
				body = eml.TextBody == null ? string.Empty : eml.TextBody.GetBodyAsText();
			}

			StringBuilder text = new StringBuilder();
			text.AppendLine("From: " + from);
			text.AppendLine("To: " + to);
			text.AppendLine("Subject: " + subject);
			text.AppendLine("Date: " + date);
			text.AppendLine();
			text.Append(body);
			_text.Text = text.ToString().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
		}
	}
}
