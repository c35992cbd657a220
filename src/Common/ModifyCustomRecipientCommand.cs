namespace Common
{
	/// <summary>
	/// Auftrag: Kontakt (Custom Recipient) ändern, mit dem alten Stand zum Vergleich;
	/// wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class ModifyCustomRecipientCommand : Command
	{
		/// <summary>Der Kontakt mit den neuen Angaben</summary>
		public Contact Contact { get; set; }

		public int AdminUserId { get; set; }

		/// <summary>Der Kontakt, wie er vor der Änderung im Verzeichnis steht</summary>
		public Contact OldContact { get; set; }

		/// <summary>für die XML-Serialisierung</summary>
		private ModifyCustomRecipientCommand()
		{
		}

		public ModifyCustomRecipientCommand(Contact contact, int adminUserId, Contact oldContact)
		{
			Contact = contact;
			AdminUserId = adminUserId;
			OldContact = oldContact;
		}
	}
}
