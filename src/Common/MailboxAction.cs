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
		removeMSG24Membership,
		/// <summary>Gruppe aller Benutzer eines neuen Kunden als erweiterte Verteilerliste einrichten</summary>
		UPDATE_GROUP_EXTENDED_DISTRIBUTIONLIST,
		/// <summary>Adressbuch-Gruppe eines neuen Kunden im Exchange anlegen</summary>
		CREATE_GROUP,
		/// <summary>Gruppe GRP_&lt;Kunde&gt;_ALL eines neuen Kunden im Exchange anlegen</summary>
		CREATE_GROUP_ALL,
		/// <summary>Gruppe aller Benutzer eines neuen Kunden im Exchange anlegen</summary>
		CREATE_GROUP_ALLUSERS,
		/// <summary>Postfach anlegen</summary>
		Create,
		/// <summary>Postfach ändern (Daten, Dienste, Adressen oder Kennwort)</summary>
		Modify,
		/// <summary>Postfach löschen</summary>
		Delete,
		/// <summary>Kalenderfreigaben des Postfachs setzen</summary>
		ModifyCalendarPermissions,
		/// <summary>Kollegenberechtigungen (Stellvertreter) des Postfachs setzen</summary>
		ModifyColleagueAuthorizations,
		/// <summary>Ressourcen-Postfach anlegen</summary>
		CreateResource,
		/// <summary>Ressourcen-Postfach ändern</summary>
		ModifyResource,
		/// <summary>Ressourcen-Postfach löschen</summary>
		DeleteResource,
		/// <summary>Berechtigungen auf ein Ressourcen-Postfach setzen</summary>
		ModifyResourcePermissions
	}
}
