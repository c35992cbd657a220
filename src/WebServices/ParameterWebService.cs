using Common.Logics;

namespace WebServices
{
	/// <summary>
	/// Parameter und Meldungstexte aus der Datenbank für die anderen Web Services (nur Aufrufe im selben Prozess).
	/// Zeilen mit Mandant bzw. Sprache "*" sind der Rückfall; fehlt ein Eintrag ganz, ist das Ergebnis null.
	/// </summary>
	public class ParameterWebService
	{
		/// <summary>
		/// Parameter (he_parameter) des Mandanten in der Sprache
		/// </summary>
		public string getParameter(string key, string mandator, string language)
		{
			return ParameterReader.GetParameter(key, mandator, language);
		}

		/// <summary>
		/// Meldungstext (he_message) für alle Mandanten
		/// </summary>
		public string getMessageString(string id, string language)
		{
			return ParameterReader.GetMessage(id, language, ParameterReader.ALL);
		}

		/// <summary>
		/// Meldungstext (he_message) des Mandanten
		/// </summary>
		public string GetMessageString(string id, string language, string mandator)
		{
			return ParameterReader.GetMessage(id, language, mandator);
		}
	}
}
