namespace Common
{
	/// <summary>
	/// Hält die globalen Einstellungen, die Global.asax beim Start setzt
	/// </summary>
	public class GlobalConfig
	{
		public static readonly GlobalConfig Instance = new GlobalConfig();

		public IGlobal ConfigData { get; set; }
	}
}
