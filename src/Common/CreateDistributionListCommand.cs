using WebServices;

namespace Common
{
	/// <summary>
	/// Auftrag: Verteilerliste anlegen; wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class CreateDistributionListCommand : Command
	{
		/// <summary>Die neue Verteilerliste mit Mitgliedern und Adressen</summary>
		public Group DistributionList { get; set; }

		/// <summary>true: die Liste bekommt ihre Mailadressen (mail-enabled)</summary>
		public bool MailEnabled { get; set; }

		/// <summary>Auftraggebende Anwendung</summary>
		public string Source { get; set; }

		public int AdminUserId { get; set; }

		/// <summary>für die XML-Serialisierung</summary>
		private CreateDistributionListCommand()
		{
		}

		public CreateDistributionListCommand(Group distributionList, bool mailEnabled, string source, int adminUserId)
		{
			DistributionList = distributionList;
			MailEnabled = mailEnabled;
			Source = source;
			AdminUserId = adminUserId;
		}
	}
}
