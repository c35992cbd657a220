namespace Common
{
	/// <summary>
	/// Auftrag des Master Admin Tools an das Provisioning (HandleMTACommand)
	/// </summary>
	public enum MtaAction
	{
		/// <summary>Sperrstufe eines Kunden oder Benutzers setzen</summary>
		changeLockState,
		/// <summary>Daten eines gelöschten Vertrags (ClientManager) beim Provisioning entfernen</summary>
		deleteContractData
	}
}
