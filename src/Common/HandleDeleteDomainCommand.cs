namespace Common
{
	/// <summary>
	/// Auftrag: eine Domain löschen (DeleteDomain) bzw. ihre Adresse entfernen (DeleteAddress); wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class HandleDeleteDomainCommand : DomainCommand
	{
		public enum DeleteDomainAction
		{
			DeleteDomain,
			DeleteAddress
		}

		public DeleteDomainAction Action { get; set; }
	}
}
