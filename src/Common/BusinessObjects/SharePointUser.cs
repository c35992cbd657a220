namespace Common.BusinessObjects
{
	/// <summary>
	/// Benutzer der SharePoint-Sites eines Kunden: ein Benutzer (Objektklasse user) in der OU des Kunden
	/// im Active Directory; Teil der SharePoint-Aufträge (HandleMsg24SiteCommand)
	/// </summary>
	public class SharePointUser
	{
		/// <summary>Kennung: der cn des Eintrags</summary>
		public string UserId { get; set; }

		/// <summary>Vorname (givenName)</summary>
		public string FirstName { get; set; }

		/// <summary>Nachname (sn)</summary>
		public string LastName { get; set; }

		/// <summary>E-Mail-Adresse (mail)</summary>
		public string Email { get; set; }

		/// <summary>Anmeldename (userPrincipalName)</summary>
		public string UserPrincipalName { get; set; }

		/// <summary>Neues Kennwort für einen Auftrag; null heisst "unverändert"</summary>
		public string Password { get; set; }
	}
}
