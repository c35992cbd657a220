using System;
using System.Collections;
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

		/// <summary>Termin: frühestens dann führt das Backend den Auftrag aus (ohne Angabe sofort)</summary>
		public DateTime TerminationDate { get; set; } = DateTime.Now;

		/// <summary>Aufträge, die erst nach diesem ausgeführt werden (ParentTaskID)</summary>
		private readonly ArrayList dependingTasks = new ArrayList();

		/// <summary>
		/// Hängt einen Auftrag an, der auf diesen wartet; insert() schreibt ihn mit
		/// </summary>
		public void AddDependingTask(Task task)
		{
			dependingTasks.Add(task);
		}

		/// <summary>
		/// Schreibt den Auftrag und die von ihm abhängigen in einer Transaktion in die Task-Tabelle
		/// </summary>
		public void insert()
		{
			SqlConnection connection = Persistence.getConnection();
			try
			{
				SqlTransaction transaction = connection.BeginTransaction();
				insert(connection, transaction, null);
				transaction.Commit();
			}
			finally
			{
				Persistence.returnConnection(connection);
			}
		}

		private void insert(SqlConnection connection, SqlTransaction transaction, object parentTaskId)
		{
			DateTime now = DateTime.Now;
			SqlCommand cmd = new SqlCommand("INSERT INTO he_task (ParentTaskID, Action, ObjectTyp, racf, AdminUserId, CompanyId, Data, Message, Status, CreationDate, TerminationDate) VALUES (@ParentTaskID, @Action, @ObjectTyp, @racf, @AdminUserId, @CompanyId, @Data, @Message, @Status, @CreationDate, @TerminationDate); SELECT SCOPE_IDENTITY()", connection, transaction);
			cmd.Parameters.Add("@ParentTaskID", SqlDbType.Int).Value = parentTaskId ?? DBNull.Value;
			cmd.Parameters.Add("@Action", SqlDbType.NVarChar, 50).Value = Value(Action);
			cmd.Parameters.Add("@ObjectTyp", SqlDbType.NVarChar, 100).Value = Value(ObjectTyp);
			cmd.Parameters.Add("@racf", SqlDbType.NVarChar, 255).Value = Value(racf);
			cmd.Parameters.Add("@AdminUserId", SqlDbType.NVarChar, 50).Value = Value(AdminUserId);
			cmd.Parameters.Add("@CompanyId", SqlDbType.Int).Value = CompanyId;
			cmd.Parameters.Add("@Data", SqlDbType.NVarChar, -1).Value = Value(Data);
			cmd.Parameters.Add("@Message", SqlDbType.NVarChar, 1024).Value = Value(Message);
			cmd.Parameters.Add("@Status", SqlDbType.NVarChar, 50).Value = Value(Status);
			cmd.Parameters.Add("@CreationDate", SqlDbType.DateTime).Value = now;
			cmd.Parameters.Add("@TerminationDate", SqlDbType.DateTime).Value = TerminationDate;
			int taskId = Convert.ToInt32(cmd.ExecuteScalar());
			foreach (Task task in dependingTasks)
				task.insert(connection, transaction, taskId);
		}

		private static object Value(string s)
		{
			return s == null ? (object)DBNull.Value : s;
		}
	}
}
