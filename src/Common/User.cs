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

		/// <summary>Position (title)</summary>
		public string position { get; set; }

		/// <summary>Anrede bzw. Titel für das Provisioning (gleich position)</summary>
		public string Title { get; set; }

		/// <summary>Strasse (street)</summary>
		public string street { get; set; }

		/// <summary>Postleitzahl (postalCode)</summary>
		public string zipcode { get; set; }

		/// <summary>Ort (l)</summary>
		public string city { get; set; }

		/// <summary>Telefon (telephoneNumber)</summary>
		public string telefon { get; set; }

		/// <summary>Mobiltelefon (mobile)</summary>
		public string mobil { get; set; }

		/// <summary>Fax (facsimileTelephoneNumber)</summary>
		public string fax { get; set; }

		/// <summary>Alternative Nummer für Unified Messaging (pager)</summary>
		public string pager { get; set; }

		/// <summary>Notiz (info)</summary>
		public string Memo { get; set; }

		/// <summary>Beschreibung (description)</summary>
		public string description { get; set; }

		/// <summary>Firma (company)</summary>
		public string company { get; set; }

		/// <summary>Anzeigename (displayName)</summary>
		public string displayname { get; set; }

		/// <summary>Anmeldename vor Windows 2000 (sAMAccountName)</summary>
		public string SmaAccountName { get; set; }

		/// <summary>Postfachtyp, z.B. Basic, Premium, Professional (extensionAttribute9)</summary>
		public string CA9 { get; set; }

		/// <summary>Dienste des Postfachs, kodiert von BusinessObjects.CA13Wrapper (extensionAttribute13)</summary>
		public string CA13 { get; set; }

		/// <summary>Typ eines Ressourcen-Postfachs: "&lt;ResTypeID&gt;;&lt;Text&gt;" (extensionAttribute10); null bei Benutzer-Postfächern</summary>
		public string RmbType { get; set; }

		/// <summary>Exchange-DN des Postfachs (legacyExchangeDN); damit fragt WMI die Postfachgrösse ab</summary>
		public string Addition { get; set; }

		/// <summary>Exchange-Server des Postfachs, ".../cn=&lt;Server&gt;" (msExchHomeServerName)</summary>
		public string exhomeserver { get; set; }

		/// <summary>Ländercode ISO 3166, z.B. DE (c)</summary>
		public string Attribute_c { get; set; }

		/// <summary>Numerischer Ländercode ISO 3166, z.B. 276 (countryCode)</summary>
		public int Attribute_countryCode { get; set; }

		/// <summary>Name des Landes (co)</summary>
		public string Attribute_co { get; set; }

		/// <summary>Konto gesperrt</summary>
		public bool disabled { get; set; }

		/// <summary>Zugriff über Outlook Web Access</summary>
		public bool protocolHTTP { get; set; }

		/// <summary>Zugriff über IMAP4</summary>
		public bool protocolIMAP4 { get; set; }

		/// <summary>Zugriff über POP3</summary>
		public bool protocolPOP3 { get; set; }

		/// <summary>true: die Grenzen des Postfachspeichers gelten (mDBUseDefaults)</summary>
		public bool maildefaultlimit { get; set; }

		/// <summary>Grösse des Postfachs in KB, ab der nicht mehr gesendet werden kann (mDBOverQuotaLimit)</summary>
		public string mailsendlimit { get; set; }

		/// <summary>Grösse in KB, ab der gewarnt wird (mDBStorageQuota)</summary>
		public string mailwarnlimit { get; set; }

		/// <summary>Grösse in KB, ab der weder gesendet noch empfangen werden kann (mDBOverHardQuotaLimit)</summary>
		public string mailhardlimit { get; set; }
	}
}
