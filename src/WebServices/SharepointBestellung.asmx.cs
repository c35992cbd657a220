/*
 * Stores orders in table hsp_bestellung and moves them through their lifecycle. addHSPBestellung
 * inserts the first row of the passed dataset, stamps both dates with the current time and mails a
 * confirmation to the applicant. process_HSP_confirmation sets the status to 1 through
 * updateStatusHSPBestellung, then mails login data to the applicant and a summary to the
 * administrator. getHSPBestellung reads one order back by ID through the designer-built adapter.
 * Each web method mails any exception through SendErrorMail and rethrows it, so callers still
 * receive the failure.
 */
namespace WebServices
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Web;
	using System.Web.Services;
	using System.Data.SqlClient;
	
	using Common;
	public class SharepointBestellung : WebServiceBase
	{
	
	
		/// <summary>
		/// Only the designer wires this connection in; getHSPBestellung swaps the select command
		/// onto a connection from Persistence before every fill.
		/// </summary>
		private SqlConnection sqlConnection1;
		private SqlDataAdapter sda_hsp_best;
		private SqlCommand sqlSelectCommand1;
		/// <summary>
		/// getHSPBestellung replaces this with a fresh dataset on each call, so rows from an
		/// earlier call on the same instance never pile up.
		/// </summary>
		private WebServices.HSPBestellungDataSet ds_hspBes;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public SharepointBestellung()
		{
			InitializeComponent();

		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.sqlConnection1 = new System.Data.SqlClient.SqlConnection();
			this.sda_hsp_best = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
			this.ds_hspBes = new WebServices.HSPBestellungDataSet();
			((System.ComponentModel.ISupportInitialize)(this.ds_hspBes)).BeginInit();
			// 
			// sqlConnection1
			// 
			this.sqlConnection1.ConnectionString = "workstation id=db01.example;packet size=4096;integrated security=SSPI;data sourc" +
				"e=db01.example;persist security info=False;initial catalog=Webfrontend";
			// 
			// sda_hsp_best
			// 
			this.sda_hsp_best.SelectCommand = this.sqlSelectCommand1;
			this.sda_hsp_best.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																								   new System.Data.Common.DataTableMapping("Table", "hsp_bestellung", new System.Data.Common.DataColumnMapping[] {
																																																	  new System.Data.Common.DataColumnMapping("ID", "ID"),
																																																	  new System.Data.Common.DataColumnMapping("Status", "Status"),
																																																	  new System.Data.Common.DataColumnMapping("Creation_Date", "Creation_Date"),
																																																	  new System.Data.Common.DataColumnMapping("Update_Date", "Update_Date"),
																																																	  new System.Data.Common.DataColumnMapping("SLA", "SLA"),
																																																	  new System.Data.Common.DataColumnMapping("Anrede", "Anrede"),
																																																	  new System.Data.Common.DataColumnMapping("Vorname", "Vorname"),
																																																	  new System.Data.Common.DataColumnMapping("Nachname", "Nachname"),
																																																	  new System.Data.Common.DataColumnMapping("Firma", "Firma"),
																																																	  new System.Data.Common.DataColumnMapping("Position", "Position"),
																																																	  new System.Data.Common.DataColumnMapping("EMail", "EMail"),
																																																	  new System.Data.Common.DataColumnMapping("Telefonnummer", "Telefonnummer"),
																																																	  new System.Data.Common.DataColumnMapping("Fax", "Fax"),
																																																	  new System.Data.Common.DataColumnMapping("Strasse", "Strasse"),
																																																	  new System.Data.Common.DataColumnMapping("PLZ", "PLZ"),
																																																	  new System.Data.Common.DataColumnMapping("Ort", "Ort"),
																																																	  new System.Data.Common.DataColumnMapping("Bundesland", "Bundesland"),
																																																	  new System.Data.Common.DataColumnMapping("Staat", "Staat"),
																																																	  new System.Data.Common.DataColumnMapping("TR_Name", "TR_Name"),
																																																	  new System.Data.Common.DataColumnMapping("TR_InhaberName", "TR_InhaberName"),
																																																	  new System.Data.Common.DataColumnMapping("TR_InhaberEMail", "TR_InhaberEMail"),
																																																	  new System.Data.Common.DataColumnMapping("Kommentar", "Kommentar")})});
			// 
			// sqlSelectCommand1
			// 
			this.sqlSelectCommand1.CommandText = "SELECT ID, Status, Creation_Date, Update_Date, SLA, Anrede, Vorname, Nachname, F" +
				"irma, Position, EMail, Telefonnummer, Fax, Strasse, PLZ, Ort, Bundesland, Staat," +
				" TR_Name, TR_InhaberName, TR_InhaberEMail, Kommentar FROM hsp_bestellung WHERE (" +
				"ID = @ID)";
			this.sqlSelectCommand1.Connection = this.sqlConnection1;
			this.sqlSelectCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ID", System.Data.SqlDbType.VarChar, 50, "ID"));
			// 
			// ds_hspBes
			// 
			this.ds_hspBes.DataSetName = "HSPBestellungDataSet";
			this.ds_hspBes.Locale = new System.Globalization.CultureInfo("en-US");
			((System.ComponentModel.ISupportInitialize)(this.ds_hspBes)).EndInit();

		}
		#endregion

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent never assigns components, so this branch is skipped and only the
			// base class cleanup runs.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		#region Webdienst-Methoden
		

		/// <summary>
		/// Reads only row 0 of hsp_bestellung: an empty table makes the indexer throw, and any
		/// further rows are ignored. The method returns true on success and otherwise throws; it
		/// never returns false.
		/// </summary>
		[WebMethod]public bool addHSPBestellung (WebServices.HSPBestellungDataSet HSPBestellung)
		{
			try
			{
				// One captured time feeds both Creation_Date and Update_Date, so a new row starts
				// with identical values in both.
				DateTime timeNow = DateTime.Now;
				SqlConnection connection = Persistence.getConnection();
			
				string strSql = "INSERT INTO hsp_bestellung(ID,status,Creation_Date,Update_Date,SLA,Anrede,Vorname,Nachname,Firma,Position,EMail,Telefonnummer,Fax,Strasse,PLZ,Ort,Bundesland,Staat,TR_Name,TR_InhaberName,TR_InhaberEMail,Kommentar) VALUES (@ID,@Status,@Creation_Date,@Update_Date,@SLA,@Anrede,@Vorname,@Nachname,@Firma,@Position,@EMail,@Telefonnummer,@Fax,@Strasse,@PLZ,@Ort,@Bundesland,@Staat,@TR_Name,@TR_InhaberName,@TR_InhaberEMail,@Kommentar)";

				SqlCommand commandInsert = new SqlCommand(strSql, connection);
				// ID is passed without a null check, unlike every other column, so the caller must
				// set it.
				commandInsert.Parameters.Add("@ID",HSPBestellung.hsp_bestellung[0].ID);
				// A null Status becomes 0 and each null text column becomes an empty string, so
				// none of these columns receives DBNull from this insert.
				commandInsert.Parameters.Add("@Status",(HSPBestellung.hsp_bestellung[0].IsStatusNull()?0:HSPBestellung.hsp_bestellung[0].Status));
				commandInsert.Parameters.Add("@Creation_Date",timeNow);
                commandInsert.Parameters.Add("@Update_Date",timeNow);
				commandInsert.Parameters.Add("@SLA",(HSPBestellung.hsp_bestellung[0].IsSLANull()?"":HSPBestellung.hsp_bestellung[0].SLA));
                commandInsert.Parameters.Add("@Anrede",(HSPBestellung.hsp_bestellung[0].IsAnredeNull()?"":HSPBestellung.hsp_bestellung[0].Anrede));
				commandInsert.Parameters.Add("@Vorname",(HSPBestellung.hsp_bestellung[0].IsVornameNull()?"":HSPBestellung.hsp_bestellung[0].Vorname));
				commandInsert.Parameters.Add("@Nachname",(HSPBestellung.hsp_bestellung[0].IsNachnameNull()?"":HSPBestellung.hsp_bestellung[0].Nachname));
				commandInsert.Parameters.Add("@Firma",(HSPBestellung.hsp_bestellung[0].IsFirmaNull()?"":HSPBestellung.hsp_bestellung[0].Firma));
				commandInsert.Parameters.Add("@Position",(HSPBestellung.hsp_bestellung[0].IsPositionNull()?"":HSPBestellung.hsp_bestellung[0].Position));
				commandInsert.Parameters.Add("@EMail",(HSPBestellung.hsp_bestellung[0].IsEMailNull()?"":HSPBestellung.hsp_bestellung[0].EMail));
				commandInsert.Parameters.Add("@Telefonnummer",(HSPBestellung.hsp_bestellung[0].IsTelefonnummerNull()?"":HSPBestellung.hsp_bestellung[0].Telefonnummer));
				commandInsert.Parameters.Add("@Fax",(HSPBestellung.hsp_bestellung[0].IsFaxNull()?"":HSPBestellung.hsp_bestellung[0].Fax));
				commandInsert.Parameters.Add("@Strasse",(HSPBestellung.hsp_bestellung[0].IsStrasseNull()?"":HSPBestellung.hsp_bestellung[0].Strasse));
				commandInsert.Parameters.Add("@PLZ",(HSPBestellung.hsp_bestellung[0].IsPLZNull()?"":HSPBestellung.hsp_bestellung[0].PLZ));
				commandInsert.Parameters.Add("@Ort",(HSPBestellung.hsp_bestellung[0].IsOrtNull()?"":HSPBestellung.hsp_bestellung[0].Ort));
				commandInsert.Parameters.Add("@Bundesland",(HSPBestellung.hsp_bestellung[0].IsBundeslandNull()?"":HSPBestellung.hsp_bestellung[0].Bundesland));
				commandInsert.Parameters.Add("@Staat",(HSPBestellung.hsp_bestellung[0].IsStaatNull()?"":HSPBestellung.hsp_bestellung[0].Staat));
				commandInsert.Parameters.Add("@TR_Name",(HSPBestellung.hsp_bestellung[0].IsTR_NameNull()?"":HSPBestellung.hsp_bestellung[0].TR_Name));
				commandInsert.Parameters.Add("@TR_InhaberName",(HSPBestellung.hsp_bestellung[0].IsTR_InhaberNameNull()?"":HSPBestellung.hsp_bestellung[0].TR_InhaberName));
				commandInsert.Parameters.Add("@TR_InhaberEMail",(HSPBestellung.hsp_bestellung[0].IsTR_InhaberEMailNull()?"":HSPBestellung.hsp_bestellung[0].TR_InhaberEMail));
				commandInsert.Parameters.Add("@Kommentar",(HSPBestellung.hsp_bestellung[0].IsKommentarNull()?"":HSPBestellung.hsp_bestellung[0].Kommentar));
			
				commandInsert.ExecuteNonQuery();
				// The connection goes back to Persistence before mailing, so a slow mail server
				// does not hold it.
				Persistence.returnConnection (connection);
			
				// final mail
				sendConfirmationMail(HSPBestellung);
			
				
				return true;
		
			}
			catch(Exception ex)
			{
                // sendConfirmationMail runs inside the same try block, so an exception here can
                // arrive after the row has already been inserted.
                SendErrorMail(this, ex);
			
				throw(ex);
			}
		}

		/// <summary>
		/// Changes only status and Update_Date of the row whose ID matches row 0. If no row
		/// matches, ExecuteNonQuery affects zero rows, that count is ignored, and the method still
		/// returns true.
		/// </summary>
		[WebMethod]public bool updateStatusHSPBestellung (WebServices.HSPBestellungDataSet HSPBestellung, int newStatus)
		{
			try
			{
				DateTime timeNow = DateTime.Now;
				SqlConnection connection = Persistence.getConnection();
			
				string strSql = "UPDATE hsp_bestellung SET status=@status,Update_Date=@Update_Date where ID=@ID";

				SqlCommand commandUpdate = new SqlCommand(strSql, connection);

				commandUpdate.Parameters.Add("@ID",HSPBestellung.hsp_bestellung[0].ID);
				commandUpdate.Parameters.Add("@Status", newStatus);
				commandUpdate.Parameters.Add("@Update_Date",timeNow);
			
				commandUpdate.ExecuteNonQuery();
				Persistence.returnConnection (connection);
			
				return true;
		
			}
			catch(Exception ex)
			{
                SendErrorMail(this, ex);
			
				throw(ex);
			}
		}

		/// <summary>
		/// The status is set to 1 before any mail goes out, so a mail failure leaves the order
		/// confirmed in the table without notifications.
		/// </summary>
		[WebMethod]public bool process_HSP_confirmation (WebServices.HSPBestellungDataSet HSPBestellung, string loginname, string passwort)
		{
			try
			{
				// An exception from this call has already been mailed by
				// updateStatusHSPBestellung, and this method's catch mails it again.
				updateStatusHSPBestellung(HSPBestellung, 1);
				send_Information_Mails(HSPBestellung,loginname,passwort);
				return true;
		
			}
			catch(Exception ex)
			{
                SendErrorMail(this, ex);
			
				throw(ex);
			}
		}

		/// <summary>
		/// Returns a dataset whose hsp_bestellung table is empty when no row matches; the ID
		/// travels as VarChar of length 50.
		/// </summary>
		[WebMethod]public HSPBestellungDataSet getHSPBestellung (string ID)
		{
			try
			{
				ds_hspBes = new HSPBestellungDataSet();
				SqlConnection connection = Persistence.getConnection();
				sda_hsp_best.SelectCommand.Connection = connection;
				// The adapter and its parameter are shared across calls on this instance, so the
				// value is overwritten each time before Fill.
				sda_hsp_best.SelectCommand.Parameters["@ID"].Value = ID;
				this.sda_hsp_best.Fill(this.ds_hspBes);
			
				Persistence.returnConnection (connection);
			
				return ds_hspBes;
			}
			catch (Exception ex)
			{
                SendErrorMail(this, ex);
			
				throw(ex);

			}
		}
		#endregion

		/// <summary>
		/// The template from HSP_CONF_MAIL_BODY is filled by position: {0} Anrede, {1} Nachname,
		/// {2} Vorname, {3} Firma, {4} Position, {5} EMail, {6} Telefonnummer, {7} Fax, {8}
		/// Strasse, {9} PLZ, {10} Ort, {11} Bundesland, {12} Staat, {13} SLA, {14} TR_Name, {15}
		/// TR_InhaberName, {16} TR_InhaberEMail, {17} link. The link is the Link_HSP_Confirmation
		/// setting with the ID appended: a setting of "X" and ID "42" give "X42". A placeholder
		/// above {17} makes String.Format throw.
		/// </summary>
		private void sendConfirmationMail (HSPBestellungDataSet HSPBestellung)
		{
			ParameterWebService param = new ParameterWebService();
			MailWebService mail = new MailWebService();

			// create message body from db
			string messageBody = param.getMessageString("HSP_CONF_MAIL_BODY", "*");

			// inject parameters
			string bodyText=String.Format(messageBody,(HSPBestellung.hsp_bestellung[0].IsAnredeNull()?"":HSPBestellung.hsp_bestellung[0].Anrede),
				(HSPBestellung.hsp_bestellung[0].IsNachnameNull()?"":HSPBestellung.hsp_bestellung[0].Nachname),
				(HSPBestellung.hsp_bestellung[0].IsVornameNull()?"":HSPBestellung.hsp_bestellung[0].Vorname),
				(HSPBestellung.hsp_bestellung[0].IsFirmaNull()?"":HSPBestellung.hsp_bestellung[0].Firma),
				(HSPBestellung.hsp_bestellung[0].IsPositionNull()?"":HSPBestellung.hsp_bestellung[0].Position),
				(HSPBestellung.hsp_bestellung[0].IsEMailNull()?"":HSPBestellung.hsp_bestellung[0].EMail),
				(HSPBestellung.hsp_bestellung[0].IsTelefonnummerNull()?"":HSPBestellung.hsp_bestellung[0].Telefonnummer),
				(HSPBestellung.hsp_bestellung[0].IsFaxNull()?"":HSPBestellung.hsp_bestellung[0].Fax),
				(HSPBestellung.hsp_bestellung[0].IsStrasseNull()?"":HSPBestellung.hsp_bestellung[0].Strasse),
				(HSPBestellung.hsp_bestellung[0].IsPLZNull()?"":HSPBestellung.hsp_bestellung[0].PLZ),
				(HSPBestellung.hsp_bestellung[0].IsOrtNull()?"":HSPBestellung.hsp_bestellung[0].Ort),
				(HSPBestellung.hsp_bestellung[0].IsBundeslandNull()?"":HSPBestellung.hsp_bestellung[0].Bundesland),
				(HSPBestellung.hsp_bestellung[0].IsStaatNull()?"":HSPBestellung.hsp_bestellung[0].Staat),
				(HSPBestellung.hsp_bestellung[0].IsSLANull()?"":HSPBestellung.hsp_bestellung[0].SLA),
				(HSPBestellung.hsp_bestellung[0].IsTR_NameNull()?"":HSPBestellung.hsp_bestellung[0].TR_Name),
				(HSPBestellung.hsp_bestellung[0].IsTR_InhaberNameNull()?"":HSPBestellung.hsp_bestellung[0].TR_InhaberName),
				(HSPBestellung.hsp_bestellung[0].IsTR_InhaberEMailNull()?"":HSPBestellung.hsp_bestellung[0].TR_InhaberEMail),
				String.Concat(System.Configuration.ConfigurationSettings.AppSettings.Get("Link_HSP_Confirmation"),HSPBestellung.hsp_bestellung[0].ID));
			
			// The recipient is row 0's EMail, read without the null check the body uses. The
			// sender comes from the Sender_HSP_Confirmation setting and the subject from
			// HSP_CONF_MAIL_SUBJECT.
			mail.sendMail(System.Configuration.ConfigurationSettings.AppSettings.Get("Sender_HSP_Confirmation"), 
				HSPBestellung.hsp_bestellung[0].EMail,
				param.getMessageString("HSP_CONF_MAIL_SUBJECT","*"),
				bodyText);

		}
		/// <summary>
		/// Sends two mails with the same sender setting. The applicant template takes {0} start
		/// page link, {1} loginname and {2} passwort. The admin template takes the same {0} to {16}
		/// order fields as the confirmation mail, then {17} start page link, {18} loginname and
		/// {19} passwort.
		/// </summary>
		private void send_Information_Mails (HSPBestellungDataSet HSPBestellung, string loginname, string passwort)
		{
			ParameterWebService param = new ParameterWebService();
			MailWebService mail = new MailWebService();


			//////////////////////////
			// send information to applicant
			//////////////////////////

			// create message body from db
			string messageBody = param.getMessageString("HSP_INFO_MAIL_BODY", "*");

			// inject parameters
			string bodyText=String.Format(messageBody,System.Configuration.ConfigurationSettings.AppSettings.Get("Link_HSP_Startpage"),loginname,passwort);
			
			// The applicant mail goes first, so if it throws the administrator mail is never sent.
			mail.sendMail(System.Configuration.ConfigurationSettings.AppSettings.Get("Sender_HSP_Confirmation"), 
				HSPBestellung.hsp_bestellung[0].EMail,
				param.getMessageString("HSP_INFO_MAIL_SUBJECT","*"),
				bodyText);

			//////////////////////////
			// send information to admin
			//////////////////////////
			// create message body from db
			messageBody = param.getMessageString("HSP_ADMIN_MAIL_BODY", "*");

			// inject parameters
			bodyText=String.Format(messageBody,(HSPBestellung.hsp_bestellung[0].IsAnredeNull()?"":HSPBestellung.hsp_bestellung[0].Anrede),
				(HSPBestellung.hsp_bestellung[0].IsNachnameNull()?"":HSPBestellung.hsp_bestellung[0].Nachname),
				(HSPBestellung.hsp_bestellung[0].IsVornameNull()?"":HSPBestellung.hsp_bestellung[0].Vorname),
				(HSPBestellung.hsp_bestellung[0].IsFirmaNull()?"":HSPBestellung.hsp_bestellung[0].Firma),
				(HSPBestellung.hsp_bestellung[0].IsPositionNull()?"":HSPBestellung.hsp_bestellung[0].Position),
				(HSPBestellung.hsp_bestellung[0].IsEMailNull()?"":HSPBestellung.hsp_bestellung[0].EMail),
				(HSPBestellung.hsp_bestellung[0].IsTelefonnummerNull()?"":HSPBestellung.hsp_bestellung[0].Telefonnummer),
				(HSPBestellung.hsp_bestellung[0].IsFaxNull()?"":HSPBestellung.hsp_bestellung[0].Fax),
				(HSPBestellung.hsp_bestellung[0].IsStrasseNull()?"":HSPBestellung.hsp_bestellung[0].Strasse),
				(HSPBestellung.hsp_bestellung[0].IsPLZNull()?"":HSPBestellung.hsp_bestellung[0].PLZ),
				(HSPBestellung.hsp_bestellung[0].IsOrtNull()?"":HSPBestellung.hsp_bestellung[0].Ort),
				(HSPBestellung.hsp_bestellung[0].IsBundeslandNull()?"":HSPBestellung.hsp_bestellung[0].Bundesland),
				(HSPBestellung.hsp_bestellung[0].IsStaatNull()?"":HSPBestellung.hsp_bestellung[0].Staat),
				(HSPBestellung.hsp_bestellung[0].IsSLANull()?"":HSPBestellung.hsp_bestellung[0].SLA),
				(HSPBestellung.hsp_bestellung[0].IsTR_NameNull()?"":HSPBestellung.hsp_bestellung[0].TR_Name),
				(HSPBestellung.hsp_bestellung[0].IsTR_InhaberNameNull()?"":HSPBestellung.hsp_bestellung[0].TR_InhaberName),
				(HSPBestellung.hsp_bestellung[0].IsTR_InhaberEMailNull()?"":HSPBestellung.hsp_bestellung[0].TR_InhaberEMail),
				System.Configuration.ConfigurationSettings.AppSettings.Get("Link_HSP_Startpage"),
				loginname,
				passwort);

			// Addressed to the Administrator_Email setting rather than to the applicant, with
			// subject HSP_ADMIN_MAIL_SUBJECT.
			mail.sendMail(System.Configuration.ConfigurationSettings.AppSettings.Get("Sender_HSP_Confirmation"), 
				System.Configuration.ConfigurationSettings.AppSettings.Get("Administrator_Email"),
				param.getMessageString("HSP_ADMIN_MAIL_SUBJECT","*"),
				bodyText);

		}
	}
}
