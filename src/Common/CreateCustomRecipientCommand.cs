namespace Common
{
	/// <summary>
	/// Auftrag: Kontakt (Custom Recipient) anlegen; wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class CreateCustomRecipientCommand : Command
	{
		/// <summary>Der neue Kontakt</summary>
		public Contact Contact { get; set; }

		/// <summary>true: der Kontakt bekommt seine Mailadressen (mail-enabled)</summary>
		public bool MailEnabled { get; set; }

		/// <summary>Auftraggebende Anwendung</summary>
		public string Source { get; set; }

		public int AdminUserId { get; set; }

		/// <summary>für die XML-Serialisierung</summary>
		private CreateCustomRecipientCommand()
		{
		}

		public CreateCustomRecipientCommand(Contact contact, bool mailEnabled, string source, int adminUserId)
		{
			Contact = contact;
			MailEnabled = mailEnabled;
			Source = source;
			AdminUserId = adminUserId;
		}
	}
}
