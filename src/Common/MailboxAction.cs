namespace Common
{
	/// <summary>
	/// Auftrag an das Provisioning für ein Postfach (HandleMsg24MailboxCommand)
	/// </summary>
	public enum MailboxAction
	{
		/// <summary>Postfach ändern (Passwort)</summary>
		modify,
		/// <summary>Gruppe aller Benutzer des Kunden in die Anti-Spam-Gruppe aufnehmen</summary>
		addMSG24Membership,
		/// <summary>Gruppe aller Benutzer des Kunden aus der Anti-Spam-Gruppe entfernen</summary>
		removeMSG24Membership
	}
}
