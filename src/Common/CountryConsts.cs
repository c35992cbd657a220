namespace Common
{
	/// <summary>
	/// Konstanten zu den Ländern (Tabelle he_country)
	/// </summary>
	public class CountryConsts
	{
		/// <summary>Land der Postfächer, wenn nichts anderes angegeben ist: Deutschland</summary>
		public const int DEFAULT_COUNTRY_ID = 1;
	}
}
