namespace Common
{
	/// <summary>
	/// Postfach-Benutzer im Active Directory (Objektklasse user mit homeMDB)
	/// </summary>
	public class User
	{
		/// <summary>Kennung des Benutzers: der cn seines Eintrags in der OU des Kunden</summary>
		public string UserId { get; set; }

		/// <summary>Vorname (givenName)</summary>
		public string firstname { get; set; }

		/// <summary>Nachname (sn)</summary>
		public string lastname { get; set; }

		/// <summary>Neues Kennwort für einen Auftrag; null heisst "unverändert"</summary>
		public string password { get; set; }
	}
}
