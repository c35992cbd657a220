namespace Common
{
	/// <summary>
	/// Kontakt (Custom Recipient) eines Kunden im Active Directory (Objektklasse contact)
	/// </summary>
	public class Contact : ObjectBase
	{
		/// <summary>Vorname (givenName)</summary>
		public string firstname { get; set; }

		/// <summary>Nachname (sn)</summary>
		public string lastname { get; set; }

		public string department { get; set; }

		public string street { get; set; }

		/// <summary>Zweite Adresszeile (postOfficeBox)</summary>
		public string Street2 { get; set; }

		/// <summary>Ort (l)</summary>
		public string city { get; set; }

		/// <summary>Postleitzahl (postalCode)</summary>
		public string zipcode { get; set; }

		/// <summary>Telefon (telephoneNumber)</summary>
		public string telefon { get; set; }

		/// <summary>Mobiltelefon (mobile)</summary>
		public string mobil { get; set; }

		/// <summary>Notizen (info)</summary>
		public string Memo { get; set; }

		/// <summary>Custom Attribute 9 (extensionAttribute9), z.B. "Unified Messaging"</summary>
		public string CA9 { get; set; }
	}
}
