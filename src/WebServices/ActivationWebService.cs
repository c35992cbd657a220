/*
 * Exposes SOAP web methods that check an MSISDN and its password against the he_msisdn table and
 * then bind that MSISDN to a customer. Authenticate returns a dataset that the caller sends back,
 * and every other web method passes it to IsAuthenticated, which runs Authenticate again before
 * doing anything. BindMsisdn and CreateCustomer do all their writes on one connection and one
 * transaction: they bind the row, read its MailboxCount and recompute the customer's mailbox
 * limit, then commit or roll back as a whole. SMS messages go out as mail to a gateway address
 * built from app settings. Connections come from Persistence.getConnection and are handed back in
 * finally blocks, and errors are reported through SendErrorMail.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mail;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using Common;
using Common.Exceptions;

namespace WebServices
{
	public class ActivationWebService : WebServiceBase
	{
		private System.ComponentModel.IContainer components = null;

		public ActivationWebService()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}

		#endregion

		/// <summary>
		/// Returns null unless exactly one he_msisdn row matches both the normalized MSISDN and the
		/// password. On a match it returns that row together with a Language row that holds the
		/// requested language.
		/// </summary>
		[WebMethod]
		public ActivationAuthenticationDataset Authenticate(string msisdn, string password, string language)
		{
			// step 1 - eliminate area code
			if (msisdn != null && msisdn.Length > 3){
				// Only values longer than three characters are changed. "+4123" loses the "+" and
				// becomes "4123", and "004123" loses the "00" and also becomes "4123". Because the
				// query below compares for equality, stored MSISDNs only match in this stripped
				// form.
				if (msisdn.Substring(0, 2).Equals("+4")) {
					msisdn = msisdn.Substring(1, msisdn.Length - 1);
				}
				else if (msisdn.Substring(0, 3).Equals("004")) {
					msisdn = msisdn.Substring(2, msisdn.Length - 2);
				}
			}

			SqlConnection conn = null;
			try{
				ActivationAuthenticationDataset ds = new ActivationAuthenticationDataset();
				conn = Persistence.getConnection();

				string sql = "select * from he_msisdn where MSISDN=@Msisdn and Password=@Password";
				SqlCommand cmd = new SqlCommand(sql, conn);
				cmd.Parameters.Add("@Msisdn", msisdn);
				cmd.Parameters.Add("@Password", password);

				SqlDataAdapter da = new SqlDataAdapter(cmd);
				da.Fill(ds.he_msisdn);

				// Zero or several matches give null, and the finally block still returns the
				// connection.
				if (ds.he_msisdn.Rows.Count != 1){
					return null;
				}

				// Makes sure the first Language row carries the requested language, which
				// GetLanguage reads back later.
				if (ds.Language.Rows.Count == 0){
					ds.Language.AddLanguageRow(language);
				}
				else{
					ds.Language[0].Language = language;
				}

				return ds;
			}
			catch(Exception e){
				SendErrorMail(this, e);
				throw e;
			}
			finally{
				Persistence.returnConnection(conn);
			}
		}

		/// <summary>
		/// The checks run in a fixed order: MSISDN credentials, then the customer's user logon,
		/// then the unbound state. The first one that fails returns false before anything is
		/// written.
		/// </summary>
		[WebMethod]
		public bool BindMsisdn(ActivationAuthenticationDataset aads, DS_User customer){
			he_login login = new he_login();

			if (!IsAuthenticated(aads)){
				return false;
			}

			DS_User user = login.he_logon(customer.he_User[0].Mandant, customer.he_User[0].Name, customer.he_User[0].Password);
			if (user == null || user.he_User.Count != 1) {
				return false;
			}

			// This check runs on its own pooled connection before the transaction below starts.
			if (!IsMsisdnUnbound(aads.he_msisdn[0].MSISDN)) {
				return false;
			}

			SqlConnection conn = null;
			SqlTransaction sqlTransaction = null;
			try{
				conn = Persistence.getConnection();
				// The bind, the count read and the mailbox update all share this transaction, and
				// Commit runs only after all three succeed.
				sqlTransaction = conn.BeginTransaction();

				BindMsisdnToCustomer(aads, user, conn, sqlTransaction);
				int msisdnMailboxCount = GetMsisdnMailboxCount(aads.he_msisdn[0].MSISDN, conn, sqlTransaction);
				
				IncreaseMailboxCount(user.he_customer[0].Kunde, user.he_customer[0].Mandant, msisdnMailboxCount, conn, sqlTransaction);
				sqlTransaction.Commit();
			}
			catch (Exception e){
				sqlTransaction.Rollback();
				SendErrorMail(this, e);
				throw e;
			}
			finally{
				Persistence.returnConnection(conn);
			}

			return true;
		}

		/// <summary>
		/// Create Customer & Belonging Admin User, then bind MSISDN
		/// </summary>
		[WebMethod]
		public DS_User CreateCustomer(ActivationAuthenticationDataset aads, DS_User customerData, AdminUserDataSet auds){
			// Returns the new admin user's logon dataset on success. It returns null when
			// authentication fails or on any error other than a duplicate user id, and a duplicate
			// user id becomes a SOAP client fault.
			SqlConnection conn = null;
			SqlTransaction sqlTransaction = null;
			DS_User user = null;
			he_login loginService = new he_login();

			if (!IsAuthenticated(aads)){
				return null;
			}

			try{
				conn = Common.Persistence.getConnection();
				sqlTransaction = conn.BeginTransaction();

				DS_User customerDataAdmin = loginService.AuthorizedCreateCustomer(customerData, conn, sqlTransaction);
				// The admin user needs the Kunde key of the customer created just above, so
				// AuthorizedAddAdminUser must run after AuthorizedCreateCustomer.
				auds.AdminUserTable[0].Kunde = customerDataAdmin.he_customer[0].Kunde;
				loginService.AuthorizedAddAdminUser(auds, conn, sqlTransaction);
				// The count is read before the bind here. BindMsisdnToCustomer never writes
				// MailboxCount, so the value is the same as in BindMsisdn.
				int msisdnMailboxCount = GetMsisdnMailboxCount(aads.he_msisdn[0].MSISDN, conn, sqlTransaction);
				BindMsisdnToCustomer(aads, customerDataAdmin, conn, sqlTransaction);
				IncreaseMailboxCount(customerDataAdmin.he_customer[0].Kunde, customerDataAdmin.he_customer[0].Mandant, msisdnMailboxCount, conn, sqlTransaction);
				sqlTransaction.Commit();
				// The logon runs after Commit, so it sees the committed customer and admin user.
				user = loginService.he_logon(auds.AdminUserTable[0].Mandant, auds.AdminUserTable[0].Name, auds.AdminUserTable[0].Password);
			}
			catch(Common.Exceptions.UserIdNotUniqueException uide){
				sqlTransaction.Rollback();
				throw new SoapException(UserIdNotUniqueException.MSG_USER_ALREADY_EXISTS, SoapException.ClientFaultCode, uide);
			}
			catch (Exception e){
				// After a commit or rollback the transaction's Connection is null, so this rolls
				// back only while the transaction is still open. The error is mailed and
				// swallowed, and the method returns null.
				if (sqlTransaction.Connection != null) sqlTransaction.Rollback();
				SendErrorMail(this, e);
				user = null;
			}
			finally{
				Persistence.returnConnection(conn);
			}

			return user;
		}

		[WebMethod]
		public bool SendSMS(ActivationAuthenticationDataset aads, String subject, String body){
			if (!IsAuthenticated(aads)){
				return false;
			}

			try
			{
				MailMessage mail = new MailMessage();
				// The SMS_Gateway setting is a format string, and its {0} is replaced by the
				// adjusted MSISDN to form the mail recipient.
				mail.To = String.Format(System.Configuration.ConfigurationSettings.AppSettings.Get("SMS_Gateway"), PhoneNumberProcessor.Adjust(aads.he_msisdn[0].MSISDN));
				mail.From = Common.GlobalConfig.Instance.ConfigData.Administrator_Email; // Admin
				mail.Subject = subject;
				mail.BodyFormat=MailFormat.Text;
				mail.Body = body;
				SmtpDirect.SimpleSend(mail);

				return true;
			}
			catch (Exception e){
				SendErrorMail(this, e);
				// Send failures are mailed and reported as false instead of being thrown.
				return false;
			}
		}


		/// <summary>
		/// Resends MSISDN and password by SMS to unbound rows with ComPro24State 0 and
		/// TechnicalState 3 whose UpdateDate, or Date when UpdateDate is null, is at least
		/// AnzahlTage days old. For example, with AnzahlTage 7 and UpdateDate eight days ago,
		/// DATEDIFF gives 8, which is at least 7, so the row is resent. Stamping UpdateDate after
		/// each send makes the next resend wait another AnzahlTage days.
		/// </summary>
		[WebMethod]
		public bool RepeatActivationSMS(int AnzahlTage){

			SqlConnection conn = null;
			try{
				ActivationAuthenticationDataset ds = new ActivationAuthenticationDataset();
				conn = Common.Persistence.getConnection();
				
				string sql = "Select * from he_msisdn where ComPro24State = 0 and TechnicalState = 3 AND Customer IS NULL AND ((UpdateDate IS NOT NULL AND DATEDIFF(dd, UpdateDate, GETDATE()) >= @tage) OR (UpdateDate IS NULL AND DATEDIFF(dd, [Date], GETDATE()) >= @tage))";

				SqlCommand cmd = new SqlCommand(sql, conn);
				cmd.Parameters.Add("@tage", AnzahlTage);
				SqlDataAdapter da = new SqlDataAdapter(cmd);
				da.Fill(ds.he_msisdn);

				// Fill has already read every row, so the update commands below can use the same
				// connection.
				foreach (WebServices.ActivationAuthenticationDataset.he_msisdnRow zeile in ds.he_msisdn)
				{
					MailMessage mail = new MailMessage();
					mail.To = String.Format(System.Configuration.ConfigurationSettings.AppSettings.Get("SMS_Gateway"), Common.PhoneNumberProcessor.Adjust(zeile.MSISDN));
					mail.From = Common.GlobalConfig.Instance.ConfigData.Administrator_Email;
					// Subject and body templates are fetched with "*" for both language and
					// mandator. The body gets the MSISDN as {0} and the password as {1}.
					mail.Subject = GetMessage("AF_MSISDN_PWD_SUBJECT", "*", "*");
					mail.BodyFormat=MailFormat.Text;
					mail.Body = String.Format(GetMessage("AF_MSISDN_PWD_BODY", "*", "*"), zeile.MSISDN, zeile.Password);
					SmtpDirect.SimpleSend(mail);
					
					string sql1 = "Update he_msisdn set UpdateDate = @Now where msisdn = @msisdn";
					SqlCommand cmd1 = new SqlCommand(sql1, conn);
					cmd1.Parameters.Add("@now", DateTime.Now);
					cmd1.Parameters.Add("@msisdn", zeile.MSISDN);
					// Each update runs outside any transaction. If a later row fails, earlier rows
					// stay sent and stamped, and the exception is mailed and rethrown.
					cmd1.ExecuteNonQuery();
										
				}
				return true;

			}
			catch (Exception e){
				SendErrorMail(this, e);
				throw e;
			}
			finally{
				Persistence.returnConnection(conn);
			}
		}

		public void IncreaseMailboxCount(string customer, string mandator, int increaseValue, SqlConnection c, SqlTransaction t){
			string sql = "update he_customer set MAX_USER_MAILBOXES=isnull((select sum(mailboxcount) Count from he_customer cus, he_msisdn where cus.mandant=mandator and cus.Kunde=customer and ComPro24State='1' and TechnicalState in ('0', '3') and he_customer.kunde = cus.kunde and he_customer.mandant=cus.mandant group by cus.Mandant, cus.Kunde ),0) where kunde=@Company and Mandant=@Mandator";
			
			SqlCommand update = new SqlCommand(sql, c, t);
			update.Parameters.Add("@Company", customer);
			update.Parameters.Add("@Mandator", mandator);
			update.ExecuteNonQuery();
		}

		/// <summary>
		/// Sets Customer and Mandator from the first he_customer row, sets ComPro24State to 1 and
		/// sets Date to the server's current timestamp, all within the caller's transaction.
		/// </summary>
		private void BindMsisdnToCustomer(ActivationAuthenticationDataset aads, DS_User customer, SqlConnection c, SqlTransaction t){
			string sql = "update he_msisdn set Customer=@Customer,Mandator=@Mandator,ComPro24State=@ComPro24State,Date=current_timestamp where MSISDN=@Msisdn";
			SqlCommand update = new SqlCommand(sql, c, t);
			update.Parameters.Add("@Customer", customer.he_customer[0].Kunde);
			update.Parameters.Add("@Mandator", customer.he_customer[0].Mandant);
			update.Parameters.Add("@ComPro24State", (byte)1);
			update.Parameters.Add("@Msisdn", aads.he_msisdn[0].MSISDN);
			update.ExecuteNonQuery();
		}

		/// <summary>
		/// Throws when no row exists. The reader is closed before returning so that later commands
		/// on the same connection can run.
		/// </summary>
		private int GetMsisdnMailboxCount(string msisdn, SqlConnection c, SqlTransaction t){
			string sql = "select MailboxCount from he_msisdn where MSISDN=@Msisdn";
			SqlCommand select = new SqlCommand(sql, c, t);
			select.Parameters.Add("@Msisdn", msisdn);
			SqlDataReader r = select.ExecuteReader();
			if (!r.HasRows || !r.Read()){
				throw new Exception("couldn't find mailboxcount for msisdn: " + msisdn);
			}
			int msisdnMailboxCount = r.GetInt32(0);
			r.Close();
			return msisdnMailboxCount;
		}

		/// <summary>
		/// Runs in the caller's transaction. An unknown MSISDN updates no row and raises no error.
		/// </summary>
		public void UpdateMsisdnPassword(string msisdn, string password, SqlConnection c, SqlTransaction t){
			string sql = "update he_msisdn set Password=@Password where MSISDN=@Msisdn";
			SqlCommand cmd = new SqlCommand(sql, c, t);
			cmd.Parameters.Add("@Password", password);
			cmd.Parameters.Add("@Msisdn", msisdn);
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Reverses BindMsisdnToCustomer by setting the state to 0 and writing NULL through DBNull
		/// into Mandator and Customer. It leaves Date and he_customer untouched.
		/// </summary>
		public void UnbindMsisdn(string msisdn, SqlConnection c, SqlTransaction t){
			string sql = "update he_msisdn set ComPro24State=@ComproState,Mandator=@Mandator,Customer=@Customer where MSISDN=@Msisdn";
			SqlCommand cmd = new SqlCommand(sql, c, t);
			cmd.Parameters.AddWithValue("@ComproState", (byte)0);
			cmd.Parameters.Add("@Mandator", DBNull.Value);
			cmd.Parameters.Add("@Customer", DBNull.Value);
			cmd.Parameters.Add("@Msisdn", msisdn);
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Returns false both for an unknown MSISDN and for one whose ComPro24State is not 0.
		/// </summary>
		public bool IsMsisdnUnbound(string msisdn){
			SqlConnection conn = null;
			try{
				conn = Persistence.getConnection();

				string sql = "select MSISDN from he_msisdn where MSISDN=@Msisdn and ComPro24State=@ComPro24State";

				SqlCommand cmd = new SqlCommand(sql, conn);
				cmd.Parameters.Add("@Msisdn", msisdn);
				cmd.Parameters.AddWithValue("@ComPro24State", (byte)0); // unbound=0

				SqlDataReader r = cmd.ExecuteReader();

				bool b = r.HasRows && r.Read();
				r.Close();

				return b;
			}
			catch(Exception e){
				SendErrorMail(this, e);
				throw e;
			}
			finally{
				Persistence.returnConnection(conn);
			}
		}

		/// <summary>
		/// After the structural checks, this queries the database again through Authenticate with
		/// the stored credentials. A value that was already stripped passes through the prefix step
		/// unchanged.
		/// </summary>
		private bool IsAuthenticated(ActivationAuthenticationDataset ds){
			if (ds == null || ds.he_msisdn == null || ds.he_msisdn.Rows.Count != 1 || ds.he_msisdn[0].MSISDN == null || ds.he_msisdn[0].Password == null){
				return false;
			}
			return Authenticate(ds.he_msisdn[0].MSISDN, ds.he_msisdn[0].Password, GetLanguage(ds)) != null;
		}

		/// <summary>
		/// Falls back to "*" when there is no non-blank first Language value.
		/// </summary>
		private string GetLanguage(ActivationAuthenticationDataset ads){
			if (ads.Language != null && ads.Language.Rows.Count > 0 && ads.Language[0].Language != null && ads.Language[0].Language.Trim() != string.Empty){
				return ads.Language[0].Language;
			}
			return "*";
		}

		/// <summary>
		/// Creates a new ParameterWebService for every lookup, which means twice per row in
		/// RepeatActivationSMS.
		/// </summary>
		private string GetMessage(string id, string language, string mandator){
			ParameterWebService service = new ParameterWebService();
			return service.GetMessageString(id, language, mandator);
		}

		/// <summary>
		/// Adds delta to the current value instead of recomputing it, so a limit of 5 with a delta
		/// of -2 becomes 3. The parameters come in the order mandator, customer, the reverse of
		/// IncreaseMailboxCount.
		/// </summary>
		public void AlterMailboxCount(string mandator, string customer, int delta, SqlConnection c, SqlTransaction t){
			string calculateCustomerMailboxCount = "update he_customer set MAX_USER_MAILBOXES=MAX_USER_MAILBOXES+@MailboxDelta where Mandant=@Mandator and Kunde=@Customer";
			SqlCommand update = new SqlCommand(calculateCustomerMailboxCount, c, t);
			update.Parameters.Add("@MailboxDelta", delta);
			update.Parameters.Add("@Mandator", mandator);
			update.Parameters.Add("@Customer", customer);
			update.ExecuteNonQuery();
		}

		/// <summary>
		/// Matches the MSISDN whatever its ComPro24State, unlike IsMsisdnUnbound.
		/// </summary>
		public bool DoesMsisdnExist(string msisdn){
			SqlConnection conn = null;
			try{
				conn = Persistence.getConnection();

				string sql = "select MSISDN from he_msisdn where MSISDN=@Msisdn";

				SqlCommand cmd = new SqlCommand(sql, conn);
				cmd.Parameters.Add("@Msisdn", msisdn);

				SqlDataReader r = cmd.ExecuteReader();

				bool b = r.HasRows && r.Read();
				r.Close();

				return b;
			}
			catch(Exception e){
				SendErrorMail(this, e);
				throw e;
			}
			finally{
				Persistence.returnConnection(conn);
			}
		}

	}
}
