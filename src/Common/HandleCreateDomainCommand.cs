namespace Common
{
	/// <summary>
	/// Auftrag: eine neue Domain bestellen (Status ordered); wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class HandleCreateDomainCommand : DomainCommand
	{
		public enum CreateDomainAction
		{
			CreateDomain
		}

		public CreateDomainAction Action { get; set; }
	}
}
