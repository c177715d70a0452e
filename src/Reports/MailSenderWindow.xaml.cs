using System;

namespace Reports {
	public sealed partial class MailSenderWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
		QueryService queryService = new QueryService();
		string attachmentPath;
		readonly Localizer localizer = new Localizer((string)Formatter.GetShared(StringTable.Get(-371555386)));
		SourceDocument document;
		Formatter formatter = new Formatter();

		public MailSenderWindow(SourceDocument source) {
			InitializeComponent();
			document = source;
			LoadAttachment();
		}
		// A menü eljárása: egy írott kimutatás (PDF) választása a kimutatások mappájából, és a küldés ablaka vele; üres választásra nincs ablak
		public static void SendReport() {
			string path = DialogHelper.SelectFile(System.Windows.Application.Current.MainWindow, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), StringTable.Get(-371400401)), StringTable.Get(-371400581), new Localizer((string)Formatter.GetShared(StringTable.Get(-371555386))).Translate(StringTable.Get(-371567842)));
			if (path != string.Empty) {
				new MailSenderWindow(new SourceDocument(System.IO.Path.GetFileNameWithoutExtension(path), ReportKind.Default, FontUnit.Default, null, PageSetting.Default, ShowMode.Document, 0d, System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileName(path))) { Owner = System.Windows.Application.Current.MainWindow }.Show();
			}
		}
		private void LoadAttachment() {
			try {
				attachmentPath = document.GetFolder() + StringTable.Get(-371499483) + document.GetTitle() + StringTable.Get(-371536987);
				if (document.GetPath() != attachmentPath) {
					System.IO.File.Copy(document.GetPath(), attachmentPath, true);
				}
				attachmentList.Items.Add(attachmentPath);
				senderNameBox.Text = queryService.SaveRecordFields(StringTable.Get(-371686148), null, null, null);
				recipientBox.Text = queryService.SaveRecordFields(StringTable.Get(-371686173), null, null, null);
				helpButton.InnerButton.Click += new System.Windows.RoutedEventHandler(ShowHelp);
			} catch (System.Exception ) { }
		}
		private void ShowHelp(object sender, System.Windows.RoutedEventArgs e) {
			new AboutWindow(StringTable.Get(-371686189), false) { Owner = this }.Show();
		}
		private void SendClick(object sender, System.Windows.RoutedEventArgs e) {
			try {
				queryService.SaveRecordFields(StringTable.Get(-371686148), StringTable.Get(-371548317), senderNameBox.Text, localizer.Translate(StringTable.Get(-371686208)));
				queryService.SaveRecordFields(StringTable.Get(-371686173), StringTable.Get(-371548317), recipientBox.Text, localizer.Translate(StringTable.Get(-371686221)));
				if (queryService.SaveRecordFields(StringTable.Get(-371686225), null, null, null) == StringTable.Get(-371498245)) {
					System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress(queryService.SaveRecordFields(StringTable.Get(-371686256), null, null, null), queryService.SaveRecordFields(StringTable.Get(-371686270), null, null, null));
					System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress(recipientBox.Text, senderNameBox.Text);
					string password = queryService.SaveRecordFields(StringTable.Get(-371686281), null, null, null);
					string subject = document.GetTitle();
					string body = string.Empty;
					int port = 0;
					int.TryParse(queryService.SaveRecordFields(StringTable.Get(-371686277), null, null, null), out port);
					using System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient();
					client.Host = queryService.SaveRecordFields(StringTable.Get(-371686292), null, null, null);
					client.Port = port;
					client.EnableSsl = queryService.SaveRecordFields(StringTable.Get(-371686319), null, null, null) == StringTable.Get(-371489358);
					client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
					client.UseDefaultCredentials = false;
					client.DeliveryFormat = System.Net.Mail.SmtpDeliveryFormat.International;
					client.Credentials = new System.Net.NetworkCredential(from.Address, password);
					using System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment(attachmentPath);
					using System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(from, to);
					message.Subject = subject;
					message.Body = body;
					message.Attachments.Add(attachment);
					client.Send(message);
				} else {
					ReportExporter exporter = new ReportExporter();
					exporter.AddAttachment(attachmentPath);
					exporter.Mail(recipientBox.Text);
					int sent;
					if (queryService.SaveRecordFields(StringTable.Get(-371686331), null, null, null) == StringTable.Get(-371551224)) { sent = exporter.Mail(document.GetTitle(), string.Empty); } else { sent = exporter.MailDirect(document.GetTitle(), string.Empty); }

					if (sent > 0) {
						DialogHelper.Show(this, StringTable.Get(-371498258), exporter.LastMessage(), MessageKind.Info);
					}
				}
			} catch (System.Exception ex) {
				DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371527193)), ex.Message, MessageKind.Error);
			}
		}
		private void SaveCopyClick(object sender, System.Windows.RoutedEventArgs e) {
			try {
				string target = DialogHelper.AskSavePath(this, StringTable.Get(-371480449));
				if (target != string.Empty) {
					System.IO.File.Copy(attachmentPath, target, true);
				}
			} catch (System.Exception ex) {
				DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371527193)), ex.Message, MessageKind.Error);
			}
		}
		private void CloseClick(object sender, System.Windows.RoutedEventArgs e) {
			Close();
		}
	}
}
