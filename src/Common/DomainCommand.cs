namespace Common
{
	/// <summary>
	/// Auftrag zu einer Domain des Kunden (he_customerdomain); wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public abstract class DomainCommand : Command
	{
		/// <summary>Mandant der Domain</summary>
		public string Mandant { get; set; }

		/// <summary>Kunde der Domain</summary>
		public string Customer { get; set; }

		/// <summary>CustDomainID der Domain (he_customerdomain)</summary>
		public int Custdomainid { get; set; }

		public string DomainName { get; set; }

		public string Anrede { get; set; }

		public string Vorname { get; set; }

		public string Nachname { get; set; }

		public string Strasse { get; set; }

		public string PLZ { get; set; }

		public string Ort { get; set; }

		public string Telefon { get; set; }

		public string EMail { get; set; }

		/// <summary>"2nd" oder "3rd"</summary>
		public string DomainType { get; set; }

		/// <summary>Kennung des auslösenden Benutzers</summary>
		public string User { get; set; }

		/// <summary>Passwort des auslösenden Benutzers</summary>
		public string Password { get; set; }
	}
}
