namespace Common
{
	/// <summary>
	/// Zusatzdienste eines Postfachs, gespeichert in extensionAttribute13 (BusinessObjects.CA13Wrapper).
	/// Die Namen sind zugleich die Namen der Dienste im MailBoxDataset (Spalte Services.Service).
	/// </summary>
	public enum CA13Service
	{
		/// <summary>Unified Messaging; Wert: Rufnummer des Postfachs</summary>
		UnifiedMessaging,
		/// <summary>PIN für Unified Messaging; Wert: die PIN</summary>
		Pin,
		/// <summary>Blackberry; Wert: True oder False</summary>
		Blackberry,
		/// <summary>Archivierung; Wert: True oder False</summary>
		Archive
	}
}
