namespace Common
{
	/// <summary>
	/// Auftrag des Master Admin Tools (Sperren); wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class HandleMTACommand : Command
	{
		public MtaAction Action { get; set; }

		public string Mandator { get; set; }

		public string Customer { get; set; }

		/// <summary>Benutzerkennung, wenn nur ein Benutzer gesperrt wird; sonst null</summary>
		public string User { get; set; }

		/// <summary>Sperrstufe: 0 entsperrt, 10000 gesperrt, Int32.MaxValue dauerhaft gesperrt</summary>
		public int MatLockState { get; set; }

		public bool CalledByBatch { get; set; }

		/// <summary>true: AllowBatch des Kunden auf NewAllowBatchFlag setzen</summary>
		public bool ChangeAllowBatchFlag { get; set; }

		public bool NewAllowBatchFlag { get; set; }
	}
}
