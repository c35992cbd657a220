namespace Common
{
	/// <summary>
	/// Auftrag für eine Domain eines Kunden; wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class HandleDomainsCommand : Command
	{
		public DomainAction Action { get; set; }

		public string Domain { get; set; }

		/// <summary>cn der Empfängerrichtlinie, deren Gateway-Proxies die Domain bekommt</summary>
		public string Cn { get; set; }

		public string Mandator { get; set; }

		public string Customer { get; set; }

		/// <summary>Kennung des Benutzers, der den Auftrag gibt</summary>
		public string User { get; set; }
	}
}
