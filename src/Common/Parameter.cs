using System.Configuration;
using Common.Logics;

namespace Common
{
	/// <summary>
	/// Parameter der Anwendung: erst die Datenbank (he_parameter), dann die globalen Einstellungen der web.config
	/// </summary>
	public class Parameter
	{
		/// <summary>
		/// Wert des Parameters name für Mandant und Sprache (he_parameter, "*" gilt für alle);
		/// gibt es dort keinen, der Wert der AppSetting settingKey; sonst null
		/// </summary>
		public static object FindParameter(string mandator, string name, string language, string settingKey)
		{
			string value = ParameterReader.GetParameter(name, mandator, language);
			if (value == null && !string.IsNullOrEmpty(settingKey))
				value = ConfigurationManager.AppSettings[settingKey];
			return value;
		}
	}
}
