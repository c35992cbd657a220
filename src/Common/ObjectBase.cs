using System.Collections;
using System.Xml.Serialization;

namespace Common
{
	/// <summary>
	/// Gemeinsame Angaben eines Empfängers im Active Directory (Kontakt, Verteilerliste)
	/// </summary>
	public class ObjectBase
	{
		/// <summary>Anzeigename (displayName)</summary>
		public string displayname { get; set; }

		public string description { get; set; }

		/// <summary>Kennung (cn)</summary>
		public string racf { get; set; }

		/// <summary>Primäre Mailadresse (mail)</summary>
		public string email { get; set; }

		/// <summary>Alle Adressen (proxyAddresses), z.B. "SMTP:x@y"</summary>
		[XmlArrayItem(typeof(string))]
		public ArrayList emails { get; set; }

		/// <summary>DNs der Gruppen, in denen der Empfänger Mitglied ist</summary>
		[XmlArrayItem(typeof(string))]
		public ArrayList memberof { get; set; }

		/// <summary>DN des Eintrags</summary>
		public string OUFull { get; set; }

		/// <summary>DN der OU, in der der Eintrag liegt</summary>
		public string OUFolder { get; set; }
	}
}
