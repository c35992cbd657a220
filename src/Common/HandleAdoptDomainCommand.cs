namespace Common
{
	/// <summary>
	/// Auftrag: eine bestehende Domain übernehmen (Status adopted); wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class HandleAdoptDomainCommand : DomainCommand
	{
		public enum AdoptDomainAction
		{
			AdoptDomain
		}

		public AdoptDomainAction Action { get; set; }
	}
}
