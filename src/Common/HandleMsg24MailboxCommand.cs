using System.Collections;
using System.Xml.Serialization;

namespace Common
{
	/// <summary>
	/// Auftrag für ein Exchange-Postfach oder die Gruppen eines Kunden; wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class HandleMsg24MailboxCommand : Command
	{
		public MailboxAction Action { get; set; }

		/// <summary>Betroffener Benutzer; null bei Aufträgen für den ganzen Kunden</summary>
		public Common.User User { get; set; }

		public string Customer { get; set; }

		public string Mandator { get; set; }

		public string DefaultDomain { get; set; }

		public string DefaultStore { get; set; }

		/// <summary>Name der Gruppe (z.B. Gruppe aller Benutzer des Kunden)</summary>
		public string Group { get; set; }

		/// <summary>Adressen des Postfachs (EmailWrapper); null, wenn sie sich nicht ändern</summary>
		[XmlIgnore]
		public IList Emails { get; set; }

		/// <summary>Berechtigungen (PermissionWrapper): Kalender-, Ressourcen- oder Kollegenberechtigungen je nach Action</summary>
		[XmlIgnore]
		public IList Permissions { get; set; }

		/// <summary>Emails im XML des Auftrags (der XmlSerializer kann keine IList schreiben)</summary>
		[XmlArray("Emails")]
		public EmailWrapper[] EmailArray
		{
			get { return Emails == null ? null : (EmailWrapper[])new ArrayList(Emails).ToArray(typeof(EmailWrapper)); }
			set { Emails = value; }
		}

		/// <summary>Permissions im XML des Auftrags</summary>
		[XmlArray("Permissions")]
		public PermissionWrapper[] PermissionArray
		{
			get { return Permissions == null ? null : (PermissionWrapper[])new ArrayList(Permissions).ToArray(typeof(PermissionWrapper)); }
			set { Permissions = value; }
		}

		/// <summary>
		/// Eine Adresse des Postfachs: Name@Domain
		/// </summary>
		public class EmailWrapper
		{
			public string UserId { get; set; }

			/// <summary>Teil vor dem @</summary>
			public string Name { get; set; }

			public string Domain { get; set; }

			/// <summary>true: die primäre SMTP-Adresse</summary>
			public bool IsPrimary { get; set; }
		}

		/// <summary>
		/// Eine Berechtigung: ForUserId darf auf das Postfach UserId zugreifen
		/// </summary>
		public class PermissionWrapper
		{
			public string UserId { get; set; }

			public string ForUserId { get; set; }
		}
	}
}
