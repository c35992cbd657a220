/*
 * Exposes SOAP web methods through which a manager account maintains customer contracts. Managers
 * can read contract data, search active or soft-deleted contracts, create and update contracts
 * with their mailbox limits and Unified Messaging number reservations, and soft or hard delete
 * them. Nearly every web method first calls Authenticate with the credentials in the manager's
 * first he_User row, and returns null or -1 when that fails. Each database call borrows a
 * connection from Common.Persistence and hands it back in a finally block, and changes spanning
 * several tables share one SqlTransaction. Failed and successful manager logins adjust the
 * FailedLogins counter through the two static helpers, and errors are mailed via SendErrorMail
 * before being rethrown.
 */
namespace WebServices
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Net.Mail;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Configuration;
    using System.Xml.Serialization;

    /// <summary>
    /// Zusammenfassung für ClientManagerWebService.
    /// 
    /// ClientManagerWebService representiert den AdminTools-Server nach außen hin, und stellt
    /// die schnittstellenartigen Methoden für Zugriffe auf den Server bereit.
    /// </summary>
    public class ClientManagerWebService : WebServiceBase
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Only runs the designer hook; InitializeComponent is empty, so construction does no
        /// further setup.
        /// </summary>
        public ClientManagerWebService()
        {
            //CODEGEN: Dieser Aufruf ist für den ASP.NET-Webservice-Designer erforderlich.
            InitializeComponent();
        }


        /// <summary> 
        /// Die benötigten Ressourcen freigeben.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // components stays null unless the designer fills it, so the container is disposed
            // only when one was assigned, and the base class always gets to release its own
            // resources afterwards.
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose (disposing);
        }

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #region public static void IncreaseFailedLoginCount(...)
		/// <summary>
		/// Adds one to FailedLogins of the matching he_User rows. When the MultiMandantLogin app
		/// setting equals "TRUE" in any letter case, rows are matched by user name alone, so every
		/// row with that name is incremented. Otherwise mandator and name must both match, and a
		/// missing setting counts as false. Authenticate calls this when its credential lookup does
		/// not return exactly one row.
		/// </summary>
		public static void IncreaseFailedLoginCount(string mandator, string userid)
		{
			SqlConnection conn = Common.Persistence.getConnection();
			try
			{
				string MML = System.Configuration.ConfigurationSettings.AppSettings["MultiMandantLogin"];
				string sqlStmt;
				if ((MML != null) && (MML.ToUpper() == "TRUE"))
				{
					sqlStmt = "update he_User set FailedLogins=FailedLogins+1 where Name=@UserId";
				}
				else
				{
					sqlStmt = "update he_User set FailedLogins=FailedLogins+1 where Mandant=@Mandator AND Name=@UserId";
				}
				SqlCommand cmd = new SqlCommand(sqlStmt,conn);
				// Both parameters are added whichever statement was chosen; the name-only
				// statement simply does not refer to @Mandator.
				cmd.Parameters.Add("@Mandator",mandator);
				cmd.Parameters.Add("@UserId",userid);
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
		}
		#endregion

		#region public static void ResetFailedLoginCount(...)
		/// <summary>
		/// Sets FailedLogins back to 0 for the row matching both mandator and name. Unlike the
		/// increment it does not read MultiMandantLogin, so the mandator always has to match here.
		/// Authenticate calls it after a successful manager login.
		/// </summary>
		public static void ResetFailedLoginCount(string mandator, string userid)
		{
			SqlConnection conn = Common.Persistence.getConnection();
			try
			{
				string sqlStmt = "update he_User set FailedLogins=0 where Mandant=@Mandator AND Name=@UserId";
				SqlCommand cmd = new SqlCommand(sqlStmt,conn);
				cmd.Parameters.Add("@Mandator",mandator);
				cmd.Parameters.Add("@UserId",userid);
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
		}
		#endregion

		#region public int UpdateContractSQL(DS_User customerData, SqlConnection c, SqlTransaction t)
		/// <summary>
		/// Writes each he_contract_boxes row of the dataset back to the database, updating the
		/// limit and both feature flags per mailbox type, on the caller's connection and
		/// transaction. Exactly three box rows are required, otherwise it throws before touching
		/// the database. The customer key comes from he_customer[0], so that table must already
		/// hold a row. Returns the summed count of updated rows, which UpdateCustomerContract
		/// expects to be at least 3.
		/// </summary>
		public int UpdateContractSQL(DS_User customerData, SqlConnection c, SqlTransaction t)
		{
			UInt32 rowsAffected=0;

			if(customerData.he_contract_boxes.Count != 3)
				throw new Exception("UpdateContractSQL: he_contract_boxes.Count != 3");
			string cmd=
				"UPDATE he_contract_boxes " +
				"set     Max_Number=@Max_Number, " +
				"     Is_Archiving_Checked=@Is_Archiving_Checked, " +
				"     Is_Blackberry_Checked=@Is_Blackberry_Checked " +
				"  where     Mandant=@Mandant  and  Mailbox_Type=@Mailbox_Type  and  Kunde=@Kunde";
			// A single command, enlisted in the caller's transaction t, is reused for every box
			// row.
			SqlCommand sqlcmd=new SqlCommand(cmd,c,t);
			foreach(DS_User.he_contract_boxesRow cm in customerData.he_contract_boxes)
			{
				// Clearing first is needed because adding @Mandant and the others again would
				// leave duplicate parameter names on the reused command.
				sqlcmd.Parameters.Clear();
				sqlcmd.Parameters.Add("@Mandant",customerData.he_customer[0].Mandant);
				sqlcmd.Parameters.Add("@Kunde",customerData.he_customer[0].Kunde);
				sqlcmd.Parameters.Add("@Mailbox_Type",cm.Mailbox_Type);
				sqlcmd.Parameters.Add("@Max_Number",cm.Max_Number);
				sqlcmd.Parameters.Add("@Is_Archiving_Checked",cm.Is_Archiving_Checked);
				sqlcmd.Parameters.Add("@Is_Blackberry_Checked",cm.Is_Blackberry_Checked);
				// Example: three boxes that each match one stored row give 1 + 1 + 1 = 3; a box
				// type with no stored row adds 0.
				rowsAffected+= (UInt32)sqlcmd.ExecuteNonQuery();
			}
			return (int)rowsAffected;
		}
		#endregion

		#region public int UpdateCustomerSQL(DS_User customerData, SqlConnection c, SqlTransaction t)
		/// <summary>
		/// Updates the five MAX_* limit columns of the single he_customer row in the dataset,
		/// matched by Mandant and Kunde, within the caller's transaction. Throws unless the dataset
		/// holds exactly one customer row. Returns the number of rows updated, and
		/// UpdateCustomerContract treats anything below 1 as a failure.
		/// </summary>
		public int UpdateCustomerSQL(DS_User customerData, SqlConnection c, SqlTransaction t)
		{
			if(customerData.he_customer.Count != 1)
				throw new Exception("addCustAddress: he_customer.Count != 1");
			DS_User.he_customerRow kd=customerData.he_customer[0];
			string cmd=
				"UPDATE he_customer set " +
				"    MAX_DOMAINS_ADOPT=@MAX_DOMAINS_ADOPT, " +
				"    MAX_DOMAINS_NEW=@MAX_DOMAINS_NEW, " +
				"    MAX_USER_MAILBOXES=@MAX_USER_MAILBOXES, " +
				"    MAX_SHAREPOINT=@MAX_SHAREPOINT, " +
				"    MAX_SHAREPOINT_USER=@MAX_SHAREPOINT_USER " +
				" where " +
				"   Mandant=@Mandant" +
				"   and" +
				"   Kunde=@Kunde";
			SqlCommand  sqlcmd=new SqlCommand(cmd,c,t);
			sqlcmd.Parameters.Add("@Mandant",kd.Mandant);
			sqlcmd.Parameters.Add("@Kunde",kd.Kunde);
			sqlcmd.Parameters.Add("@MAX_DOMAINS_ADOPT",kd.MAX_DOMAINS_ADOPT);
			sqlcmd.Parameters.Add("@MAX_DOMAINS_NEW",kd.MAX_DOMAINS_NEW);
			sqlcmd.Parameters.Add("@MAX_USER_MAILBOXES",kd.MAX_USER_MAILBOXES);
			sqlcmd.Parameters.Add("@MAX_SHAREPOINT",kd.MAX_SHAREPOINT);
			sqlcmd.Parameters.Add("@MAX_SHAREPOINT_USER",kd.MAX_SHAREPOINT_USER);

			return sqlcmd.ExecuteNonQuery();
		}
		#endregion

		#region public DS_User UpdateCustomerContract(DS_CmUser manager, DS_User customerContractData, AdminUserDataSet auds, int UmNumbersNew)
		/// <summary>
		/// Applies changed customer limits and mailbox boxes, then moves the customer's Unified
		/// Messaging reservation to UmNumbersNew and returns a fresh logon result for the customer
		/// user. The manager must authenticate and share the customer's mandator; otherwise null
		/// comes back and nothing changes. Both SQL updates share one transaction, committed before
		/// the Unified Messaging calls, so those later calls run outside it.
		/// </summary>
		[WebMethod]
		public DS_User UpdateCustomerContract(DS_CmUser manager, DS_User customerContractData, AdminUserDataSet auds, int UmNumbersNew)
		{
			//authenticate Manager
			if(Authenticate(manager.he_User[0].Mandant, manager.he_User[0].Name, manager.he_User[0].Password) == null
				|| customerContractData.he_customer[0].Mandant != manager.he_User[0].Mandant)
				return null;

			//get login data from database and set access time
			DS_User result=null;
			int modifiedRows=0;
			he_login login = new he_login();
			SqlConnection conn=null;
			try
			{
				SqlTransaction tx = null;
				try
				{
					conn = Common.Persistence.getConnection();
					tx=conn.BeginTransaction();

					// modify the customer
                    modifiedRows = UpdateCustomerSQL(customerContractData, conn, tx);
					// A result of 0 means no customer with this Mandant and Kunde exists; throwing
					// here rolls back before anything is written.
					if (modifiedRows < 1) throw new Exception("Customer update Error!");

					// modify the customer's boxes
                    modifiedRows = UpdateContractSQL(customerContractData, conn, tx);
					// Fewer than 3 means at least one of the three box types had no stored row.
					if (modifiedRows < 3) throw new Exception("ContractUpdate update Error!");

					tx.Commit();

					UnifiedMessaging um = new UnifiedMessaging();
					int umNumbersOld = 0;
					int umNumbersFree = 0;
					// Get_stillFreeNumbers yields the reserved count (umNumbersOld) and how many
					// of those are unused (umNumbersFree). A false result aborts only when numbers
					// were already reserved, so a customer without any reservation proceeds.
					if (!um.Get_stillFreeNumbers(customerContractData, out umNumbersOld, out umNumbersFree) && (umNumbersOld > 0))
					{
						throw new Exception("Error getting Um-Information for customer:" + customerContractData.he_customer[0].Kunde);
					}
					// The pre-change count is kept for the contact decision further down.
					int umSaveOld = umNumbersOld;
					// Numbers in use are old minus free, and the new total may not drop below
					// that. Example: old 10 and free 3 leave 7 in use, so UmNumbersNew 5 throws
					// while 7 or more passes.
					if (umNumbersOld- umNumbersFree > UmNumbersNew)
					{
						throw new Exception("Could not modify reservation of Unified Messageing. Too many numbers in use");
					}
					
					// Only the difference is reserved or released. Example: old 10 and new 14
					// reserves 4, old 10 and new 8 frees 2 in the next branch, and equal counts
					// call neither.
					if ((UmNumbersNew > umNumbersOld) && (!um.Set_Customer_UM_Numbers(customerContractData, UmNumbersNew - umNumbersOld)))
					{
						throw new Exception("Could not reserve " + (UmNumbersNew - umNumbersOld) +" new numbers");
					}
					if ((UmNumbersNew < umNumbersOld) && (!um.delete_CustomerUM_Numbers(customerContractData, umNumbersOld - UmNumbersNew)))
					{
						throw new Exception("Could not free " + (umNumbersOld - UmNumbersNew) +" reserved numbers.");
					}
					// Contacts follow the transition. Going from 0 to any numbers adds the Unified
					// Messaging contacts, and going from some numbers to 0 removes them. Other
					// changes leave the contacts alone.
					if ((umSaveOld == 0) && (UmNumbersNew > 0))
					{
						CreateContact(customerContractData);
					}
					else if ((UmNumbersNew == 0) && (umSaveOld > 0)) 
					{
						DeleteContact(customerContractData);
					}
				}
				catch(Exception ex)
				{
					// After Commit the transaction's Connection is null, so this check skips the
					// rollback for errors raised in the Unified Messaging steps. Only failures in
					// the two SQL updates are undone.
					if (tx.Connection != null) tx.Rollback();
					throw ex;
				}
				// The returned dataset comes from logging on again as the customer's first user,
				// with the credentials carried in the incoming dataset.
				result = login.he_logon(customerContractData.he_User[0].Mandant, customerContractData.he_User[0].Name, customerContractData.he_User[0].Password);
				if (result == null)
					throw new Exception("logon failed:" + auds.AdminUserTable[0].Name);
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
			return result;
		}
		#endregion

        #region public DS_User CreateCustomerContract(...)
		/// <summary>
		/// Creates a new customer and its admin user in one transaction, then logs on as that admin
		/// user and reserves UmNumbersReserved Unified Messaging numbers. It then builds the
		/// customer structure via CustomerCreationWebService and, when numbers were reserved, adds
		/// the Unified Messaging contacts. Returns null if the manager fails to authenticate. Steps
		/// after the commit are not covered by the transaction.
		/// </summary>
		[WebMethod]
		public DS_User CreateCustomerContract(DS_CmUser manager, DS_User customerContractData, AdminUserDataSet auds, int UmNumbersReserved)
		{
			//authenticate Manager
			if(Authenticate(manager.he_User[0].Mandant, manager.he_User[0].Name, manager.he_User[0].Password) == null)
				return null;

			//get login data from database and set access time
			DS_User result=null;
			he_login login = new he_login();
			SqlConnection conn=null;
			try
			{
				SqlTransaction tx = null;
				try
				{
					conn = Common.Persistence.getConnection();
					tx=conn.BeginTransaction();

					// create the customer's knowledge
					customerContractData = login.AuthorizedCreateCustomer(customerContractData, conn, tx);
					// The Kunde assigned by AuthorizedCreateCustomer is copied into the admin user
					// row so that AuthorizedAddAdminUser ties the user to the new customer inside
					// the same transaction.
					auds.AdminUserTable[0].Kunde = customerContractData.he_customer[0].Kunde;
					login.AuthorizedAddAdminUser(auds, conn, tx);

					tx.Commit();
				}
				catch (  Common.Exceptions.UserIdNotUniqueException exception  )
				{	
					// A duplicate admin user id also rolls back the customer insert. It reaches
					// the SOAP client as a client fault carrying
					// UserIdNotUniqueException.MSG_USER_ALREADY_EXISTS.
					tx.Rollback();
					throw new SoapException(  Common.Exceptions.UserIdNotUniqueException.MSG_USER_ALREADY_EXISTS  ,  SoapException.ClientFaultCode  ,  exception  );
				}
				catch(Exception ex)
				{
					tx.Rollback();
					throw ex;
				}
				// Logs on with the admin credentials from auds; the resulting dataset drives the
				// reservation, the structure creation and the contact setup below.
				result = login.he_logon(auds.AdminUserTable[0].Mandant, auds.AdminUserTable[0].Name, auds.AdminUserTable[0].Password);
				if (result == null)
					throw new Exception("logon failed:" + auds.AdminUserTable[0].Name);

				UnifiedMessaging um = new UnifiedMessaging();
				// Set_Customer_UM_Numbers is called even when UmNumbersReserved is 0.
				if (!um.Set_Customer_UM_Numbers(result, UmNumbersReserved))
				{
					throw new Exception("reserving " + UmNumbersReserved  + "Um Numbers failed");
				}
				WebServices.CustomerCreationWebService cc = new CustomerCreationWebService();
				if (! cc.createCustomerStructure(result))
				{
					throw new Exception("createCustomerStructure failed!");
				}
				if (UmNumbersReserved > 0)
				{
					CreateContact(result);
				}
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
			return result;
		}
		# endregion

        #region private void CreateContact(DS_User result)
		/// <summary>
		/// Adds three contacts, one each for fax, SMS and PDF, to the user in result through
		/// he_contact.add. Each contact row is built from the app settings with prefix FAX_UM_,
		/// SMS_UM_ or PDF_UM_. The *_Full setting fills both the first and third fields, *_MAIL and
		/// *_LASTNAME fill the last two, and the eight fields in between are empty strings.
		/// </summary>
		private void CreateContact(DS_User result)
		{
			// he_contact receives the current time plus 15 minutes and the label "Unified
			// Messaging".
			he_contact c = new he_contact(System.DateTime.Now.AddMinutes(15),"Unified Messaging");
			DS_Contact ds = new DS_Contact();
			ds.he_Contact.Addhe_ContactRow(ConfigurationSettings.AppSettings.Get("FAX_UM_Full"),
				ConfigurationSettings.AppSettings.Get("FAX_UM_FIRSTNAME"),
				ConfigurationSettings.AppSettings.Get("FAX_UM_Full"),
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				ConfigurationSettings.AppSettings.Get("FAX_UM_MAIL"),
				ConfigurationSettings.AppSettings.Get("FAX_UM_LASTNAME"));
			c.add(ds,result);
			// A fresh DS_Contact for every contact keeps each add call to a single row.
			ds = new DS_Contact();
			ds.he_Contact.Addhe_ContactRow(ConfigurationSettings.AppSettings.Get("SMS_UM_Full"),
				ConfigurationSettings.AppSettings.Get("SMS_UM_FIRSTNAME"),
				ConfigurationSettings.AppSettings.Get("SMS_UM_Full"),
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				ConfigurationSettings.AppSettings.Get("SMS_UM_MAIL"),
				ConfigurationSettings.AppSettings.Get("SMS_UM_LASTNAME"));
			c.add(ds,result);
			ds = new DS_Contact();
			ds.he_Contact.Addhe_ContactRow(ConfigurationSettings.AppSettings.Get("PDF_UM_Full"),
				ConfigurationSettings.AppSettings.Get("PDF_UM_FIRSTNAME"),
				ConfigurationSettings.AppSettings.Get("PDF_UM_Full"),
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				ConfigurationSettings.AppSettings.Get("PDF_UM_MAIL"),
				ConfigurationSettings.AppSettings.Get("PDF_UM_LASTNAME"));
			c.add(ds,result);
		}
		#endregion

        #region private void DeleteContact(DS_User result)
		/// <summary>
		/// Removes the three fax, SMS and PDF contacts through he_contact.remove. Each row is built
		/// like in CreateContact, except that the second-to-last field comes from the *_UM_SMS
		/// setting instead of *_UM_MAIL. Called when a customer's reservation drops to zero.
		/// </summary>
		private void DeleteContact(DS_User result)
		{
			he_contact c = new he_contact();
			DS_Contact ds = new DS_Contact();
			ds.he_Contact.Addhe_ContactRow(ConfigurationSettings.AppSettings.Get("FAX_UM_Full"),
				ConfigurationSettings.AppSettings.Get("FAX_UM_FIRSTNAME"),
				ConfigurationSettings.AppSettings.Get("FAX_UM_Full"),
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				ConfigurationSettings.AppSettings.Get("FAX_UM_SMS"),
				ConfigurationSettings.AppSettings.Get("FAX_UM_LASTNAME"));
			c.remove(ds,result);
			ds = new DS_Contact();
			ds.he_Contact.Addhe_ContactRow(ConfigurationSettings.AppSettings.Get("SMS_UM_Full"),
				ConfigurationSettings.AppSettings.Get("SMS_UM_FIRSTNAME"),
				ConfigurationSettings.AppSettings.Get("SMS_UM_Full"),
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				ConfigurationSettings.AppSettings.Get("SMS_UM_SMS"),
				ConfigurationSettings.AppSettings.Get("SMS_UM_LASTNAME"));
			c.remove(ds,result);
			ds = new DS_Contact();
			ds.he_Contact.Addhe_ContactRow(ConfigurationSettings.AppSettings.Get("PDF_UM_Full"),
				ConfigurationSettings.AppSettings.Get("PDF_UM_FIRSTNAME"),
				ConfigurationSettings.AppSettings.Get("PDF_UM_Full"),
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				"",
				ConfigurationSettings.AppSettings.Get("PDF_UM_SMS"),
				ConfigurationSettings.AppSettings.Get("PDF_UM_LASTNAME"));
			c.remove(ds,result);
		}
		#endregion

        #region public DS_CmUser Authenticate(string mandator, string userid, string password)
		/// <summary>
		/// Checks manager credentials and returns a DS_CmUser holding the matching he_User row, or
		/// null. The query demands Role &gt;= Manager, and then every Manager bit must be set in
		/// the stored Role. Zero or several matching rows raise the failed-login counter, but a
		/// rejection by the role mask leaves it unchanged. Success resets the counter. With
		/// MultiMandantLogin "TRUE" the mandator is ignored in the lookup.
		/// </summary>
		[WebMethod]
		public DS_CmUser Authenticate(string mandator, string userid, string password)
		{
			SqlConnection conn = null;
			try
			{
				string MML = System.Configuration.ConfigurationSettings.AppSettings["MultiMandantLogin"];
				string cmdStr;
				DS_CmUser ds=new DS_CmUser();
				conn = Common.Persistence.getConnection();

				if ((MML != null) && (MML.ToUpper() == "TRUE"))
				{
					cmdStr="select * from he_User where Name=@UserId and Password=@Password and Role>=@Role";
				}
				else
				{
					cmdStr="select * from he_User where Mandant=@Mandator and Name=@UserId and Password=@Password and Role>=@Role";
				}
				SqlCommand cmd=new SqlCommand(cmdStr,conn);
				cmd.Parameters.Add("@Mandator",mandator);
				cmd.Parameters.Add("@UserId",userid);
				cmd.Parameters.Add("@Password",password);
				cmd.Parameters.Add("@Role",	Common.UserRoles.Manager);
				SqlDataAdapter da=new SqlDataAdapter(cmd);

				int count=0;

				// Fill returns how many rows were loaded into he_User, which decides found versus
				// not found.
				count=da.Fill(ds.he_User);

				if (count != 1)
				{		// User or Mandant not found
					IncreaseFailedLoginCount(mandator,userid);
					return null;
				}
				else
				{
					// Example with a Manager value of 4: a stored role of 6 gives 6 & 4 = 4 and
					// passes. A role of 8 satisfies Role >= 4, but 8 & 4 = 0, so it is rejected.
					int mask = (int)Common.UserRoles.Manager;
					int checkrole = ds.he_User[0].Role & mask;
					if (checkrole != mask)
					{
						return null;
					}
					else
					{
						ResetFailedLoginCount(mandator,userid);
						return ds;
					}
				}
			}
			catch(Exception ex)
			{
				// Any failure, including one from the counter updates, is mailed before
				// rethrowing, and the connection is still returned.
				SendErrorMail(this,ex);
				throw ex;
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
		}
		#endregion

		#region public bool sendPWD(string mandator, string userid, string language, string preferredMethod, bool test)
		/// <summary>
		/// Sends a user's logon data through MailWebService over the channel named in
		/// preferredMethod, compared case-insensitively. "SMS" and "EMAIL" map to their channels,
		/// and any other value falls back to LETTER. Returns true, or throws when sending fails.
		/// </summary>
		[WebMethod]
		public bool sendPWD(string mandator, string userid, string language, string preferredMethod, bool test)
		{
			MailWebService msvc= new MailWebService();
			MailWebService.MailChannel prefMeth;
			switch(preferredMethod.ToUpper())
			{
				case "SMS":
					prefMeth=MailWebService.MailChannel.SMS;
					break;
				case "EMAIL":
					prefMeth=MailWebService.MailChannel.EMAIL;
					break;
				default:
					prefMeth=MailWebService.MailChannel.LETTER;
					break;
			}
			// mode is passed unchanged to MailWebService.sendPWD: 2 normally and 4 when test is
			// set.
			int mode=2;
			if(test)
				mode = 4;
			if (! msvc.sendPWD(mandator, userid, mode, language, prefMeth))
			{
				throw new Exception("Could not send logon data");
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Loads a contract into one DS_User: the manager's mandator row, the customer row reached
		/// through the he_user named UserId, and that user row. Only when exactly one customer row
		/// is found does it add resource types, domains other than inactive ones, addresses and
		/// contract boxes. Those detail queries filter on the Kunde argument, so it has to name the
		/// same customer as UserId. Returns null if manager authentication fails.
		/// </summary>
		[WebMethod]
		public DS_User getContractData(DS_CmUser manager, string UserId, string Kunde)
		{
			//authenticate Manager
			if(Authenticate(manager.he_User[0].Mandant, manager.he_User[0].Name, manager.he_User[0].Password) == null)
				return null;
			SqlConnection conn = Common.Persistence.getConnection();
			try
			{
				DS_User result = new DS_User();
				SqlCommand cmd;
				SqlDataAdapter da;
				cmd = new SqlCommand("SELECT * FROM he_mandant WHERE MANDANT=@Mandant",conn);
				cmd.Parameters.Add("@Mandant",manager.he_User[0].Mandant);
				da=new SqlDataAdapter(cmd);
				da.Fill(result.he_mandant);

				cmd = new SqlCommand("SELECT he_customer.* FROM he_customer, he_user WHERE he_customer.Mandant=@Mandant AND he_customer.Mandant=he_user.Mandant AND he_customer.Kunde=he_user.Kunde AND he_user.Name=@Name",conn);
				cmd.Parameters.Add("@Mandant",manager.he_User[0].Mandant);
				cmd.Parameters.Add("@Name",UserId);
				da=new SqlDataAdapter(cmd);
				da.Fill(result.he_customer);

				cmd = new SqlCommand("SELECT * FROM he_user WHERE Mandant=@Mandant AND Name=@Name",conn);
				cmd.Parameters.Add("@Mandant",manager.he_User[0].Mandant);
				cmd.Parameters.Add("@Name",UserId);
				da=new SqlDataAdapter(cmd);
				da.Fill(result.he_User);
			
				// With zero or several customer rows the detail tables stay empty, and the partly
				// filled dataset is still returned.
				if(result.he_customer.Count == 1)
				{
					string sqlCmd="SELECT ResTypeID,ResourceType, isnull(description,'') as description FROM he_resourcetype " +
						"WHERE MANDANT=@Mandant AND KUNDE=@Kunde order by ResTypeID";
					cmd=new SqlCommand(sqlCmd,conn);
					cmd.Parameters.Add("@Mandant",manager.he_User[0].Mandant);
					cmd.Parameters.Add("@Kunde",Kunde);
					// @Status is added now because this command and its parameters are reused for
					// the domain query below, which excludes rows whose Status is "inactive".
					cmd.Parameters.Add("@Status","inactive");
					da=new SqlDataAdapter(cmd);
					da.Fill(result.ResourceTypeTable);

					// Changing CommandText keeps the bound parameters; SelectCommand is reassigned
					// to the same command object.
					cmd.CommandText="SELECT CustDomainID, DomainName, DomainType, Status FROM he_customerdomain " +
						"WHERE MANDANT=@Mandant AND KUNDE=@Kunde AND Status <> @Status ORDER BY DomainType, DomainName";
					da.SelectCommand=cmd;
					da.Fill(result.CustDomainTable);

					cmd.CommandText="SELECT CustAddressID, Strasse, PLZ, Ort, Telefon, Fax, Title, Company FROM he_customeraddress " +
						"WHERE MANDANT=@Mandant AND KUNDE=@Kunde";
					da.SelectCommand=cmd;
					da.Fill(result.CustAddressTable);

					cmd.CommandText="SELECT Mandant, Kunde, Mailbox_Type, Max_Number, Is_Archiving_Checked, Is_Blackberry_Checked FROM he_contract_boxes " +
						"WHERE Mandant=@Mandant AND Kunde=@Kunde";
					da.SelectCommand=cmd;
					da.Fill(result.he_contract_boxes);
				}
			
				return result;
			}
			catch(Exception ex)
			{
				SendErrorMail(this,ex);
				throw ex;
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
		}

		#region public DS_V_CONTRACTS find(string pattern, DS_CmUser manager)
		/// <summary>
		/// Searches the manager's own contracts that are not deleted in the V_CONTRACTS view. Rows
		/// must carry the manager's mandator, name the manager as ContractOwner, and have at least
		/// one of thirteen upper-cased text columns containing the pattern. Returns null if
		/// authentication fails.
		/// </summary>
		[WebMethod]
		public DS_V_CONTRACTS find(string pattern, DS_CmUser manager)
		{
			try
			{
				//authenticate Manager
				if(Authenticate(manager.he_User[0].Mandant, manager.he_User[0].Name, manager.he_User[0].Password) == null)
					return null;
				SqlConnection conn = Common.Persistence.getConnection();
				try
				{
					DS_V_CONTRACTS result=new DS_V_CONTRACTS();;
					SqlCommand cmd=new SqlCommand("select * from V_CONTRACTS "+
						" where Mandant=@Mandant and ContractOwner = @Owner and IsDeleted = 0 " +
						"AND (upper(Kunde) like @Pattern OR upper(Beschreibung) like @Pattern OR upper(Name) like @Pattern OR upper(Nachname) like @Pattern OR upper(Vorname) like @Pattern OR upper(MobilePhone) like @Pattern OR upper(Email) like @Pattern OR upper(Strasse) like @Pattern OR upper(PLZ) like @Pattern OR upper(Ort) like @Pattern OR upper(Telefon) like @Pattern OR upper(Fax) like @Pattern OR upper(Company) like @Pattern ) ",conn);
					cmd.Parameters.Add("@Mandant",manager.he_User[0].Mandant);
					cmd.Parameters.Add("@Owner",manager.he_User[0].Name);
					// Wraps the upper-cased pattern in % for a contains match; null, empty or "*"
					// becomes "%", which matches any non-null column. Example: "ab" becomes
					// "%AB%". % or _ typed by the caller keep their LIKE meaning.
					if ((pattern != null) && (pattern.Length > 0) && (!pattern.Trim().Equals("*")))
						pattern = "%" + pattern.ToUpper() + "%";
					else
						pattern = "%";
					cmd.Parameters.Add("@Pattern",pattern);
					SqlDataAdapter dac=new SqlDataAdapter(cmd);
					dac.Fill(result.V_CONTRACTS);
					return result;
				}
				catch(Exception ex)
				{
					SendErrorMail(this,ex);
					throw ex;
				}
				finally
				{
					Common.Persistence.returnConnection(conn);
				}
			}
			catch(Exception ex)
			{
				SendErrorMail(this,ex);
				throw ex;
			}
		}
		#endregion

		#region public int deleteContract(string sMandant, string sKunde, DS_CmUser manager)
		/// <summary>
		/// Soft-deletes a contract: sets IsDeleted = 1 and DeletedAt to now on the manager's own
		/// he_customer row, then queues a deleteContractData task. Returns -1 on failed
		/// authentication or a mandator mismatch, and 0 when no owned row matched. Returns -1 when
		/// queuing fails, although the flag is already set. Otherwise it returns the number of rows
		/// updated.
		/// </summary>
		[WebMethod]
		public int deleteContract(string sMandant, string sKunde, DS_CmUser manager)
		{
			try
			{
				//authenticate Manager
				if(Authenticate(manager.he_User[0].Mandant, manager.he_User[0].Name, manager.he_User[0].Password) == null
					|| sMandant != manager.he_User[0].Mandant)
					return -1;
				SqlConnection conn = Common.Persistence.getConnection();
				int returnVal = -1;
				try
				{
					string cmd="UPDATE he_customer SET IsDeleted = @IsDeleted, DeletedAt = @DeletedAt WHERE Kunde = @Kunde AND Mandant = @Mandant AND ContractOwner = @Owner";
					SqlCommand sqlcmd=new SqlCommand(cmd,conn);
					sqlcmd.Parameters.Add("@IsDeleted",1);
					sqlcmd.Parameters.Add("@DeletedAt",DateTime.Now);
					sqlcmd.Parameters.Add("@Kunde",sKunde);
					sqlcmd.Parameters.Add("@Mandant",sMandant);
					sqlcmd.Parameters.Add("@Owner",manager.he_User[0].Name);
					returnVal = sqlcmd.ExecuteNonQuery();
					// Nothing is queued when no row belonged to this manager.
					if (returnVal < 1)
						return returnVal;
					try
					{
						//add command to the task-queue
						Common.HandleMTACommand handleMTACmd=new Common.HandleMTACommand();
						// The command names the mandator and customer with User left null.
						// convertToXML turns it into task.Data, and task.insert stores the task
						// with the manager's name as racf.
						handleMTACmd.Action = Common.MtaAction.deleteContractData;
						handleMTACmd.Mandator = sMandant;
						handleMTACmd.Customer = sKunde;
						handleMTACmd.User = null;
						handleMTACmd.CalledByBatch = false;
						handleMTACmd.MatLockState = int.MaxValue;
						Common.Task task = new Common.Task();
						task.Action = "Modify";
						task.ObjectTyp = "Master Admin Tool";
						task.racf = manager.he_User[0].Name;
						task.AdminUserId = "-1";
						task.CompanyId = -1;
						task.Data = handleMTACmd.convertToXML();
						task.Message = "";
						task.insert();
					}
					catch(Exception exc)
					{
						// The queuing failure is mailed and reported as -1; the soft delete above
						// stays in place.
						SendErrorMail(this,exc);
						return -1;
					}
				}
				catch(Exception ex)
				{
					SendErrorMail(this,ex);
					throw ex;
				}
				finally
				{
					Common.Persistence.returnConnection(conn);
				}
				return returnVal;
			}
			catch(Exception ex)
			{
				SendErrorMail(this,ex);
				throw ex;
			}
		}
		#endregion

        #region public void deleteContractDB(string sMandant, string sKunde, DS_CmUser manager)
		/// <summary>
		/// Permanently removes a contract and its dependent rows in one transaction. Returns
		/// silently if authentication fails or the mandator differs. It first checks via COUNT(*)
		/// that the manager owns the customer, and otherwise throws and rolls back. It then deletes
		/// the rows that refer to the customer, deleting he_customer last, and detaches he_um
		/// entries by clearing Company.
		/// </summary>
		[WebMethod]
		public void deleteContractDB(string sMandant, string sKunde, DS_CmUser manager)
		{
			try
			{
				//authenticate Manager
				if(Authenticate(manager.he_User[0].Mandant, manager.he_User[0].Name, manager.he_User[0].Password) == null
					|| sMandant != manager.he_User[0].Mandant)
					return;
				SqlConnection conn = Common.Persistence.getConnection();
				SqlTransaction tx = conn.BeginTransaction();
				try
				{
					/* Jede Tabelle wird entsprechen ihrer Constraint behandelt */

					string cmd="SELECT COUNT(*) FROM he_customer WHERE Kunde = @Kunde AND Mandant = @Mandant AND ContractOwner = @Owner";
					// This one command and its three parameters serve every statement below, and
					// only CommandText changes. @Owner is bound but only the ownership check
					// refers to it.
					SqlCommand sqlcmd=new SqlCommand(cmd,conn,tx);
					sqlcmd.Parameters.Add("@Kunde",sKunde);
					sqlcmd.Parameters.Add("@Mandant",sMandant);
					sqlcmd.Parameters.Add("@Owner",manager.he_User[0].Name);
					if (Convert.ToInt32(sqlcmd.ExecuteScalar()) < 1)
						throw new Exception("No contract of the manager: " + sKunde);

					cmd="DELETE FROM he_SharepointAlias WHERE Kunde = @Kunde AND Mandant = @Mandant";
					sqlcmd.CommandText = cmd;
					sqlcmd.ExecuteNonQuery();

					cmd="DELETE FROM he_resourcetype WHERE Kunde = @Kunde AND Mandant = @Mandant";
					sqlcmd.CommandText = cmd;
					sqlcmd.ExecuteNonQuery();

					// he_um rows are kept, and only their Company is cleared where it equals the
					// customer key; this statement does not filter on Mandant.
					cmd="UPDATE he_um SET Company = null WHERE Company = @Kunde";
					sqlcmd.CommandText = cmd;
					sqlcmd.ExecuteNonQuery();

					cmd="DELETE FROM he_user WHERE Kunde = @Kunde AND Mandant = @Mandant";
					sqlcmd.CommandText = cmd;
					sqlcmd.ExecuteNonQuery();

					cmd="DELETE FROM he_customerdomain WHERE Kunde = @Kunde AND Mandant = @Mandant";
					sqlcmd.CommandText = cmd;
					sqlcmd.ExecuteNonQuery();

					cmd="DELETE FROM he_contract_boxes WHERE Kunde = @Kunde AND Mandant = @Mandant";
					sqlcmd.CommandText = cmd;
					sqlcmd.ExecuteNonQuery();

					cmd="DELETE FROM he_customeraddress WHERE Kunde = @Kunde AND Mandant = @Mandant";
					sqlcmd.CommandText = cmd;
					sqlcmd.ExecuteNonQuery();

					cmd="DELETE FROM he_customer WHERE Kunde = @Kunde AND Mandant = @Mandant";
					sqlcmd.CommandText = cmd;
					sqlcmd.ExecuteNonQuery();

					// Commit only after all eight statements succeeded, so a failure anywhere
					// leaves the contract completely intact after the rollback.
					tx.Commit();
				}
				catch(Exception ex)
				{
					tx.Rollback();
					SendErrorMail(this,ex);
					throw ex;
				}
				finally
				{
					Common.Persistence.returnConnection(conn);
				}
			}
			catch(Exception ex)
			{
				SendErrorMail(this,ex);
				throw ex;
			}
		}
		# endregion

        #region public DS_V_CONTRACTS findDeleted(string pattern, DS_CmUser manager)
		/// <summary>
		/// Same search as find, but over the soft-deleted contracts (IsDeleted = 1) that
		/// deleteContract marks; a null, empty or "*" pattern lists all of them.
		/// </summary>
		[WebMethod]
		public DS_V_CONTRACTS findDeleted(string pattern, DS_CmUser manager)
		{
			try
			{
				//authenticate Manager
				if(Authenticate(manager.he_User[0].Mandant, manager.he_User[0].Name, manager.he_User[0].Password) == null)
					return null;
				SqlConnection conn = Common.Persistence.getConnection();
				try
				{
					DS_V_CONTRACTS result=new DS_V_CONTRACTS();;
					SqlCommand cmd=new SqlCommand("SELECT * FROM V_CONTRACTS "+
						" WHERE Mandant=@Mandant AND ContractOwner=@Owner AND IsDeleted=1 "+
						"AND (upper(Kunde) like @Pattern OR upper(Beschreibung) like @Pattern OR upper(Name) like @Pattern OR upper(Nachname) like @Pattern OR upper(Vorname) like @Pattern OR upper(MobilePhone) like @Pattern OR upper(Email) like @Pattern OR upper(Strasse) like @Pattern OR upper(PLZ) like @Pattern OR upper(Ort) like @Pattern OR upper(Telefon) like @Pattern OR upper(Fax) like @Pattern OR upper(Company) like @Pattern ) ",conn);
					if ((pattern != null) && (pattern.Length > 0) && (!pattern.Trim().Equals("*")))
						pattern = "%" + pattern.ToUpper() + "%";
					else
						pattern = "%";
					cmd.Parameters.Add("@Mandant",manager.he_User[0].Mandant);
					cmd.Parameters.Add("@Owner",manager.he_User[0].Name);
					cmd.Parameters.Add("@Pattern",pattern);
					SqlDataAdapter dac=new SqlDataAdapter(cmd);
					dac.Fill(result.V_CONTRACTS);
					return result;
				}
				catch(Exception ex)
				{
					SendErrorMail(this,ex);
					throw ex;
				}
				finally
				{
					Common.Persistence.returnConnection(conn);
				}
			}
			catch(Exception ex)
			{
				SendErrorMail(this,ex);
				throw ex;
			}
		}
		#endregion
    }
}
