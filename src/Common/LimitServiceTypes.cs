namespace Common
{
	/// <summary>
	/// Dienst, dessen Postfach-Limit das Master Admin Tool abfragt
	/// </summary>
	public enum LimitServiceTypes
	{
		/// <summary>Postfächer im Verzeichnis (OU des Kunden)</summary>
		compro24,
		/// <summary>Gateway (nicht unterstützt)</summary>
		gateway
	}
}
