using System;
using System.Data;
using System.Data.SqlClient;

namespace Common
{
	/// <summary>
	/// Auftrag an das Provisioning-Backend: eine Zeile der Task-Tabelle (he_task)
	/// </summary>
	public class Task
	{
		/// <summary>"Create", "Modify" oder "Delete"</summary>
		public string Action { get; set; }

		/// <summary>Art des Objekts, z.B. "Msg24Mailbox" oder "Master Admin Tool"</summary>
		public string ObjectTyp { get; set; }

		/// <summary>Kennung des Auslösers bzw. des betroffenen Benutzers</summary>
		public string racf { get; set; }

		public string AdminUserId { get; set; }

		public int CompanyId { get; set; }

		/// <summary>Auftrag als XML (convertToXML des Kommandos)</summary>
		public string Data { get; set; }

		public string Message { get; set; }

		/// <summary>Status, den der Aufrufer dem Auftrag gibt (z.B. "Prepared"); sonst null</summary>
		public string Status { get; set; }

		/// <summary>
		/// Schreibt den Auftrag in die Task-Tabelle; das Backend führt ihn sofort aus
		/// </summary>
		public void insert()
		{
			SqlConnection connection = Persistence.getConnection();
			try
			{
				DateTime now = DateTime.Now;
				SqlCommand cmd = new SqlCommand("INSERT INTO he_task (Action, ObjectTyp, racf, AdminUserId, CompanyId, Data, Message, Status, CreationDate, TerminationDate) VALUES (@Action, @ObjectTyp, @racf, @AdminUserId, @CompanyId, @Data, @Message, @Status, @CreationDate, @TerminationDate)", connection);
				cmd.Parameters.Add("@Action", SqlDbType.NVarChar, 50).Value = Value(Action);
				cmd.Parameters.Add("@ObjectTyp", SqlDbType.NVarChar, 100).Value = Value(ObjectTyp);
				cmd.Parameters.Add("@racf", SqlDbType.NVarChar, 255).Value = Value(racf);
				cmd.Parameters.Add("@AdminUserId", SqlDbType.NVarChar, 50).Value = Value(AdminUserId);
				cmd.Parameters.Add("@CompanyId", SqlDbType.Int).Value = CompanyId;
				cmd.Parameters.Add("@Data", SqlDbType.NVarChar, -1).Value = Value(Data);
				cmd.Parameters.Add("@Message", SqlDbType.NVarChar, 1024).Value = Value(Message);
				cmd.Parameters.Add("@Status", SqlDbType.NVarChar, 50).Value = Value(Status);
				cmd.Parameters.Add("@CreationDate", SqlDbType.DateTime).Value = now;
				cmd.Parameters.Add("@TerminationDate", SqlDbType.DateTime).Value = now;
				cmd.ExecuteNonQuery();
			}
			finally
			{
				Persistence.returnConnection(connection);
			}
		}

		private static object Value(string s)
		{
			return s == null ? (object)DBNull.Value : s;
		}
	}
}
