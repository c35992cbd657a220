/*
 * Exposes the operations of a master admin tool as ASP.NET web methods: login with failed-login
 * lockout, admin user maintenance, user, company and MSISDN searches, customer lock levels and
 * lock mails, mailbox counts and limits, and customer checks against directory OUs. A client calls
 * Authenticate once and then passes the returned MATAuthenticationDataset to every other method,
 * which calls IsAuthenticated to re-run the login against the database and then checks the stored
 * role before doing any work. Reads go straight to SQL through pooled connections from
 * Persistence; lock changes and mailbox password changes are only queued as Task rows carrying an
 * XML command. Errors are reported through SendErrorMail and then either rethrown or turned into
 * false or null, depending on the method.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using System.Web.Mail;
using System.Web.Services.Protocols;
using Common;
using Common.Exceptions;

namespace WebServices
{
	/// <summary>
	/// Every connection comes from Persistence.getConnection and goes back through
	/// Persistence.returnConnection; the methods with a finally block return it on every path, the
	/// others only on the normal path.
	/// </summary>
	public class MasterAdminToolWebService : WebServiceBase
	{		
		/// <summary>
		/// Lock mail message ids are this prefix plus the lock level, so level 2 looks up
		/// "MAT_MAIL_SUBJECT_2".
		/// </summary>
		public const String MSG_ID_MAIL_SUBJECT = "MAT_MAIL_SUBJECT_";
		/// <summary>
		/// Body id built the same way as the subject id, e.g. "MAT_MAIL_BODY_2" for level 2.
		/// </summary>
		public const String MSG_ID_MAIL_BODY = "MAT_MAIL_BODY_";

		/// <summary>
		/// Designer-style constructor; InitializeComponent is empty, so construction does no other
		/// work.
		/// </summary>
		public MasterAdminToolWebService()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
				
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is never assigned here, so only the base class does real cleanup.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		#endregion

		/// <summary>
		/// Returns a filled dataset on success, an empty dataset on bad credentials or an already
		/// locked account, and null only when this failed attempt is the one that reaches
		/// LOGIN_MatMaxTries.
		/// </summary>
		[WebMethod]
		public MATAuthenticationDataset Authenticate(String mandator, String userid, String password, String language)
		{													
			SqlConnection connection = null;
			try
			{				
				MATAuthenticationDataset mds = new MATAuthenticationDataset();
				connection = Persistence.getConnection();
				// Role>@Role with UserRoles.init excludes users whose role is init or lower, so
				// they can never log in here.
				String sql = "select * from he_User where Mandant=@Mandator and Name=@UserId and Password=@Password and Role>@Role";				
				SqlCommand cmd = new SqlCommand(sql, connection);
				cmd.Parameters.Add("@Mandator", mandator);
				cmd.Parameters.Add("@UserId", userid);
				cmd.Parameters.Add("@Password", password);
				cmd.Parameters.Add("@Role", UserRoles.init);
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				adapter.Fill(mds.he_User);
				// Anything but exactly one matching row counts as a failed login, including
				// unknown users.
				if(mds.he_User.Rows.Count != 1)
				{					
					// The counter is raised before it is read back, so with LOGIN_MatMaxTries = 3
					// a user at 2 failures goes to 3 here and 3 >= 3 yields null.
					IncreaseFailedLoginCount(mandator, userid);
					// GetFailedLoginCount gives -1 when no user row exists, so a wrong user id
					// always gets an empty dataset rather than null.
					int failedLogins = MasterAdminToolWebService.GetFailedLoginCount(mandator, userid);
					if(failedLogins != -1 && failedLogins >= Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings.Get("LOGIN_MatMaxTries")))
					{
						return null; // Indicate that the user has just been locked
					}

					return new MATAuthenticationDataset();					
				}		
		
				// Correct credentials are still refused once the stored counter reached the
				// maximum; the counter is not reset in that case, so the account stays locked
				// until something else resets it.
				if(mds.he_User[0].FailedLogins >= Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings.Get("LOGIN_MatMaxTries")))		
					return new MATAuthenticationDataset();
				
				// A successful login clears the counter; because IsAuthenticated calls this
				// method, every authenticated web call also clears it.
				ResetFailedLoginCount(mandator, userid);
				
				// he_mandant is filled so IsAuthenticated and the other methods can read MANDANT,
				// LDAP_PFAD, DefaultDomain and Store from the caller's dataset.
				String sqlMandator = "select * from he_mandant where Mandant=@Mandator";				
				SqlCommand cmdMandator = new SqlCommand(sqlMandator, connection);
				cmdMandator.Parameters.Add("@Mandator", mandator);
				SqlDataAdapter adMandator = new SqlDataAdapter(cmdMandator);
				adMandator.Fill(mds.he_mandant);

				// Set the language chosen by the user
				if(mds.Language.Rows.Count == 0)
					mds.Language.AddLanguageRow(language);
				else
					mds.Language[0].Language = language;

				return mds;													
			}
			catch(Exception e)
			{
				// The error is mailed and then rethrown, so the SOAP caller still receives the
				// failure.
				SendErrorMail(this, e);
				throw e;
			}
			finally
			{
				Persistence.returnConnection(connection);
			}
		}

		/// <summary>
		/// Lists every user of the caller's mandator whose role is above init; needs
		/// read-and-change-password rights or higher.
		/// </summary>
		[WebMethod]
		public MATUserSearchDataset GetAllAdministrativeUsers(MATAuthenticationDataset ads)
		{
			MATUserSearchDataset mds = new MATUserSearchDataset();
			SqlConnection connection = null;
			try
			{
				if (!IsAuthenticated(ads) ||
					!this.HasReadAndChangePasswordRights(ads))
					return null;

				connection = Persistence.getConnection();
				String sql = "select * from he_user where Mandant=@Mandator and Role>@Role";				
				SqlCommand cmd = new SqlCommand(sql, connection);
				cmd.Parameters.Add("@Mandator", ads.he_mandant[0].MANDANT);
				cmd.Parameters.Add("@Role", UserRoles.init); // means 'invalid'
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				adapter.Fill(mds.he_User);
				// AcceptChanges marks the filled rows unchanged, so the returned dataset carries
				// no pending inserts.
				mds.AcceptChanges();
				return mds;													
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
			finally
			{
				Persistence.returnConnection(connection);
			}
		}


		/// <summary>
		/// Only super users may delete; the user row is forced onto the caller's mandator before
		/// he_login runs, so the client's Mandant value is overwritten.
		/// </summary>
		[WebMethod]		
		public bool DeleteUser(MATAuthenticationDataset ads, AdminUserDataSet user)
		{													
			SqlConnection cn=null;
			SqlTransaction tn= null;
			try
			{			
				if (!IsAuthenticated(ads) || 
					!this.HasSuperUserRights(ads))
					return false;

				user.AdminUserTable[0].Mandant = ads.he_mandant[0].MANDANT;
				cn= Persistence.getConnection();
				tn= cn.BeginTransaction();
				he_login login = new he_login();
				// The he_login call decides success; false rolls the transaction back and true
				// commits it.
				bool returnedOK = login.AuthorizedDeleteAdminUser(user,cn,tn);
				if (!returnedOK)
					tn.Rollback();
				else
					tn.Commit();
				return returnedOK;
			}
			catch(Exception e)
			{
				tn.Rollback();			
				SendErrorMail(this, e);
				throw e;
			}		
			finally
			{
				Persistence.returnConnection(cn);
			}
		}


		/// <summary>
		/// Creates an admin user for the caller's mandator inside a transaction; only super users
		/// may call it.
		/// </summary>
		[WebMethod]		
		public bool CreateUser(MATAuthenticationDataset ads, AdminUserDataSet user)
		{													
			SqlConnection cn=null;
			SqlTransaction tn= null;
			try
			{			
				if (!IsAuthenticated(ads) || 
					!this.HasSuperUserRights(ads))
					return false;

				// When the client sent no Kunde, the company comes from the MATUserCompany app
				// setting.
				if (user.AdminUserTable[0].IsKundeNull())
					user.AdminUserTable[0].Kunde= System.Configuration.ConfigurationSettings.AppSettings.Get("MATUserCompany");

				user.AdminUserTable[0].Mandant = ads.he_mandant[0].MANDANT;
				cn= Persistence.getConnection();
				tn= cn.BeginTransaction();
				he_login login = new he_login();
				bool returnedOK = login.AuthorizedAddAdminUser(user,cn,tn);
				if (!returnedOK)
					tn.Rollback();
				else
					tn.Commit();
				return returnedOK;
			}
			catch(Exception e)
			{
				tn.Rollback();			
				SendErrorMail(this, e);
				throw e;
			}		
			finally
			{
				Persistence.returnConnection(cn);
			}
		}

		/// <summary>
		/// Unlike create and delete, the mandator is passed to he_login as an argument instead of
		/// being written into the user row.
		/// </summary>
		[WebMethod]		
		public bool UpdateUser(MATAuthenticationDataset ads, AdminUserDataSet user)
		{																
			SqlConnection cn=null;
			SqlTransaction tn= null;
			try
			{			
				if (!IsAuthenticated(ads) || 
					!this.HasSuperUserRights(ads))
					return false;

				cn= Persistence.getConnection();
				tn= cn.BeginTransaction();
				he_login login = new he_login();
				bool returnedOK = login.AuthorizedUpdateAdminUser(user.AdminUserTable[0].Name,ads.he_mandant[0].MANDANT,user,cn,tn);
				if (!returnedOK)
					tn.Rollback();
				else
					tn.Commit();
				return returnedOK;
			}
			catch(Exception e)
			{
				tn.Rollback();			
				SendErrorMail(this, e);
				throw e;
			}		
			finally
			{
				Persistence.returnConnection(cn);
			}
		}

		/// <summary>
		/// Finds users whose own mobile number, or any MSISDN of their customer, contains the
		/// pattern; the pattern is wrapped in % so it matches as a substring.
		/// </summary>
		[WebMethod]
		public MATUserSearchDataset SearchUser(MATAuthenticationDataset ads, String pattern)
		{
			try
			{
				if(!IsAuthenticated(ads)
					|| !HasReadAndChangePasswordRights(ads))
					return null;

				MATUserSearchDataset mds = new MATUserSearchDataset();
				// The left join yields one row per matching MSISDN, and the group by over every
				// selected column collapses those duplicates back to one row per user.
				String sql = "select u.mandant, u.kunde, u.name, u.password, u.nachname, u.vorname, u.MobilePhone, u.email, u.role, u.hasloggedin, u.failedlogins, c.Beschreibung as CustomerDescription " +
					"from  he_User u inner join he_customer c " +
					"on u.Mandant=c.Mandant and u.Kunde=c.Kunde " +
					"left outer join he_msisdn m " +
					"on u.mandant=m.mandator and u.kunde=m.customer " +
					"where u.Mandant=@Mandator and " +
					" (m.MSISDN like @SEARCHER or " +
					" u.MobilePhone like @SEARCHER) " +
					"group by u.mandant, u.kunde, u.name, u.password, u.nachname, u.vorname, u.MobilePhone, u.email, u.role, u.hasloggedin, u.failedlogins, c.Beschreibung " + 
					"order by CustomerDescription asc, u.Nachname asc, u.Vorname asc";

				SqlConnection connection = Persistence.getConnection();
				SqlCommand cmd = new SqlCommand(sql, connection);
				// he_User[0].Mandant equals he_mandant[0].MANDANT once IsAuthenticated has passed,
				// because Authenticate fills he_mandant from the same mandator.
				cmd.Parameters.Add("@Mandator", ads.he_User[0].Mandant);				
				cmd.Parameters.Add("@SEARCHER", String.Format("%{0}%", pattern));
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				adapter.Fill(mds.he_User);
				Persistence.returnConnection(connection);
				return mds;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}			
		}

		/// <summary>
		/// Restricts the search to one company and matches the pattern against last name, first
		/// name, email, mobile number or login name.
		/// </summary>
		[WebMethod]
		public MATUserSearchDataset SearchUserByCompany(MATAuthenticationDataset ads, String company, String pattern)
		{			
			try
			{
				if(!IsAuthenticated(ads)
					|| !HasReadAndChangePasswordRights(ads))
					return null;

				MATUserSearchDataset mds = new MATUserSearchDataset();
				String sql = "select u.*, c.Beschreibung as CustomerDescription from he_User u, he_customer c " +
					"where u.Mandant=@Mandator and u.Kunde=@Company and u.Kunde=c.Kunde and u.Mandant=c.Mandant and " +
					"(u.Nachname like @Pattern or u.Vorname like @Pattern or u.Email like @Pattern or u.MobilePhone like @Pattern or u.Name like @Pattern) " +					
					"order by CustomerDescription asc, u.Nachname asc, u.Vorname asc";
				
				SqlConnection connection = Persistence.getConnection();
				SqlCommand cmd = new SqlCommand(sql, connection);
				cmd.Parameters.Add("@Mandator", ads.he_User[0].Mandant);
				cmd.Parameters.Add("@Company", company);
				cmd.Parameters.Add("@Pattern", String.Format("%{0}%", pattern));
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				adapter.Fill(mds.he_User);				
				
				Persistence.returnConnection(connection);
				return mds;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}			
		}

		/// <summary>
		/// Matches the pattern against Fremdkundennummer only, within the caller's mandator.
		/// </summary>
		[WebMethod]
		public MATCompanySearchDataset SearchCompany(MATAuthenticationDataset ads, String pattern)
		{
			try
			{
				if(!IsAuthenticated(ads)
					|| !HasReadAndChangePasswordRights(ads))
					return null;

				MATCompanySearchDataset mds = new MATCompanySearchDataset();
				String sql = "select * from he_customer " +
					"where Mandant=@Mandator and Fremdkundennummer like @Pattern " +
					"order by Beschreibung asc";
				
				SqlConnection connection = Persistence.getConnection();
				SqlCommand cmd = new SqlCommand(sql, connection);
				cmd.Parameters.Add("@Mandator", ads.he_User[0].Mandant);
				cmd.Parameters.Add("@Pattern", String.Format("%{0}%", pattern));
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				adapter.Fill(mds.he_customer);								
				Persistence.returnConnection(connection);
				return mds;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}	

		/// <summary>
		/// Sets a new password for a user of the caller's mandator, then has MailWebService send it
		/// to that user and clears the user's failed-login counter.
		/// </summary>
		[WebMethod]
		public bool ChangePassword(MATAuthenticationDataset ads, String userId, String pwd, int reason)
		{
			try
			{
				if(!IsAuthenticated(ads)
					|| !HasReadAndChangePasswordRights(ads))
					return false;

				String UPD_SQL = "update he_User set Password=@Password where Mandant=@Mandator and Name=@UserId";
				SqlConnection conn = Persistence.getConnection();				
				SqlCommand updCmd = new SqlCommand(UPD_SQL, conn);
				updCmd.Parameters.Add("@Password", pwd);				
				updCmd.Parameters.Add("@Mandator", ads.he_User[0].Mandant);
				updCmd.Parameters.Add("@UserId", userId);
				int upd = updCmd.ExecuteNonQuery();
				Persistence.returnConnection(conn);
				// No updated row means no such user, so no mail is sent and the counter is left
				// alone.
				if(upd <= 0)
					return false;

				MailWebService ws = new MailWebService();
				// Send the new password to the user
				ws.sendPWD(ads.he_mandant[0].MANDANT, userId, reason, this.GetLanguage(ads));
				ResetFailedLoginCount(ads.he_mandant[0].MANDANT, userId);
				return true;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}		
		}

		/// <summary>
		/// Builds one statistics row per customer of the mandator, or only for the given company
		/// when it is not blank, plus all history rows of those customers.
		/// </summary>
		[WebMethod]
		public MATStatisticsDataset GetStatistics(MATAuthenticationDataset ads, String company)
		{		
			try
			{
				if(!IsAuthenticated(ads)
					|| !HasReadAndChangePasswordRights(ads))
					return null;

				String select = "select m.Mandant, c.Kunde, c.MAX_USER_MAILBOXES, m.LDAP_PFAD, c.Beschreibung from " +
					"he_customer c, " +
					"he_mandant m " +
					"where m.Mandant=@Mandator and " +
					"m.Mandant=c.Mandant";
				
				// The same blank test guards the SQL clause and the parameter below, so they
				// always appear together.
				if(company != null && company.Trim() != String.Empty)
					select = select + " and c.Kunde=@Company";

				SqlConnection conn = Persistence.getConnection();				
				SqlCommand selCmd = new SqlCommand(select, conn);
				selCmd.Parameters.Add("@Mandator", ads.he_User[0].Mandant);

				if(company != null && company.Trim() != String.Empty)
					selCmd.Parameters.Add("@Company", company);

				MATStatisticsDataset mds = new MATStatisticsDataset();
				// The reader is closed before the loop because the connection cannot run the
				// adapter commands while a reader is still open on it.
				SqlDataReader read = selCmd.ExecuteReader();				
				while(read.Read())
				{
					// MAX_USER_MAILBOXES (column 2) comes first, then -1 as the initial remaining
					// count, which the loop below replaces.
					mds.Statistics.AddStatisticsRow(read.GetInt32(2), -1, read.GetString(0), read.GetString(1), read.GetString(3), read.GetString(4));					
				}
				read.Close();

				// Each pass asks the directory for the current count and appends that customer's
				// history rows to the single CustomerHistory table.
				foreach (MATStatisticsDataset.StatisticsRow row in mds.Statistics)
				{
					row.RemainingMailboxes = this.GetRemainingMailboxCount(row);
					String sql = "select * from he_customer_history where Mandant=@Mandator and Kunde=@Customer";
					SqlCommand cmd = new SqlCommand(sql, conn);
					cmd.Parameters.Add("@Mandator", row.Mandator);
					cmd.Parameters.Add("@Customer", row.Customer);
					SqlDataAdapter adapter = new SqlDataAdapter(cmd);
					adapter.Fill(mds.CustomerHistory);
				}
				Persistence.returnConnection(conn);

				return mds;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}				
		}

		/// <summary>
		/// Queues a lock change for a whole company rather than changing it directly; needs full
		/// access or super user rights.
		/// </summary>
		[WebMethod]
		public bool ChangeLockState(MATAuthenticationDataset ads, String company, byte mtaLockAction)
		{	
			try
			{
				if (!IsAuthenticated(ads) ||
					!this.HasFullAccessRights(ads))
					return false;

				// calculate
				bool allowBatch = true;
				// Action 2 maps to state 0 with batch allowed, 1 to state 10000 with batch
				// allowed, 3 to Int32.MaxValue with batch forbidden, and any other value throws.
				int matLockState = 0;
				switch(mtaLockAction) 
				{
					case 2: // set unlocked
						allowBatch = true;			
						matLockState = 0;
						break;
					case 1: // set hardlock
						allowBatch = true;
						matLockState = 10000;
						break;
					case 3: // set permanent lock
						allowBatch = false;
						matLockState = Int32.MaxValue;
						break;
					default: throw new InvalidOperationException(mtaLockAction.ToString());
				}

				// ChangeAllowBatchFlag is set here, so unlike SetLockLevelForCustomer this command
				// also writes the batch flag; User null means the whole customer.
				HandleMTACommand cmd = new HandleMTACommand();
				cmd.Action = MtaAction.changeLockState;
				cmd.CalledByBatch = false;
				cmd.ChangeAllowBatchFlag = true;
				cmd.Customer = company;
				cmd.Mandator = ads.he_mandant[0].MANDANT;
				cmd.MatLockState = matLockState;
				cmd.NewAllowBatchFlag = allowBatch;
				cmd.User = null;

				// The change happens only when the queued task is processed; racf records the
				// caller's login name and AdminUserId and CompanyId are -1.
				Task newTask = new Task();
				newTask.Action = "Modify";
				newTask.ObjectTyp = "Master Admin Tool";
				newTask.racf = ads.he_User[0].Name;
				newTask.AdminUserId = "-1";
				newTask.CompanyId = -1;
				newTask.Data = cmd.convertToXML();
				newTask.Message = "";
				newTask.insert();
				
				return true;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Deletes every row of he_settings_control, not only those of the caller's mandator; needs
		/// full access rights and returns true unless the delete throws.
		/// </summary>
		[WebMethod]
		public bool ClearAll(MATAuthenticationDataset ads)
		{
			if (!IsAuthenticated(ads) ||
				!this.HasFullAccessRights(ads))
				return false;

			SqlConnection connection = Persistence.getConnection();
			try
			{
				String sql = @"DELETE FROM he_settings_control";				
				SqlCommand cmd = new SqlCommand(sql, connection);
				cmd.ExecuteNonQuery();
				return true;			
			}
			finally
			{
				Persistence.returnConnection(connection);
			}
		}


		/// <summary>
		/// Returns "*" when the dataset has no language row or the language is empty or blank.
		/// </summary>
		[WebMethod]
		public String GetLanguage(MATAuthenticationDataset ads)
		{		
			//if there is no explicit language passed in the structure, reply the default language
			if (ads.Language == null || 
				ads.Language.Rows.Count <= 0 || 
				ads.Language[0].Language == null || 
				ads.Language[0].Language.Trim() == String.Empty)
				return "*";
			
			return ads.Language[0].Language;
		}

		/// <summary>
		/// Re-runs Authenticate with the credentials stored in the client's dataset, so a wrong
		/// password here also raises the failed-login counter.
		/// </summary>
		[WebMethod]
		public bool IsAuthenticated(MATAuthenticationDataset ds)
		{																												
			// Exactly one user row is required; the rows below are read at index 0.
			if(ds == null || ds.he_User == null || ds.he_User.Rows.Count != 1)
				return false;

			if(ds.he_User[0].Name == null ||
				ds.he_User[0].Password == null ||
				ds.he_User[0].Mandant == null)
				return false;

			//check username/ password and the role stored for the user
			MATAuthenticationDataset stored = Authenticate(ds.he_User[0].Mandant, ds.he_User[0].Name, ds.he_User[0].Password, this.GetLanguage(ds));
			// Besides the credentials, the role, the mandator and its LDAP path sent by the client
			// must match the stored ones, so a client cannot raise its own role by editing the
			// dataset.
			return stored != null &&
				stored.he_User.Rows.Count == 1 &&
				stored.he_User[0].Role == ds.he_User[0].Role &&
				ds.he_mandant.Rows.Count == 1 &&
				stored.he_mandant[0].MANDANT == ds.he_mandant[0].MANDANT &&
				stored.he_mandant[0].LDAP_PFAD == ds.he_mandant[0].LDAP_PFAD;
		}

		/// <summary>
		/// Lowest access level: true for readAndChangePassword, superUser and fullAccess.
		/// </summary>
		[WebMethod]
		public bool HasReadAndChangePasswordRights(MATAuthenticationDataset ads)
		{				
			return ads.he_User[0].Role == (int) UserRoles.readAndChangePassword ||
				ads.he_User[0].Role == (int) UserRoles.superUser ||
				ads.he_User[0].Role == (int) UserRoles.fullAccess;
		}

		/// <summary>
		/// Middle access level: superUser or fullAccess, so readAndChangePassword users are
		/// excluded.
		/// </summary>
		[WebMethod]
		public bool HasFullAccessRights(MATAuthenticationDataset ads)
		{				
			return ads.he_User[0].Role == (int) UserRoles.superUser ||
				ads.he_User[0].Role == (int) UserRoles.fullAccess;
		}

		/// <summary>
		/// Only superUser passes; used for creating, updating and deleting admin users.
		/// </summary>
		[WebMethod]
		public bool HasSuperUserRights(MATAuthenticationDataset ads)
		{				
			return ads.he_User[0].Role == (int) UserRoles.superUser;
		}

		#region lock management		

		/// <summary>
		/// Queues a lock level for a customer; the mandator argument must equal the caller's, and
		/// errors are mailed and reported as false instead of being thrown.
		/// </summary>
		[WebMethod]
		public bool SetLockLevelForCustomer(MATAuthenticationDataset ads, String mandator, String customer, int lockLevel, bool calledByBatch)
		{
			try
			{
				if(!IsAuthenticated(ads)
					|| !this.HasFullAccessRights(ads)
					|| mandator != ads.he_mandant[0].MANDANT)
					return false;

				// ChangeAllowBatchFlag is not set here, so only the lock state and the batch
				// origin are sent.
				HandleMTACommand cmd = new HandleMTACommand();
				cmd.Action = MtaAction.changeLockState;
				cmd.Mandator = mandator;
				cmd.Customer = customer;
				cmd.User = null;
				cmd.CalledByBatch = calledByBatch;
				cmd.MatLockState = lockLevel;
                
				Task newTask = new Task();
				newTask.Action = "Modify";
				newTask.ObjectTyp = "Master Admin Tool";
				newTask.racf = ads.he_User[0].Name;					
				newTask.AdminUserId = "-1";
				newTask.CompanyId = -1;
				newTask.Data = cmd.convertToXML();
				newTask.Message = "";
				newTask.insert();
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Same as SetLockLevelForCustomer, but the command names a single user of the customer.
		/// </summary>
		[WebMethod]
		public bool SetLockLevelForUser(MATAuthenticationDataset ads, String mandator, String customer, String user, int lockLevel, bool calledByBatch)
		{
			try
			{
				if(!IsAuthenticated(ads)
					|| !this.HasFullAccessRights(ads)
					|| mandator != ads.he_mandant[0].MANDANT)
					return false;

				HandleMTACommand cmd = new HandleMTACommand();
				cmd.Action = MtaAction.changeLockState;
				cmd.Mandator = mandator;
				cmd.Customer = customer;
				cmd.User = user;
				cmd.CalledByBatch = calledByBatch;
				cmd.MatLockState = lockLevel;
                
				Task newTask = new Task();
				newTask.Action = "Modify";
				newTask.ObjectTyp = "Master Admin Tool";
				newTask.racf = ads.he_User[0].Name;					
				newTask.AdminUserId = "-1";
				newTask.CompanyId = -1;
				newTask.Data = cmd.convertToXML();
				newTask.Message = "";
				newTask.insert();			
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sends one plain text mail whose subject and body are looked up by lock level, language
		/// and the caller's mandator; any failure gives false.
		/// </summary>
		[WebMethod]
		public bool SendLockMail(MATAuthenticationDataset ads, String toAddress, int locklevel, String language)
		{
			try
			{
				if(!IsAuthenticated(ads) ||
					!this.HasReadAndChangePasswordRights(ads))
					return false;

				MailMessage msg = new MailMessage();
				msg.To = toAddress;
				msg.From =GlobalConfig.Instance.ConfigData.Administrator_Email;
				msg.Subject = GetMessage(MSG_ID_MAIL_SUBJECT + locklevel, language, ads.he_mandant[0].MANDANT);
				msg.BodyFormat = MailFormat.Text;
				msg.Body = GetMessage(MSG_ID_MAIL_BODY + locklevel, language, ads.he_mandant[0].MANDANT);
				SmtpDirect.SimpleSend(msg);
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Mails every email address and every SMS gateway address of the customer's users; only a
		/// failure outside the loop yields false.
		/// </summary>
		[WebMethod]
		public bool SendLockMails(MATAuthenticationDataset ads, String mandator, String customer, int locklevel, String language)
		{
			try
			{
				if(!IsAuthenticated(ads) ||
					!this.HasReadAndChangePasswordRights(ads))
					return false;

				IList email = GetCustomerEmailAddresses(customer, mandator);
				// The SMS addresses are appended to the same list the email lookup returned.
				email = GetCustomerSMSAddresses(customer, mandator, email);

				foreach(String address in email)
				{
					// Each address has its own try so a failed send is skipped and the remaining
					// addresses are still mailed.
					try
					{
						MailMessage msg = new MailMessage();
						msg.To = address;
						msg.From = GlobalConfig.Instance.ConfigData.Administrator_Email;
						msg.Subject = GetMessage(MSG_ID_MAIL_SUBJECT + locklevel, language, ads.he_mandant[0].MANDANT);
						msg.BodyFormat = MailFormat.Text;
						msg.Body = GetMessage(MSG_ID_MAIL_BODY + locklevel, language, ads.he_mandant[0].MANDANT);
						SmtpDirect.SimpleSend(msg);
					}
					catch
					{						
					}
				}
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the LockState of one company of the caller's mandator, -1 without rights, and
		/// throws ArgumentException when the company is unknown.
		/// </summary>
		[WebMethod]
		public int GetLockLevel(MATAuthenticationDataset ads, String company)
		{
			try
			{		
				if(!IsAuthenticated(ads) ||
					!this.HasReadAndChangePasswordRights(ads))
					return -1;

				String select = "select LockState from he_customer c where Mandant=@Mandator and Kunde=@Company";				
				SqlConnection conn = Persistence.getConnection();
				SqlCommand selCmd = new SqlCommand(select, conn);
				selCmd.Parameters.Add("@Mandator", ads.he_User[0].Mandant);
				selCmd.Parameters.Add("@Company", company);
				SqlDataReader read = selCmd.ExecuteReader();				
				if(!read.HasRows || !read.Read())
					throw new ArgumentException("customer not found: " + company);

				int lockState = read.GetInt32(0);				
				Persistence.returnConnection(conn);
				return lockState;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}
		
		/// <summary>
		/// Counts mailboxes in the directory OU built from customer and mandator path, e.g. "C1"
		/// and "OU=M1,DC=x" give "OU=C1,OU=M1,DC=x"; gateway throws NotSupportedException and other
		/// service values return -1.
		/// </summary>
		[WebMethod]
		public int GetCurrentMailboxCount(MATAuthenticationDataset ads, String customer, LimitServiceTypes service)
		{
			try
			{
				if (!IsAuthenticated(ads) ||
					!this.HasReadAndChangePasswordRights(ads))
					return -1;

				int result = -1;
				switch (service)
				{
					case LimitServiceTypes.compro24:
					{
						long mailboxCount = CDOUser.getCurrentMailboxCount(string.Format("OU={0},{1}", customer,ads.he_mandant[0].LDAP_PFAD));
						// Convert.ToInt32 throws OverflowException if the long count is outside
						// the int range.
						result = Convert.ToInt32(mailboxCount);
						break;
					}
					case LimitServiceTypes.gateway:
					{
						throw new NotSupportedException();
					}
				}

				return result;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Reads MAX_USER_MAILBOXES for compro24; the helper throws when the customer has no row.
		/// </summary>
		[WebMethod]
		public int GetMaxMailbox(MATAuthenticationDataset ads, String customer, LimitServiceTypes service)
		{
			try
			{
				if (!IsAuthenticated(ads) ||
					!this.HasReadAndChangePasswordRights(ads))
					return -1;

				int result = -1;
				switch (service)
				{
					case LimitServiceTypes.compro24:
					{
						result = GetMaxMailboxCount(customer, ads.he_mandant[0].MANDANT);
						break;
					}
					case LimitServiceTypes.gateway:
					{
						throw new NotSupportedException();
					}
				}

				return result;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}
		
		/// <summary>
		/// Current minus maximum, e.g. 12 mailboxes against a limit of 10 gives 2 and 7 gives -3;
		/// each inner call authenticates again.
		/// </summary>
		[WebMethod]
		public int GetLimitExceeding(MATAuthenticationDataset ads, String customer, LimitServiceTypes service)
		{
			try
			{
				if (!IsAuthenticated(ads) ||
					!this.HasReadAndChangePasswordRights(ads))
					return -1;

				int result = -1;
				switch (service)
				{
					case LimitServiceTypes.compro24:
					{
						int current = this.GetCurrentMailboxCount(ads, customer, service);
						int max = this.GetMaxMailbox(ads, customer, service);
						result = current - max;
						break;
					}
					case LimitServiceTypes.gateway:
					{
						throw new NotSupportedException();
					}
				}

				return result;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Lists lock state and lock date for every customer of the mandator, locked or not.
		/// </summary>
		[WebMethod]
		public MATLockedCustomersDataset GetLockedCustomers(MATAuthenticationDataset ads)
		{
			try
			{
				if(!IsAuthenticated(ads)
					|| !HasReadAndChangePasswordRights(ads))
					return null;

				MATLockedCustomersDataset mds = new MATLockedCustomersDataset();
				
				String select = "select Kunde as Customer,LockState as LockLevel,LockDate from he_customer where Mandant=@Mandator";

				SqlConnection conn = Persistence.getConnection();				
				SqlCommand selCmd = new SqlCommand(select, conn);
				selCmd.Parameters.Add("@Mandator", ads.he_mandant[0].MANDANT);

				SqlDataAdapter da = new SqlDataAdapter(selCmd);
				da.Fill(mds.LockedCustomers);
				Persistence.returnConnection(conn);

				return mds;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Same list, filtered to customers whose LockState equals lockLevel exactly.
		/// </summary>
		[WebMethod]
		public MATLockedCustomersDataset GetLockedCustomersByLevel(MATAuthenticationDataset ads, int lockLevel)
		{
			try
			{
				if(!IsAuthenticated(ads)
					|| !HasReadAndChangePasswordRights(ads))
					return null;

				MATLockedCustomersDataset mds = new MATLockedCustomersDataset();
				
				String select = "select Kunde as Customer,LockState as LockLevel,LockDate from he_customer where Mandant=@Mandator and LockState=@LockLevel";

				SqlConnection conn = Persistence.getConnection();				
				SqlCommand selCmd = new SqlCommand(select, conn);
				selCmd.Parameters.Add("@Mandator", ads.he_mandant[0].MANDANT);
				selCmd.Parameters.Add("@LockLevel", lockLevel);

				SqlDataAdapter da = new SqlDataAdapter(selCmd);
				da.Fill(mds.LockedCustomers);
				Persistence.returnConnection(conn);

				return mds;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}
		#endregion

		#region msisdn management
		/// <summary>
		/// compro24State -1 disables the state filter, and 0 additionally requires the MSISDN to
		/// have no customer; the search is not limited to the caller's mandator.
		/// </summary>
		[WebMethod]
		public MATMsisdnSearchDataset SearchMsisdns(MATAuthenticationDataset ads, String pattern, int compro24State)
		{
			try
			{
				if(!IsAuthenticated(ads)
					|| !HasReadAndChangePasswordRights(ads))
					return null;

				MATMsisdnSearchDataset mds = new MATMsisdnSearchDataset();
				String sql = "select * from " +
					" he_msisdn where MSISDN like @Pattern";

				// The int is appended to the SQL text; only the pattern goes in as a parameter.
				if(compro24State != -1)
				{
					sql += " and ComPro24State = " + compro24State;
				}

				if(compro24State == 0)
				{
					sql += " and Customer IS NULL";
				}
				
				SqlConnection connection = Persistence.getConnection();
				SqlCommand cmd = new SqlCommand(sql, connection);
				cmd.Parameters.Add("@Pattern", String.Format("%{0}%", pattern));
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				adapter.Fill(mds.he_msisdn);
				Persistence.returnConnection(connection);
				return mds;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}
		#endregion

		#region helper functions
		/// <summary>
		/// Returns one entry per user row, so duplicates and empty addresses are kept as stored.
		/// </summary>
		private IList GetCustomerEmailAddresses(String customer, String mandator)
		{			
			// get email addresses
			IList result = new ArrayList();
			String select = "select EMail from he_User where Mandant=@Mandator and Kunde=@Company";				
			SqlConnection conn = Persistence.getConnection();
			SqlCommand selCmd = new SqlCommand(select, conn);
			selCmd.Parameters.Add("@Mandator", mandator);
			selCmd.Parameters.Add("@Company", customer);
			SqlDataReader read = selCmd.ExecuteReader();
				
			while (read.Read())
			{					
				result.Add(read.GetString(0));
			}

			read.Close();
			Persistence.returnConnection(conn);

			return result;
		}

		/// <summary>
		/// The Hashtable keys remove duplicate mobile numbers, and numbers of three characters or
		/// fewer are skipped.
		/// </summary>
		private IList GetCustomerSMSAddresses(String customer, String mandator, IList list)
		{
			Hashtable unique = new Hashtable();

			String select = "select MobilePhone from he_User where Mandant=@Mandator and Kunde=@Company";				
			SqlConnection conn = Persistence.getConnection();
			SqlCommand selCmd = new SqlCommand(select, conn);
			selCmd.Parameters.Add("@Mandator", mandator);
			selCmd.Parameters.Add("@Company", customer);
			SqlDataReader read = selCmd.ExecuteReader();
				
			while (read.Read())
			{					
				if(read.GetString(0).Length > 3)
					unique[read.GetString(0)] = "MobilePhone";
			}

			read.Close();

			foreach(String phone in unique.Keys)
			{
				// The SMS_Gateway setting is a format string whose {0} receives the number after
				// PhoneNumberProcessor.Adjust; the order follows the Hashtable keys.
				list.Add(String.Format(System.Configuration.ConfigurationSettings.AppSettings.Get("SMS_Gateway"), PhoneNumberProcessor.Adjust(phone)));
			}

			Persistence.returnConnection(conn);

			return list;
		}

		/// <summary>
		/// Throws ArgumentException when the customer has no row, which the calling web method
		/// mails and rethrows.
		/// </summary>
		private int GetMaxMailboxCount(String customer, String mandator)
		{					
			String select = "select MAX_USER_MAILBOXES from he_customer where Mandant=@Mandator and Kunde=@Company";				
			SqlConnection conn = Persistence.getConnection();
			SqlCommand selCmd = new SqlCommand(select, conn);
			selCmd.Parameters.Add("@Mandator", mandator);
			selCmd.Parameters.Add("@Company", customer);
			SqlDataReader read = selCmd.ExecuteReader();
			if(!read.HasRows || !read.Read())
				throw new ArgumentException("error reading MAX_USER_MAILBOXES: " + customer);

			int count = read.GetInt32(0);
			read.Close();
			Persistence.returnConnection(conn);
			return count;
		}

		/// <summary>
		/// Message text comes from ParameterWebService by id, language and mandator.
		/// </summary>
		private String GetMessage(String id, String language, String mandator)
		{
			ParameterWebService service = new ParameterWebService();
			return service.GetMessageString(id, language, mandator);
		}

		/// <summary>
		/// Directory attribute names that findUserByPattern searches: given name, mail, proxy
		/// addresses, telephone, mobile and surname.
		/// </summary>
		private IList CreateSearchFieldList()
		{
			IList fieldList = new ArrayList();
			fieldList.Add("givenName");
			fieldList.Add("mail");
			fieldList.Add("proxyAddresses");
			fieldList.Add("telephoneNumber");
			fieldList.Add("mobile");
			fieldList.Add("sn");

			return fieldList;
		}

		/// <summary>
		/// Free slots for a statistics row: limit 10 with 7 mailboxes gives 3, 12 mailboxes gives
		/// 0, and a directory error gives -1 after the error mail.
		/// </summary>
		private int GetRemainingMailboxCount(MATStatisticsDataset.StatisticsRow row)
		{
			long count = -1;
			try
			{
				count = CDOUser.getCurrentMailboxCount(string.Format("OU={0},{1}", row.Customer, row.LdapPath));
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				return -1;
			}

			int current = Convert.ToInt32(count);
			return current >= row.MailboxLimit ? 0 : row.MailboxLimit - current;
		}

		/// <summary>
		/// Returns the stored FailedLogins value, or -1 when the mandator has no user with that
		/// name.
		/// </summary>
		public static int GetFailedLoginCount(string mandator, string userid)
		{
			SqlConnection conn = Persistence.getConnection();
		
			try
			{
				String sql = @"select FailedLogins from he_User where Mandant=@Mandator AND Name=@UserId";
				SqlCommand cmd = new SqlCommand(sql, conn);
				cmd.Parameters.Add("@Mandator", mandator);
				cmd.Parameters.Add("@UserId", userid); 
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (!reader.HasRows || !reader.Read()) 
					{
						return -1; 
					}
					
					return reader.GetInt32(0);
				}
			}
			catch(Exception x)
			{
				throw x;
			}
			finally
			{
				Persistence.returnConnection(conn);
			}		
		}

		/// <summary>
		/// Increments in SQL, so two failures at once each add one; no row is touched for an
		/// unknown user.
		/// </summary>
		public static void IncreaseFailedLoginCount(string mandator, string userid)
		{
			SqlConnection conn = Persistence.getConnection();
		
			try
			{
				String sql = @"update he_User set FailedLogins=FailedLogins+1 where Mandant=@Mandator AND Name=@UserId";
				SqlCommand cmd = new SqlCommand(sql, conn);
				cmd.Parameters.Add("@Mandator", mandator);
				cmd.Parameters.Add("@UserId", userid); 
				cmd.ExecuteNonQuery(); 
			}
			catch(Exception x)
			{
				throw x;
			}
			finally
			{
				Persistence.returnConnection(conn);
			}		
		}

		/// <summary>
		/// Sets the counter to 0; called after a successful login and after a password change.
		/// </summary>
		public static void ResetFailedLoginCount(string mandator, string userid)
		{
			SqlConnection conn = Persistence.getConnection();
		
			try
			{
				String sql = @"update he_User set FailedLogins=0 where Mandant=@Mandator AND Name=@UserId";
				SqlCommand cmd = new SqlCommand(sql, conn);
				cmd.Parameters.Add("@Mandator", mandator);
				cmd.Parameters.Add("@UserId", userid); 
				cmd.ExecuteNonQuery(); 
			}
			catch(Exception x)
			{
				throw x;
			}
			finally
			{
				Persistence.returnConnection(conn);
			}		
		}
		#endregion

		#region exchange mailbox user functions
		/// <summary>
		/// Orders directory users by last name, then first name, with null names treated as empty
		/// strings.
		/// </summary>
		private class MailboxUserComparer : IComparer
		{
			#region IComparer Members

			public int Compare(object x, object y)
			{
				// Any non-User argument compares as greater, even when both arguments are
				// non-User.
				if(!(x is Common.User) || !(y is Common.User))
					return 1;

				Common.User u1 = x as Common.User;
				Common.User u2 = y as Common.User;
				int diff = (u1.lastname != null ? u1.lastname : String.Empty).CompareTo(u2.lastname != null ? u2.lastname : String.Empty);
				if(diff == 0)
					diff = (u1.firstname != null ? u1.firstname : String.Empty).CompareTo(u2.firstname != null ? u2.firstname : String.Empty);				

				return diff;
			}

			#endregion
		}

		/// <summary>
		/// Loads every company of the mandator, then searches the directory under each company and
		/// adds the sorted matches as mailbox user rows.
		/// </summary>
		[WebMethod]
		public MATMailboxUserSearchDataset SearchMailboxUser(MATAuthenticationDataset ads, String pattern)
		{
			try
			{
				if(!IsAuthenticated(ads)
					|| !HasReadAndChangePasswordRights(ads))
					return null;

				MATMailboxUserSearchDataset mds = new MATMailboxUserSearchDataset();
				String sql = "select Mandant as MandatorId,Kunde as CompanyId,Beschreibung as CompanyDescription from he_customer where Mandant=@Mandator order by CompanyDescription asc";
				
				SqlConnection connection = Persistence.getConnection();
				SqlCommand cmd = new SqlCommand(sql, connection);
				cmd.Parameters.Add("@Mandator", ads.he_User[0].Mandant);				
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				adapter.Fill(mds.Company);
				Persistence.returnConnection(connection);
		
				IList fieldList = this.CreateSearchFieldList();
				IComparer comparer = new MailboxUserComparer();
				IList list = null;
				foreach (MATMailboxUserSearchDataset.CompanyRow row in mds.Company)
				{
					list = CDOUser.findUserByPattern(pattern, fieldList, ads.he_mandant[0].LDAP_PFAD, row.CompanyId);

					// A null result means no matches for that company; the search moves on to the
					// next one.
					if(list == null)
						continue;
			
					// Only an ArrayList result is sorted; other IList types keep the directory's
					// order.
					if(list is ArrayList)
						((ArrayList) list).Sort(comparer);

					foreach (Common.User user in list)
					{
						mds.MailboxUser.AddMailboxUserRow(user.UserId, user.firstname, user.lastname, row.CompanyId, row.MandatorId);
					}
				}

				return mds;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}			
		}

		/// <summary>
		/// Queues a Msg24Mailbox modify task carrying the new password, with the mandator's default
		/// domain and store.
		/// </summary>
		[WebMethod]
		public bool ChangeMailboxUserPassword(MATAuthenticationDataset ads, String companyId, String userId, String password)
		{
			try
			{
				if(!this.IsAuthenticated(ads)
					|| !this.HasReadAndChangePasswordRights(ads))
					return false;

				Common.User user = new Common.User();
				user.UserId = userId;
				user.password = password;
				HandleMsg24MailboxCommand command = new HandleMsg24MailboxCommand();
				command.Action = MailboxAction.modify;
				command.User = user;
				command.Customer = companyId;
				command.Mandator = ads.he_mandant[0].MANDANT;
				command.DefaultDomain = ads.he_mandant[0].DefaultDomain;
				command.DefaultStore = ads.he_mandant[0].Store;                

				Task newTask = new Task();
				newTask.Action = "Modify";
				newTask.ObjectTyp = "Msg24Mailbox";
				// racf holds the target mailbox user's id here, not the caller's login name as in
				// the lock tasks.
				newTask.racf = user.UserId;
				newTask.AdminUserId = "-1";
				newTask.CompanyId = -1;
				newTask.Data = command.convertToXML();
				newTask.Message = "";
				newTask.insert();			
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				return false;
			}

			return true;
		}
		#endregion
		
		/// <summary>
		/// Creates a customer and its first admin user in one transaction, then logs that admin in
		/// and returns the resulting DS_User; needs full access rights.
		/// </summary>
		[WebMethod]
		public DS_User CreateCustomer(MATAuthenticationDataset mads, DS_User customerData, AdminUserDataSet auds)
		{
			if (!IsAuthenticated(mads) ||
				!HasFullAccessRights(mads))
			{
				return null;
			}
			
			SqlConnection cn=null;
			SqlTransaction tn=null;
			DS_User result=null;
			he_login login = new he_login();
			
			try
			{
				cn= Persistence.getConnection();
				tn= cn.BeginTransaction();
				DS_User dsUser = login.AuthorizedCreateCustomer(customerData, cn, tn);
				// The new admin user is attached to the customer key just created, so whatever
				// Kunde the client sent is replaced.
				auds.AdminUserTable[0].Kunde = dsUser.he_customer[0].Kunde;
				login.AuthorizedAddAdminUser(auds, cn, tn);
				tn.Commit();
				// The login runs after the commit, so its result reflects the stored customer and
				// admin user.
				result = login.he_logon(auds.AdminUserTable[0].Mandant,auds.AdminUserTable[0].Name,auds.AdminUserTable[0].Password);
			}
			catch(UserIdNotUniqueException uniqueException) 
			{
				tn.Rollback();
				// A duplicate user id reaches the client as a SOAP client fault with the exception
				// attached.
				throw new SoapException(UserIdNotUniqueException.MSG_USER_ALREADY_EXISTS, SoapException.ClientFaultCode, uniqueException);
			}
			catch(Exception e)
			{
				// Connection becomes null once the transaction has been committed or rolled back,
				// so a failure after the commit skips the rollback; other errors return null
				// instead of throwing.
				if (tn.Connection != null) tn.Rollback();
				SendErrorMail(this,e);
				result = null;
			}
			finally
			{
				Persistence.returnConnection(cn);
			}

			return result; 
		}

		#region LDAPCheck
		/// <summary>
		/// Looks up one customer from a full OU path: "OU=C1,OU=M1,DC=x" gives customer "C1" from
		/// the first part and mandator "M1" from the second; fewer than two parts throws.
		/// </summary>
		[WebMethod]
		public MATCustomerStatesDataset GetCustomerState(MATAuthenticationDataset ads, String fullLdap)
		{
			try
			{
				if(!IsAuthenticated(ads) || !HasFullAccessRights(ads))
					return null;
				SqlConnection conn = Persistence.getConnection();
				MATCustomerStatesDataset mds = new MATCustomerStatesDataset();	
				String mandant = fullLdap.Split(',')[1].Split('=')[1].Trim();
				String customer = fullLdap.Split(',')[0].Split('=')[1].Trim();

				String select = "select * from he_customer where Mandant=@Mandator and Kunde=@Customer";
				SqlCommand cmd = new SqlCommand(select, conn);
				cmd.Parameters.Add("@Mandator", mandant);
				cmd.Parameters.Add("@Customer", customer);
				SqlDataAdapter da = new SqlDataAdapter(cmd);
				da.Fill(mds.he_customer);
				// Only an exact single match is marked found and given the OU and the live mailbox
				// count; otherwise the dataset is returned as filled.
				if(mds.he_customer.Rows.Count == 1)
				{
					mds.he_customer[0].ExtFound = true;
					mds.he_customer[0].ExtOU = fullLdap;
					mds.he_customer[0].ExtCurrentMailbox = Common.CDOUser.getCurrentMailboxCount(string.Format(fullLdap));
				}

				Persistence.returnConnection(conn);
				return mds;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Lists the sub-OUs under baseLdap and returns one row per OU, taking the mandator from
		/// the first part of baseLdap and the customer from each OU's value.
		/// </summary>
		[WebMethod]
		public MATCustomerStatesDataset GetCustomerStates(MATAuthenticationDataset ads, String baseLdap)
		{
			try
			{
				if(!IsAuthenticated(ads) || !HasReadAndChangePasswordRights(ads))
					return null;
				SqlConnection conn = Persistence.getConnection();
				MATCustomerStatesDataset mds = new MATCustomerStatesDataset();
				StringCollection ous = Common.CDOUser.GetSubOUs(baseLdap);
				String mandant = baseLdap.Split(',')[0].Split('=')[1].Trim();

				foreach(String ou in ous)
				{
					String select = "select * from he_customer where Mandant=@Mandator and Kunde=@Customer";
					SqlCommand cmd = new SqlCommand(select, conn);
					cmd.Parameters.Add("@Mandator", mandant);
					cmd.Parameters.Add("@Customer", ou.Split('=')[1].Trim());
					SqlDataAdapter da = new SqlDataAdapter(cmd);
					// Comparing the row count before and after the fill shows whether this OU
					// matched a customer.
					int before = mds.he_customer.Rows.Count;
					da.Fill(mds.he_customer);
					if(before == mds.he_customer.Rows.Count)
					{
						// An OU without a customer still gets a row carrying the mandator and the
						// OU, with the remaining fields empty, zero or false.
						mds.he_customer.Addhe_customerRow(mandant, String.Empty, String.Empty, 0, String.Empty, 0, false, DateTime.MinValue, 0, 0, 0, 0, 0, 0, ou, false, 0);
					}
					else
					{	
						// The matched row is the last one added, so it is marked found and given
						// its OU and the mailbox count under the full path built from the OU and
						// baseLdap.
						mds.he_customer[mds.he_customer.Rows.Count - 1].ExtFound = true;	
						mds.he_customer[mds.he_customer.Rows.Count - 1].ExtOU = ou;
						mds.he_customer[mds.he_customer.Rows.Count - 1].ExtCurrentMailbox = Common.CDOUser.getCurrentMailboxCount(string.Format("{0},{1}", ou, baseLdap));
					}
				}

				Persistence.returnConnection(conn);
				return mds;
			}
			catch(Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}
		#endregion
	}
}
