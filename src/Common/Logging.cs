using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace Common
{
	/// <summary>
	/// Eine Zeile des Protokolls (he_log)
	/// </summary>
	public class Logging
	{
		/// <summary>Status eines fehlgeschlagenen Vorgangs</summary>
		public const string STATUS_ERROR = "Fehler";

		private readonly long id;
		private readonly string action;
		private readonly string attributesStart;
		private readonly string attributesEnd;
		private readonly string status;
		private readonly string message;
		private readonly string mandant;
		private readonly string kunde;
		private readonly string objectTyp;
		private readonly string objectId;
		private readonly string userId;
		private readonly object stateBefore;
		private readonly object stateAfter;

		/// <summary>
		/// Legt den Eintrag an und schreibt ihn sofort (die Aufrufer verwenden das Objekt nicht weiter).
		/// Ein Fehler beim Schreiben geht nur in den Trace, damit er die Fehlerbehandlung des Aufrufers nicht stört.
		/// </summary>
		public Logging(long id, string action, string attributesStart, string attributesEnd, string status, string message,
			string mandant, string kunde, string objectTyp, string objectId, string userId)
			: this(id, action, attributesStart, attributesEnd, status, message, mandant, kunde, objectTyp, objectId, userId, null, null)
		{
			try
			{
				insert();
			}
			catch (Exception e)
			{
				Trace.WriteLine("Logging: Eintrag konnte nicht geschrieben werden: " + e.Message);
			}
		}

		/// <summary>
		/// Legt den Eintrag mit den Zuständen des Objekts vor und nach dem Vorgang an (z.B. Common.User; null erlaubt);
		/// der Aufrufer schreibt ihn mit insert()
		/// </summary>
		public Logging(long id, string action, string attributesStart, string attributesEnd, string status, string message,
			string mandant, string kunde, string objectTyp, string objectId, string userId, object stateBefore, object stateAfter)
		{
			this.id = id;
			this.action = action;
			this.attributesStart = attributesStart;
			this.attributesEnd = attributesEnd;
			this.status = status;
			this.message = message;
			this.mandant = mandant;
			this.kunde = kunde;
			this.objectTyp = objectTyp;
			this.objectId = objectId;
			this.userId = userId;
			this.stateBefore = stateBefore;
			this.stateAfter = stateAfter;
		}

		/// <summary>
		/// Schreibt den Eintrag in die Tabelle he_log
		/// </summary>
		public void insert()
		{
			SqlConnection connection = Persistence.getConnection();
			try
			{
				SqlCommand cmd = new SqlCommand("INSERT INTO he_log (LogDate, RefID, Action, AttributesStart, AttributesEnd, Status, Message, Mandant, Kunde, ObjectTyp, ObjectId, UserId, StateBefore, StateAfter) VALUES (@LogDate, @RefID, @Action, @AttributesStart, @AttributesEnd, @Status, @Message, @Mandant, @Kunde, @ObjectTyp, @ObjectId, @UserId, @StateBefore, @StateAfter)", connection);
				cmd.Parameters.Add("@LogDate", SqlDbType.DateTime).Value = DateTime.Now;
				cmd.Parameters.Add("@RefID", SqlDbType.BigInt).Value = id;
				cmd.Parameters.Add("@Action", SqlDbType.NVarChar, 255).Value = Value(action);
				cmd.Parameters.Add("@AttributesStart", SqlDbType.NVarChar, -1).Value = Value(attributesStart);
				cmd.Parameters.Add("@AttributesEnd", SqlDbType.NVarChar, -1).Value = Value(attributesEnd);
				cmd.Parameters.Add("@Status", SqlDbType.NVarChar, 50).Value = Value(status);
				cmd.Parameters.Add("@Message", SqlDbType.NVarChar, -1).Value = Value(message);
				cmd.Parameters.Add("@Mandant", SqlDbType.NVarChar, 255).Value = Value(mandant);
				cmd.Parameters.Add("@Kunde", SqlDbType.NVarChar, 255).Value = Value(kunde);
				cmd.Parameters.Add("@ObjectTyp", SqlDbType.NVarChar, 255).Value = Value(objectTyp);
				cmd.Parameters.Add("@ObjectId", SqlDbType.NVarChar, 255).Value = Value(objectId);
				cmd.Parameters.Add("@UserId", SqlDbType.NVarChar, 255).Value = Value(userId);
				cmd.Parameters.Add("@StateBefore", SqlDbType.NVarChar, -1).Value = Value(ToXml(stateBefore));
				cmd.Parameters.Add("@StateAfter", SqlDbType.NVarChar, -1).Value = Value(ToXml(stateAfter));
				cmd.ExecuteNonQuery();
			}
			finally
			{
				Persistence.returnConnection(connection);
			}
		}

		/// <summary>
		/// Zustand eines Objekts als XML (null bleibt null)
		/// </summary>
		private static string ToXml(object state)
		{
			if (state == null)
				return null;
			StringWriter text = new StringWriter();
			new XmlSerializer(state.GetType()).Serialize(text, state);
			return text.ToString();
		}

		private static object Value(string s)
		{
			return s == null ? (object)DBNull.Value : s;
		}
	}
}
