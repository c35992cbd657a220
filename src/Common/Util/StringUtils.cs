using System;
using System.Configuration;

namespace Common.Util
{
	/// <summary>
	/// Hilfen für Zeichenketten aus der web.config
	/// </summary>
	public class StringUtils
	{
		/// <summary>
		/// Liest einen Schalter aus den AppSettings: true nur bei "true" (Gross-/Kleinschreibung egal),
		/// false auch dann, wenn der Schlüssel fehlt
		/// </summary>
		public static bool GetConfiguration(string appSettingKey)
		{
			return string.Equals(ConfigurationManager.AppSettings[appSettingKey], "true", StringComparison.OrdinalIgnoreCase);
		}
	}
}
