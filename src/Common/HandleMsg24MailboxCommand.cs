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
	}
}
