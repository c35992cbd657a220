namespace Common
{
	/// <summary>
	/// Auftrag des Master Admin Tools an das Provisioning (HandleMTACommand)
	/// </summary>
	public enum MtaAction
	{
		/// <summary>Sperrstufe eines Kunden oder Benutzers setzen</summary>
		changeLockState
	}
}
