namespace Common
{
	/// <summary>
	/// Auftrag: A- und MX-Records einer Domain ändern; wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class HandleModifyDomainCommand : DomainCommand
	{
		public enum ModifyDomainAction
		{
			ModifyDomain
		}

		public ModifyDomainAction Action { get; set; }

		/// <summary>neuer A-Record</summary>
		public string ARecord { get; set; }

		/// <summary>neue MX-Records</summary>
		public string MXRecord { get; set; }
	}
}
