using Common.BusinessObjects;

namespace Common.Commands
{
	/// <summary>
	/// Auftrag für eine SharePoint-Site oder einen SharePoint-Benutzer eines Kunden; wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class HandleMsg24SiteCommand : Command
	{
		public SiteAction Action { get; set; }

		/// <summary>Betroffene Site; null bei Aufträgen für Benutzer</summary>
		public Site Site { get; set; }

		/// <summary>Betroffener Benutzer; null bei Aufträgen für Sites</summary>
		public SharePointUser SharePointUser { get; set; }

		public string Customer { get; set; }

		public string Mandator { get; set; }

		public string DefaultDomain { get; set; }

		/// <summary>Höchstzahl der Sites des Kunden (he_customer.MAX_SHAREPOINT)</summary>
		public int MaxSite { get; set; }
	}
}
