using System;
using System.Data;
using System.Data.SqlClient;

namespace Common.Logics
{
	/// <summary>
	/// Liest Parameter (he_parameter) und Meldungstexte (he_message) je Mandant und Sprache.
	/// Eine Zeile mit Mandant bzw. Sprache "*" gilt für alle; die genaueste Zeile gewinnt:
	/// erst der eigene Mandant vor "*", dann die Sprache ("de-DE"), ihre neutrale Form ("de"), zuletzt "*".
	/// </summary>
	public class ParameterReader
	{
		public const string ALL = "*";

		/// <summary>
		/// Wert des Parameters oder null, wenn es keinen gibt
		/// </summary>
		public static string GetParameter(string name, string mandator, string language)
		{
			return Find("SELECT Mandant, Sprache, Wert FROM he_parameter WHERE Name=@Key AND Mandant IN ('*', @Mandant) AND Sprache IN ('*', @Sprache, @Neutral)",
				name, mandator, language);
		}

		/// <summary>
		/// Meldungstext oder null, wenn es keinen gibt
		/// </summary>
		public static string GetMessage(string id, string language, string mandator)
		{
			return Find("SELECT Mandant, Sprache, Text FROM he_message WHERE MessageID=@Key AND Mandant IN ('*', @Mandant) AND Sprache IN ('*', @Sprache, @Neutral)",
				id, mandator, language);
		}

		private static string Find(string sql, string key, string mandator, string language)
		{
			if (string.IsNullOrEmpty(mandator))
				mandator = ALL;
			if (string.IsNullOrEmpty(language))
				language = ALL;
			// neutrale Sprache: "de-DE" -> "de"
			string neutral = language.IndexOf('-') > 0 ? language.Substring(0, language.IndexOf('-')) : language;

			SqlConnection connection = Persistence.getConnection();
			try
			{
				SqlCommand cmd = new SqlCommand(sql, connection);
				cmd.Parameters.Add("@Key", SqlDbType.NVarChar, 100).Value = key;
				cmd.Parameters.Add("@Mandant", SqlDbType.NVarChar, 50).Value = mandator;
				cmd.Parameters.Add("@Sprache", SqlDbType.NVarChar, 50).Value = language;
				cmd.Parameters.Add("@Neutral", SqlDbType.NVarChar, 50).Value = neutral;

				string result = null;
				int best = int.MaxValue;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						int rank = (Same(reader.GetString(0), mandator) && mandator != ALL ? 0 : 10)
							+ (Same(reader.GetString(1), language) && language != ALL ? 0 : Same(reader.GetString(1), neutral) && neutral != ALL ? 1 : 2);
						if (rank < best)
						{
							best = rank;
							result = reader.IsDBNull(2) ? null : reader.GetString(2);
						}
					}
				}
				return result;
			}
			finally
			{
				Persistence.returnConnection(connection);
			}
		}

		private static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}
}
