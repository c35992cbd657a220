using System.Collections;
using System.Data.SqlClient;

namespace WebServices
{
	/// <summary>
	/// Rufnummern für Unified Messaging (Tabelle he_um): ein Vorrat von Nummern, von denen einem Kunden
	/// welche reserviert werden (Company = Kundennummer, sonst NULL). Eine reservierte Nummer ist belegt,
	/// wenn das Provisioning sie einem Postfach gegeben hat (Mailbox), sonst noch frei.
	/// </summary>
	public class UnifiedMessaging
	{
		/// <summary>
		/// Liest, wie viele Nummern dem Kunden reserviert und wie viele davon noch frei sind;
		/// false, wenn ihm keine Nummer reserviert ist
		/// </summary>
		public bool Get_stillFreeNumbers(DS_User customer, out int numbersReserved, out int numbersFree)
		{
			numbersReserved = 0;
			numbersFree = 0;
			SqlConnection conn = Common.Persistence.getConnection();
			try
			{
				SqlCommand cmd = new SqlCommand("SELECT Mailbox FROM he_um WHERE Company=@Kunde", conn);
				cmd.Parameters.AddWithValue("@Kunde", customer.he_customer[0].Kunde);
				SqlDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					numbersReserved++;
					if (reader.IsDBNull(0))
						numbersFree++;
				}
				reader.Close();
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
			return numbersReserved > 0;
		}

		/// <summary>
		/// Reserviert dem Kunden weitere count Nummern aus dem Vorrat; false, wenn nicht so viele frei sind
		/// </summary>
		public bool Set_Customer_UM_Numbers(DS_User customer, int count)
		{
			return Move(customer, count, "SELECT Number FROM he_um WHERE Company IS NULL ORDER BY Number", customer.he_customer[0].Kunde);
		}

		/// <summary>
		/// Gibt count noch freie Nummern des Kunden an den Vorrat zurück; false, wenn er nicht so viele freie hat
		/// </summary>
		public bool delete_CustomerUM_Numbers(DS_User customer, int count)
		{
			return Move(customer, count, "SELECT Number FROM he_um WHERE Company=@Kunde AND Mailbox IS NULL ORDER BY Number", null);
		}

		/// <summary>
		/// Setzt Company der ersten count Nummern, die select liefert, in einer Transaktion auf company (null = frei)
		/// </summary>
		private bool Move(DS_User customer, int count, string select, string company)
		{
			SqlConnection conn = Common.Persistence.getConnection();
			try
			{
				SqlTransaction tx = conn.BeginTransaction();
				SqlCommand cmd = new SqlCommand(select, conn, tx);
				cmd.Parameters.AddWithValue("@Kunde", customer.he_customer[0].Kunde);
				ArrayList numbers = new ArrayList();
				SqlDataReader reader = cmd.ExecuteReader();
				while (numbers.Count < count && reader.Read())
					numbers.Add(reader.GetString(0));
				reader.Close();
				if (numbers.Count < count)
				{
					tx.Rollback();
					return false;
				}
				foreach (string number in numbers)
				{
					SqlCommand update = new SqlCommand("UPDATE he_um SET Company=@Company WHERE Number=@Number", conn, tx);
					update.Parameters.AddWithValue("@Company", company == null ? (object)System.DBNull.Value : company);
					update.Parameters.AddWithValue("@Number", number);
					update.ExecuteNonQuery();
				}
				tx.Commit();
				return true;
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
		}
	}
}
