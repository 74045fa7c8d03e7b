// Replacement for the EzSmtpMailer plug-in: gathers the message and the server's settings in fluent
// calls and hands them on to System.Net.Mail. Settings SMTP_HOST and SMTP_PORT, where set, replace
// the host and port the game names.
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace EzSmtpMailer
{
	public class SmtpMailer
	{
		public static readonly SmtpMailer Instance = new SmtpMailer();

		MailAddress from;
		readonly MailAddressCollection to = new MailAddressCollection();
		string user, password, host, subject, body;
		int port = 25;
		bool ssl, html;
		Action<object, AsyncCompletedEventArgs, MailMessage> completed;

		public SmtpMailer ClearTo() { to.Clear(); return this; }
		public SmtpMailer From(string address, string displayName, Encoding encoding) { from = new MailAddress(address, displayName, encoding); return this; }
		public SmtpMailer SmtpAccount(string user, string password) { this.user = user; this.password = password; return this; }
		public SmtpMailer Host(string host) { this.host = host; return this; }
		public SmtpMailer PortNo(int port) { this.port = port; return this; }
		public SmtpMailer EnableSsl(bool ssl) { this.ssl = ssl; return this; }
		public SmtpMailer CopmleteCallBack(Action<object, AsyncCompletedEventArgs, MailMessage> completed) { this.completed = completed; return this; }
		public SmtpMailer AddTo(string address) { to.Add(address); return this; }
		public SmtpMailer Subject(string subject) { this.subject = subject; return this; }
		public SmtpMailer Body(string body) { this.body = body; return this; }
		public SmtpMailer IsBodyHtml(bool html) { this.html = html; return this; }

		/// <summary>False when a needed setting is missing; else starts sending, and the callback gets the result.</summary>
		public bool SendMailAsync()
		{
			var server = Environment.GetEnvironmentVariable("SMTP_HOST") ?? host;
			var portNo = int.TryParse(Environment.GetEnvironmentVariable("SMTP_PORT"), out var p) ? p : port;
			if (string.IsNullOrEmpty(server) || portNo <= 0 || from == null || to.Count == 0) return false;
			var message = new MailMessage { From = from, Subject = subject, Body = body, IsBodyHtml = html };
			foreach (var address in to) message.To.Add(address);
			var client = new SmtpClient(server, portNo) { EnableSsl = ssl };
			if (user != null) client.Credentials = new NetworkCredential(user, password);
			client.SendCompleted += (sender, e) =>
			{
				client.Dispose();
				completed?.Invoke(sender, e, message);
			};
			client.SendAsync(message, null);
			return true;
		}
	}
}
