using System.Configuration;
using System.Data.SqlClient;

namespace Common
{
	/// <summary>
	/// Verbindungen zur Datenbank (Connection String "Persistence" der web.config)
	/// </summary>
	public class Persistence
	{
		/// <summary>
		/// Liefert eine geöffnete Verbindung
		/// </summary>
		public static SqlConnection getConnection()
		{
			SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Persistence"].ConnectionString);
			connection.Open();
			return connection;
		}

		/// <summary>
		/// Gibt die Verbindung zurück (null ist erlaubt)
		/// </summary>
		public static void returnConnection(SqlConnection connection)
		{
			if (connection != null)
				connection.Close();
		}
	}
}
