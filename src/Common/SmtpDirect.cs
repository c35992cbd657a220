using System;
using System.Net.Mail;

namespace Common
{
	/// <summary>
	/// Versendet Mails direkt über den SMTP-Server
	/// </summary>
	public class SmtpDirect
	{
		private static string smtpServer;

		/// <summary>
		/// SMTP-Server ("host" oder "host:port"); ohne Angabe der MAIL_Server der Einstellungen
		/// </summary>
		public static string SmtpServer
		{
			get { return smtpServer ?? GlobalConfig.Instance.ConfigData.MAIL_Server; }
			set { smtpServer = value; }
		}

		public static void Send(System.Web.Mail.MailMessage message)
		{
			SimpleSend(message);
		}

		public static void SimpleSend(System.Web.Mail.MailMessage message)
		{
			MailMessage mail = new MailMessage(message.From, message.To.Replace(';', ','), message.Subject, message.Body);
			if (!string.IsNullOrEmpty(message.Cc))
				mail.CC.Add(message.Cc.Replace(';', ','));
			if (!string.IsNullOrEmpty(message.Bcc))
				mail.Bcc.Add(message.Bcc.Replace(';', ','));
			mail.IsBodyHtml = message.BodyFormat == System.Web.Mail.MailFormat.Html;
			// Anhänge (Dateien) mitschicken
			foreach (System.Web.Mail.MailAttachment attachment in message.Attachments)
				mail.Attachments.Add(new Attachment(attachment.Filename));
			string[] server = SmtpServer.Split(':');
			using (SmtpClient client = new SmtpClient(server[0], server.Length > 1 ? int.Parse(server[1]) : 25))
			{
				client.Send(mail);
			}
			// gibt die Dateien der Anhänge frei
			mail.Dispose();
		}

		/// <summary>
		/// Schickt die Fehlermeldung an den Administrator
		/// </summary>
		public static void sendErrorMail(Exception ex, string source)
		{
			System.Web.Mail.MailMessage mail = new System.Web.Mail.MailMessage();
			mail.From = GlobalConfig.Instance.ConfigData.Administrator_Email;
			mail.To = GlobalConfig.Instance.ConfigData.Administrator_Email;
			mail.Subject = "Fehler in " + source;
			mail.BodyFormat = System.Web.Mail.MailFormat.Text;
			mail.Body = source + "\r\n\r\n" + ex;
			SimpleSend(mail);
		}
	}
}
