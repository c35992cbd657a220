namespace Common
{
	/// <summary>
	/// Auftrag: die Inhaberdaten (Adresse) einer Domain ändern; wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class HandleModifyAdrDomainCommand : DomainCommand
	{
		public enum ModifyAdrDomainAction
		{
			ModifyAdrDomain
		}

		public ModifyAdrDomainAction Action { get; set; }
	}
}
