using WebServices;

namespace Common
{
	/// <summary>
	/// Auftrag: Verteilerliste ändern, mit dem alten Stand zum Vergleich;
	/// wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class ModifyDistributionListCommand : Command
	{
		/// <summary>Die Verteilerliste mit den neuen Angaben, Mitgliedern und Adressen</summary>
		public Group DistributionList { get; set; }

		public int AdminUserId { get; set; }

		/// <summary>Die Verteilerliste, wie sie vor der Änderung im Verzeichnis steht</summary>
		public Group OldDistributionList { get; set; }

		/// <summary>für die XML-Serialisierung</summary>
		private ModifyDistributionListCommand()
		{
		}

		public ModifyDistributionListCommand(Group distributionList, int adminUserId, Group oldDistributionList)
		{
			DistributionList = distributionList;
			AdminUserId = adminUserId;
			OldDistributionList = oldDistributionList;
		}
	}
}
