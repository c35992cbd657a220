using System.Data;
using System.Data.SqlClient;

namespace Common.BusinessObjects
{
	/// <summary>
	/// Ein Land aus der Tabelle he_country, mit den Werten für die Attribute c, countryCode und co im Active Directory
	/// </summary>
	public class Country
	{
		/// <summary>Ländercode ISO 3166, z.B. DE (Attribut c)</summary>
		public string IsoCode { get; set; }

		/// <summary>Numerischer Ländercode ISO 3166, z.B. 276 (Attribut countryCode)</summary>
		public int CountryCode { get; set; }

		/// <summary>Name des Landes (Attribut co)</summary>
		public string Description { get; set; }

		/// <summary>
		/// Liest das Land; null, wenn es die CountryID nicht gibt
		/// </summary>
		public static Country findCountryById(int id)
		{
			SqlConnection connection = Persistence.getConnection();
			try
			{
				SqlCommand cmd = new SqlCommand("SELECT IsoCode, CountryCode, Description FROM he_country WHERE CountryID=@CountryID", connection);
				cmd.Parameters.Add("@CountryID", SqlDbType.Int).Value = id;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (!reader.Read())
						return null;
					Country country = new Country();
					country.IsoCode = reader.GetString(0);
					country.CountryCode = reader.GetInt32(1);
					country.Description = reader.GetString(2);
					return country;
				}
			}
			finally
			{
				Persistence.returnConnection(connection);
			}
		}
	}
}
