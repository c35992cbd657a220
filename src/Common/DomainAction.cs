namespace Common
{
	/// <summary>
	/// Auftrag an das Provisioning für eine Domain (HandleDomainsCommand)
	/// </summary>
	public enum DomainAction
	{
		/// <summary>Domain in die Gateway-Proxies (Empfängerrichtlinie) aufnehmen</summary>
		ADD_DOMAIN
	}
}
