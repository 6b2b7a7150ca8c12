/*
 * Sends an HTML email over SMTP, using the host, port, login and encrypted password held in
 * application settings, unless the NoEmailNotifications setting is on. Every overload ends in the
 * seven-argument Send. The overloads fill in an empty CC list, a null attachment list, Normal
 * priority, or a sender and recipient read from settings. Attachments found on disk are attached,
 * and missing ones are noted at the end of the body. Once a send has been attempted, files flagged
 * deleteFile are removed. Send failures are written to the console and are not thrown to the
 * caller.
 */
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;


namespace Automation.Foundation {
	public class Email {
		/// <summary>
		/// One SettingsService serves all overloads; each GetSetting call opens its own data
		/// context, so every send reads current values from the database.
		/// </summary>
		static SettingsService settings = new SettingsService();
		public static void Send(string from, String[] to, String[] cc, string subject, string body, List<EmailAttachment> attachments, MailPriority? mailPriority) {
			// This returns before the try block, so attachments flagged deleteFile are left on
			// disk when notifications are off.
			if (settings.GetSetting<bool>(SettingStructure.Application.Column.NoEmailNotifications)) {
				return;
			}
			// Remove empty "to" addresses.
			to = to.Where(m => m.Trim().Length != 0).ToArray();
			// With no recipient left, nothing is sent and, as with the flag above, no attachment
			// file is deleted.
			if (to.Length == 0) {
				return;
			}
			MailMessage email = new MailMessage();
			try {

				// A malformed address throws here and lands in the catch below, so nothing is sent
				// but flagged files are still deleted in finally.
				email.From = new MailAddress(from);
				if (to.Count() > 0) {
					foreach (String m in to) {
						email.To.Add(new MailAddress(m));
					}
				}
				email.Subject = subject;
				email.IsBodyHtml = true;
				// A null priority becomes MailPriority's default value, which is Normal.
				email.Priority = mailPriority.GetValueOrDefault();

				email.Body = body;
				// Unlike the recipients, CC entries are used as given, without the blank-entry
				// filter.
				if (cc.Count() > 0) {
					foreach (String m in cc) {
						email.CC.Add(new MailAddress(m));
					}
				}

				SmtpClient smtpClient = new SmtpClient();

				NetworkCredential netCred = new NetworkCredential();
				EmailSetting emailSettings = settings.GetSetting<EmailSetting>(SettingStructure.Application.Column.EmailSettings);
				smtpClient.Host = emailSettings.Host;
				smtpClient.Port = emailSettings.Port;

				netCred.UserName = emailSettings.Login;
				// A null stored password becomes an empty string; any other value goes through
				// Encryption.Decrypt before it is used as the SMTP password.
				netCred.Password = (emailSettings.Password == null) ? string.Empty : Encryption.Decrypt(emailSettings.Password, true);

				smtpClient.EnableSsl = emailSettings.EnableSsl ? true : false;

				smtpClient.Credentials = netCred;
				if (attachments != null) {
					foreach (EmailAttachment item in attachments) {
						// Only an exactly empty path is skipped; a null path fails the Exists test
						// and is reported in the body as missing.
						if (item.filePath != string.Empty) {
							if (!System.IO.File.Exists(item.filePath)) {
								// A missing file does not stop the send: its path is appended to
								// the HTML body after two line breaks, e.g. "<br/><br/>Attachment
								// File Does not exist: C:\out\report.csv".
								email.Body += string.Format("<br/><br/>Attachment File Does not exist: {0}", item.filePath);
							}
							else {
								Attachment attachment = new Attachment(item.filePath);
								email.Attachments.Add(attachment);
							}
						}
					}
				}
				// SecurityProtocol is a process-wide static, so TLS 1.2 stays selected for other
				// connections the process makes after this call.
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
				smtpClient.Send(email);
			}
			catch (Exception e) {
				// The exception is only written to the console; callers get no sign that the mail
				// was not sent.
				System.Console.Write(e);
			}
			finally {
				// The message and its attachments are released first, so their files can be deleted.
				email.Dispose();
				try {
					if (attachments != null) {
						foreach (EmailAttachment item in attachments) {
							if (item.deleteFile) {
								// Delete errors are swallowed file by file, so one failure neither stops
								// the others nor the mail result from being returned.
								try { System.IO.File.Delete(item.filePath); }
								catch { }
							}
						}
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Fixes the priority at Normal.
		/// </summary>
		public static void Send(string from, String[] to, String[] cc, string subject, string body, List<EmailAttachment> attachments) {
			Send(from, to, cc, subject, body, attachments, MailPriority.Normal);
		}
		/// <summary>
		/// Wraps the single recipient in an array, with no CC and no attachments.
		/// </summary>
		public static void Send(String from, String to, String subject, String body) {
			Send(from, new[] { to }, new String[] { }, subject, body, null);
		}
		public static void Send(String from, String[] to, String[] cc, String subject, String body) {
			Send(from, to, cc, subject, body, null);
		}
		public static void Send(String from, String[] to, String subject, String body) {
			Send(from, to, new String[] { }, subject, body, null);
		}
		public static void Send(String from, String to, String subject, String body, List<EmailAttachment> attachments) {
			Send(from, new[] { to }, new String[] { }, subject, body, attachments);
		}
		public static void Send(String from, String[] to, String subject, String body, List<EmailAttachment> attachments) {
			Send(from, to, new String[] { }, subject, body, attachments);
		}
		/// <summary>
		/// These default-sender overloads read the From address from the EmailDefaultFrom
		/// application setting on every call.
		/// </summary>
		public static void Send(String to, String subject, String body) {
			Send(settings.GetSetting<String>(SettingStructure.Application.Column.EmailDefaultFrom), to, subject, body);
		}
		public static void Send(String[] to, String subject, String body) {
			Send(settings.GetSetting<String>(SettingStructure.Application.Column.EmailDefaultFrom), to, subject, body);
		}
		public static void Send(String to, String subject, String body, List<EmailAttachment> attachments) {
			Send(settings.GetSetting<String>(SettingStructure.Application.Column.EmailDefaultFrom), to, subject, body, attachments);
		}
		/// <summary>
		/// Both the sender and the single recipient come from application settings
		/// (EmailDefaultFrom and EmailDefaultTo).
		/// </summary>
		public static void Send(String subject, String body) {
			Send(settings.GetSetting<String>(SettingStructure.Application.Column.EmailDefaultFrom), settings.GetSetting<string>(SettingStructure.Application.Column.EmailDefaultTo), subject, body);
		}
	}
}
