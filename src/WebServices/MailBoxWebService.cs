/*
 * Exposes web methods that report mailbox quotas, look up user and resource mailboxes in the
 * directory, and queue create, change and delete requests for them. Every web method first passes
 * its DS_User argument to IsAuthenticated, then reads he_customer[0] and he_mandant[0] to build
 * the directory path from Kunde and LDAP_PFAD and to fill command fields. Read methods query
 * Common.CDOUser and Common.CDOAccess directly and copy the results into a MailBoxDataset. Write
 * methods never change the directory themselves: they build a Common.HandleMsg24MailboxCommand,
 * serialize it to XML and store it as a Common.Task. The private materialize helpers turn dataset
 * rows into Common.User and wrapper objects, and unmaterializeServices does the reverse for
 * service flags.
 */
namespace WebServices
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Collections;
	using System.Web.Services;
	using WebServices;
	
	/// <summary>
	/// Keeps no per-request state apart from the designer container and a static delimiter, so each
	/// web method works only from its arguments and the directory.
	/// </summary>
	public class MailBoxWebService : WebServiceBase
	{		
		#region Web Service Designer Code
		/// <summary>
		/// InitializeComponent has an empty body here, so construction sets up nothing beyond the
		/// base class.
		/// </summary>
		public MailBoxWebService()
		{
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
			// In this class components is only ever set to null, so only the base disposal runs
			// unless components are assigned elsewhere.
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion
		#endregion

		/// <summary>
		/// Answers whether the customer may create no more user mailboxes, comparing the
		/// customer-wide MAX_USER_MAILBOXES limit with the live count under the customer's OU.
		/// </summary>
		[WebMethod]
		public bool IsUserMailboxLimitReached(DS_User auth)
		{
			try 
			{
				// A failed login counts as limit reached, so a caller that trusts this answer
				// refuses to create a mailbox.
				if (!this.IsAuthenticated(auth)) return true;
				long iMaxMailbox = auth.he_customer[0].MAX_USER_MAILBOXES;
				// A limit of -1 means unlimited, so the directory is not queried at all.
				if (iMaxMailbox == -1) return false;
				long iCurMailboxCount = Common.CDOUser.getCurrentMailboxCount(string.Format(@"OU={0},{1}", auth.he_customer[0].Kunde, auth.he_mandant[0].LDAP_PFAD));
				// With a limit of 10 and 10 existing mailboxes this returns true; with 9 it
				// returns false.
				return iCurMailboxCount >= iMaxMailbox;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				// Errors also answer true after the error mail, the same cautious answer as a
				// failed login.
				return true;
			}
		}

		/// <summary>
		/// Checks the limit for one mailbox type, using the type's contract box when one exists and
		/// the customer-wide limit and count otherwise.
		/// </summary>
		[WebMethod]
		public bool IsUserMailboxLimitReachedForType(DS_User auth, string type)
		{
			try 
			{
				if (!IsAuthenticated(auth)) 
				{
					return true;
				}
				long iMaxMailbox = getMaxMailboxesByType(auth, type);
				long iCurMailboxCount = 0;
				// getMaxMailboxesByType returns -1 when no he_contract_boxes row has this
				// Mailbox_Type, which sends control to the customer-wide branch.
				if (iMaxMailbox >= 0) 
				{
					iCurMailboxCount = getCurrentMailboxesByType(auth, type);
				}
				else
				{
					iMaxMailbox = auth.he_customer[0].MAX_USER_MAILBOXES;
					iCurMailboxCount = Common.CDOUser.getCurrentMailboxCount(string.Format(@"OU={0},{1}", auth.he_customer[0].Kunde, auth.he_mandant[0].LDAP_PFAD));
				}
				
				// Only the customer-wide limit can be -1 at this point, which means unlimited and
				// yields false; a type limit of 3 with 3 matching mailboxes yields true.
				return iMaxMailbox != -1 && iCurMailboxCount >= iMaxMailbox;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				// As in IsUserMailboxLimitReached, a failure answers true.
				return true;
			}
		}

		/// <summary>
		/// Returns how many more mailboxes the customer may create, summed over the Basic, Premium
		/// and Professional contract boxes, or -1 for unlimited, failed login or error alike.
		/// </summary>
		[WebMethod]
		public long getRemainingMailboxCount(DS_User autentification)
		{
			try 
			{
				long lRet = -1;
				if (!IsAuthenticated(autentification)) 
				{
					return lRet;
				}
				//Mailboxen kommen jetzt von Contract_Boxes
				long Basic = getMaxMailboxesByType(autentification, "Basic");
				long Premium = getMaxMailboxesByType(autentification, "Premium");
				long Professional = getMaxMailboxesByType(autentification, "Professional");
				long lMaxBoxes = 0;
				// The per-type sum is used only when all three types have contract rows; if any is
				// missing the customer-wide MAX_USER_MAILBOXES applies. Example: 3 Basic, 2
				// Premium and 0 Professional give 5.
				if (Basic != -1 && Premium != -1 && Professional != -1) 
				{
					lMaxBoxes = Basic + Premium + Professional;
				}
				else
				{
					lMaxBoxes = autentification.he_customer[0].MAX_USER_MAILBOXES;
				}
				// An unlimited customer-wide limit is passed on as -1, the same value callers get
				// for failure.
				if (lMaxBoxes == -1) 
				{
					return -1;
				}
				//Anz. Mailboxen kommen von ldap
				long iCurMailboxCount = 0;
				long CBasic = getCurrentMailboxesByType(autentification, "Basic");
				long CPremium = getCurrentMailboxesByType(autentification, "Premium");
				long CProfessional = getCurrentMailboxesByType(autentification, "Professional");
				// The per-type counts are summed when none is -1; otherwise the customer-wide
				// directory count is used.
				if (CBasic != -1 && CPremium != -1 && CProfessional != -1) 
				{
					iCurMailboxCount = CBasic + CPremium + CProfessional;
				}
				else
				{
					iCurMailboxCount = Common.CDOUser.getCurrentMailboxCount(string.Format(@"OU={0},{1}", autentification.he_customer[0].Kunde, autentification.he_mandant[0].LDAP_PFAD));
				}
				// The result is clamped at 0: a limit of 5 with 7 existing mailboxes gives 0, and
				// with 3 existing it gives 2.
				if (iCurMailboxCount >= lMaxBoxes) 
				{
					lRet = 0;
				}
				else
				{
					lRet = lMaxBoxes - iCurMailboxCount;
				}
				return lRet;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				return -1;
			}
		}

		/// <summary>
		/// Returns the customer's MAX_USER_MAILBOXES value as stored, -1 meaning unlimited; unlike
		/// the other methods, an exception here returns -1 without an error mail.
		/// </summary>
		[WebMethod]
		public long getMaxMailboxes(DS_User autentification) 
		{
			try 
			{
				long lRet = -1;
				if (!IsAuthenticated(autentification)) 
				{
					return lRet;
				}
				lRet = autentification.he_customer[0].MAX_USER_MAILBOXES;
				return lRet;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		/// <summary>
		/// Remaining mailboxes for one type, taken only from that type's contract box; -1 means no
		/// contract row for the type, failed login or error.
		/// </summary>
		[WebMethod]
		public long getRemainingMailboxCountByType(DS_User authentification, string type) 
		{
			try 
			{
				long lRet = -1;
				if (!IsAuthenticated(authentification)) 
				{
					return lRet;
				}
				long lMaxBoxes = getMaxMailboxesByType(authentification, type);
				if (lMaxBoxes == -1) 
				{
					return -1;
				}
				long iCurMailboxCount = getCurrentMailboxesByType(authentification, type);
				// A negative count is treated as none, so the subtraction below can never exceed
				// the limit.
				if (iCurMailboxCount < 0) {
					iCurMailboxCount = 0;	
				}
				// Example: a limit of 4 with 1 existing mailbox gives 3; with 6 existing it gives
				// 0.
				if (iCurMailboxCount >= lMaxBoxes) 
				{
					lRet = 0;
				}
				else
				{
					lRet = lMaxBoxes - iCurMailboxCount;
				}
				return lRet;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				return -1;
			}
		}

		/// <summary>
		/// Finds the contract box limit for a type from the rows carried in the DS_User dataset,
		/// not from the directory. The first row whose Mailbox_Type equals type, compared
		/// case-sensitively, wins. With no match, or a failed login, it returns -1. There is no
		/// try/catch, so exceptions go straight to the caller.
		/// </summary>
		[WebMethod]
		public long getMaxMailboxesByType(DS_User autentification, string type) 
		{
			if (!IsAuthenticated(autentification)) 
			{
				return -1;
			}
			foreach (DS_User.he_contract_boxesRow boxRow in autentification.he_contract_boxes) 
			{
				if (boxRow.Mailbox_Type == type) 
				{
					return boxRow.Max_Number;
				}
			}
			return -1;
		}

		/// <summary>
		/// Counts directory users under the customer's OU that match the type string used as a
		/// search pattern.
		/// </summary>
		[WebMethod]
		public long getCurrentMailboxesByType(DS_User autentification, string type) 
		{
			if (!IsAuthenticated(autentification)) 
			{
				return -1;
			}
			string strPath = string.Format(@"OU={0}, {1}",autentification.he_customer[0].Kunde, autentification.he_mandant[0].LDAP_PFAD);
			// Only one attribute is requested, so the split yields a one-element list.
			string strResultNames = @"extensionAttribute9";
			string[] strResult = strResultNames.Split(';');
			System.Collections.IList strResultList = new System.Collections.ArrayList(strResult);
			System.Diagnostics.Trace.WriteLine(string.Format("getCurrentMailboxesByType {0}, {1}, {2}, {3}",type, strResultList, strPath, autentification.he_customer[0].Kunde.ToString()));
			// The type is passed in the pattern position of findUserByPattern, and the customer's
			// Kunde value is passed as the last argument.
			System.Collections.IList lstUsers = Common.CDOUser.findUserByPattern(type, strResultList, strPath, autentification.he_customer[0].Kunde.ToString());
			if (lstUsers == null) 
			{
				System.Diagnostics.Trace.WriteLine(string.Format("getCurrentMailboxesByType mit null {0}, {1}, {2}, {3}",type, strResultList, strPath, autentification.he_customer[0].Kunde.ToString()));
			}
			// A null search result counts as zero, so this method returns -1 only when login
			// fails.
			return lstUsers == null ? 0 : lstUsers.Count; 
		}

		/// <summary>
		/// Reports for each address in the input whether it is still free in the directory,
		/// returning a new dataset and leaving the input rows unchanged; null means failed login or
		/// error.
		/// </summary>
		[WebMethod]
		public UniqueEmailDataset checkEmails(UniqueEmailDataset emails, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return null;
				}
				UniqueEmailDataset ret = new UniqueEmailDataset();
				foreach (UniqueEmailDataset.UniqueEmailTableRow email in emails.UniqueEmailTable) 
				{
					// Unique is the negation of emailExists, so an address already in use comes
					// back with false.
					bool unique = !Common.CDOAccess.emailExists(email.Email);
					ret.UniqueEmailTable.AddUniqueEmailTableRow(email.Email, unique);
				}
				return ret;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				return null;
			}
		}

		/// <summary>
		/// Queues creation of a user mailbox from the first User row, its Services and Email rows,
		/// and the caller's customer data. True means the task was stored, not that the mailbox
		/// exists yet.
		/// </summary>
		[WebMethod]
		public bool add(MailBoxDataset mailBox, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return false;
				}
				MailBoxDataset.UserRow rowU = mailBox.User[0];
				Common.User u = materializeUser(rowU);
				// The id is cleared so the Create command carries none; as a result the task's
				// racf below is empty too.
				u.UserId = string.Empty;
				materializeServices(u, mailBox.Services);
				// This must follow materializeUser, which sets a fixed company value that is
				// replaced here with the customer's Beschreibung or an empty string.
				materializeCompany(u, autentification.he_customer[0]);
				Common.HandleMsg24MailboxCommand cmd = new Common.HandleMsg24MailboxCommand();
				cmd.Action = Common.MailboxAction.Create;
				cmd.User = u;
				cmd.Customer = autentification.he_customer[0].Kunde;
				cmd.Mandator = autentification.he_customer[0].Mandant;
				cmd.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = autentification.he_mandant[0].Store;
				cmd.Emails = materializeEmails(mailBox.Email);
				try 
				{
					// The task row is the only output of this method: Action and ObjectTyp label
					// the request, and Data holds the full serialized command.
					Common.Task t = new Common.Task();
					t.Action = "Create";
					t.ObjectTyp = "Msg24Mailbox";
					t.racf = u.UserId;
					t.AdminUserId = "-1";
					t.CompanyId = -1;
					t.Data = cmd.convertToXML();
					t.Message = string.Empty;
					t.insert();
				}
				catch (Exception exc) 
				{
					// A failed insert is logged and rethrown; the outer catch then sends the error
					// mail and rethrows again, so the client sees the exception.
					log("Create Msg24Mailbox", string.Empty, string.Empty, Common.Logging.STATUS_ERROR, exc.Message, cmd.Mandator + "/" + cmd.Mandator, null, null);
					throw exc;
				}
				
				return true;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Queues a Modify command with the user's attributes, services and addresses, in the same
		/// way as add but keeping the UserId from the row.
		/// </summary>
		[WebMethod]
		public bool change(MailBoxDataset mailBox, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return false;
				}
				MailBoxDataset.UserRow rowU = mailBox.User[0];
				Common.User u = materializeUser(rowU);
				// The password is cleared so a Modify built from a full dataset does not carry the
				// InitialPassword column.
				u.password = null;
				materializeServices(u, mailBox.Services);
				materializeCompany(u, autentification.he_customer[0]);
				Common.HandleMsg24MailboxCommand cmd = new Common.HandleMsg24MailboxCommand();
				cmd.Action = Common.MailboxAction.Modify;
				cmd.User = u;
				cmd.Customer = autentification.he_customer[0].Kunde;
				cmd.Mandator = autentification.he_customer[0].Mandant;
				cmd.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = autentification.he_mandant[0].Store;
				cmd.Emails = materializeEmails(mailBox.Email);
				try 
				{
					Common.Task t = new Common.Task();
					t.Action = "Modify";
					t.ObjectTyp = "Msg24Mailbox";
					t.racf = u.UserId;
					t.AdminUserId = "-1";
					t.CompanyId = -1;
					t.Data = cmd.convertToXML();
					t.Message = string.Empty;
					t.insert();
				}
				catch (Exception exc) 
				{
					// Unlike the other write methods, this failure log records the user object as
					// both the before and the after state.
					log("Modify Msg24Mailbox", string.Empty, string.Empty, Common.Logging.STATUS_ERROR, exc.Message, cmd.Mandator + "/" + cmd.Mandator, u, u);
					throw exc;
				}
				
				return true;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Queues a Modify command whose only payload beyond the user attributes is the new
		/// password; services and email addresses are not filled in, and pwd replaces
		/// InitialPassword.
		/// </summary>
		[WebMethod]
		public bool changePassword(MailBoxDataset mailBox, string pwd, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return false;
				}
				MailBoxDataset.UserRow rowU = mailBox.User[0];
				Common.User u = materializeUser(rowU);
				u.password = pwd;
				materializeCompany(u, autentification.he_customer[0]);
				Common.HandleMsg24MailboxCommand cmd = new Common.HandleMsg24MailboxCommand();
				cmd.Action = Common.MailboxAction.Modify;
				cmd.User = u;
				cmd.Customer = autentification.he_customer[0].Kunde;
				cmd.Mandator = autentification.he_customer[0].Mandant;
				cmd.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = autentification.he_mandant[0].Store;
				try 
				{	
					Common.Task t = new Common.Task();
					t.Action = "Modify";
					t.ObjectTyp = "Msg24Mailbox";
					t.racf = u.UserId;
					t.AdminUserId = "-1";
					t.CompanyId = -1;
					t.Data = cmd.convertToXML();
					t.Message = string.Empty;
					t.insert();
				}
				catch (Exception exc) 
				{
					log("Modify Msg24Mailbox PWD", string.Empty, string.Empty, Common.Logging.STATUS_ERROR, exc.Message, cmd.Mandator + "/" + cmd.Mandator, null, null);
					throw exc;
				}
				
				return true;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Queues a calendar permission change for the first User row, with one permission wrapper
		/// per Permissions row.
		/// </summary>
		[WebMethod]
		public bool changeCalendarPermissions(MailBoxDataset mailBoxCalendarPermissions, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return false;
				}
				Common.HandleMsg24MailboxCommand cmd = new Common.HandleMsg24MailboxCommand();
				cmd.Action = Common.MailboxAction.ModifyCalendarPermissions;
				cmd.User = materializeUser(mailBoxCalendarPermissions.User[0]);
				materializeCompany(cmd.User, autentification.he_customer[0]);
				cmd.Customer = autentification.he_customer[0].Kunde;
				cmd.Permissions = materializePermissions(mailBoxCalendarPermissions.Permissions);
				cmd.Mandator = autentification.he_customer[0].Mandant;
				cmd.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = autentification.he_mandant[0].Store;
				try 
				{
					Common.Task t = new Common.Task();
					t.Action = "Modify";
					t.ObjectTyp = "Msg24Mailbox";
					// The task carries no racf for permission changes, unlike the mailbox create,
					// modify and delete tasks.
					t.racf = string.Empty;
					t.AdminUserId = "-1";
					t.CompanyId = -1;
					t.Data = cmd.convertToXML();
					t.Message = string.Empty;
					t.insert();
				}
					catch (Exception exc) 
				{
					log("Modify Msg24Mailbox PERM", string.Empty, string.Empty, Common.Logging.STATUS_ERROR, exc.Message, cmd.Mandator + "/" + cmd.Mandator, null, null);
					throw exc;
				}
				
				return true;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}
		
		/// <summary>
		/// Queues deletion of the mailbox named by the first User row; only UserId is copied into
		/// the command's user, so other columns are ignored.
		/// </summary>
		[WebMethod]
		public bool remove(MailBoxDataset mailBox, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return false;
				}
				Common.User u = new Common.User();
				MailBoxDataset.UserRow rowU = mailBox.User[0];
				u.UserId = rowU.UserId.ToString();
				Common.HandleMsg24MailboxCommand cmd = new Common.HandleMsg24MailboxCommand();
				cmd.Action = Common.MailboxAction.Delete;
				cmd.User = u;
				cmd.Customer = autentification.he_customer[0].Kunde;
				cmd.Mandator = autentification.he_customer[0].Mandant;
				cmd.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = autentification.he_mandant[0].Store;
				try 
				{
					Common.Task t = new Common.Task();
					t.Action = "Delete";
					t.ObjectTyp = "Msg24Mailbox";
					t.racf = u.UserId;
					t.AdminUserId = "-1";
					t.CompanyId = -1;
					t.Data = cmd.convertToXML();
					t.Message = string.Empty;
					t.insert();
				}
				catch (Exception exc) 
				{
					log("Delete Msg24Mailbox", string.Empty, string.Empty, Common.Logging.STATUS_ERROR, exc.Message, cmd.Mandator + "/" + cmd.Mandator, null, null);
					throw exc;
				}
				
				return true;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Searches the customer's OU for users matching pattern and copies each hit into a User
		/// row; a null search result gives an empty dataset.
		/// </summary>
		[WebMethod]
		public MailBoxDataset find(string pattern, DS_User autentification)
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return null;
				}
				MailBoxDataset mdt = new MailBoxDataset();
				string strPath = string.Format(@"OU={0}, {1}",autentification.he_customer[0].Kunde, autentification.he_mandant[0].LDAP_PFAD);
				// The Mailbox_SearchAttributes setting is a semicolon-separated attribute list; if
				// it is absent, Split throws and the exception is mailed and rethrown.
				string strResultNames = System.Configuration.ConfigurationSettings.AppSettings.Get("Mailbox_SearchAttributes");
				string[] strResult = strResultNames.Split(';');
				System.Collections.IList strResultList = new System.Collections.ArrayList(strResult);
				System.Collections.IList lstUsers = Common.CDOUser.findUserByPattern(pattern, strResultList, strPath, autentification.he_customer[0].Kunde.ToString());
				if (lstUsers == null) 
				{
					return mdt;
				}
				foreach (Common.User u in lstUsers) 
				{
					MailBoxDataset.UserRow urow = mdt.User.NewUserRow();
					urow.UserId = u.UserId;
					urow.FirstName = u.firstname;
					urow.LastName = u.lastname;
					urow.City = u.city;
					urow.Alias_ = u.SmaAccountName;
					urow.Title = u.position;
					urow.Zip = u.zipcode;
					urow.Street = u.street;
					urow.Memo = u.Memo;
					urow.Phone = u.telefon;
					urow.MobilePhone = u.mobil;
					urow.Fax = u.fax;
					// A missing CA9 value is stored as an empty string, so callers get an empty
					// string there rather than null.
					if (u.CA9 == null) 
					{
						urow.CA9 = "";
					}
					else
					{
						urow.CA9 = u.CA9;
					}
					urow.Addition = u.description;
					mdt.User.AddUserRow(urow);
				}
				return mdt;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Builds one Statistik row per matching user, with quota and service flags from the
		/// directory and current mailbox size from a WMI query made once per home server.
		/// </summary>
		[WebMethod]
		public MailBoxDataset statistik(string pattern, DS_User autentification)
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return null;
				}
				MailBoxDataset mdt = new MailBoxDataset();
				string strPath = string.Format(@"OU={0}, {1}",autentification.he_customer[0].Kunde, autentification.he_mandant[0].LDAP_PFAD);
				string strResultNames = System.Configuration.ConfigurationSettings.AppSettings.Get("Mailbox_SearchAttributes");
				string[] strResult = strResultNames.Split(';');
				System.Collections.IList strResultList = new System.Collections.ArrayList(strResult);
				System.Collections.IList lstUsers = Common.CDOUser.findUserByPattern(pattern, strResultList, strPath, autentification.he_customer[0].Kunde.ToString());
				if (lstUsers == null) 
				{
					return mdt;
				}
				System.Collections.Hashtable ht = new System.Collections.Hashtable();
				System.Collections.Hashtable htServers = new System.Collections.Hashtable();
				foreach (Common.User u in lstUsers) 
				{
					MailBoxDataset.StatistikRow urow = mdt.Statistik.NewStatistikRow();
					Common.BusinessObjects.CA13Wrapper ca13 = new Common.BusinessObjects.CA13Wrapper(u.CA13, false);
					urow.Description = u.displayname;
					urow.MailboxMaxSize = u.mailsendlimit;
					urow.Blackberry = ca13.IsServiceEnabled(Common.CA13Service.Blackberry);
					urow.Archiv = ca13.IsServiceEnabled(Common.CA13Service.Archive);
					urow.UM = ca13.IsServiceEnabled(Common.CA13Service.UnifiedMessaging);
					// Rows are keyed by the user's Addition value, so two users with the same
					// Addition leave only the later row.
					ht[u.Addition] = urow;
					// Users are grouped by their exhomeserver value so that each server is queried
					// once for all of its mailboxes.
					if (!htServers.ContainsKey(u.exhomeserver)) 
					{
						htServers[u.exhomeserver] = new System.Collections.Specialized.StringCollection();
					}
					System.Collections.Specialized.StringCollection sc = (System.Collections.Specialized.StringCollection) htServers[u.exhomeserver];
					sc.Add(u.Addition);
				}
				foreach (string key in htServers.Keys) 
				{
					System.Collections.Specialized.StringCollection sc = (System.Collections.Specialized.StringCollection) htServers[key];
					// The server name is the text after the last "cn=": a value ending in
					// "/cn=Servers/cn=MBX01" gives "MBX01".
					string server = (key.Substring(key.LastIndexOf("cn=")+3));
					// The result maps each user's Addition to a size string, using the configured
					// administrator account and password.
					System.Collections.Hashtable result = Common.WMI.getMailboxSizes(sc,server, Common.GlobalConfig.Instance.ConfigData.Exchange_Administrator, Common.GlobalConfig.Instance.ConfigData.Exchange_Password);
					foreach (string uid in result.Keys) 
					{
						MailBoxDataset.StatistikRow urow = ht[uid] as MailBoxDataset.StatistikRow;
						// Rows are filled in before they are added, so each added row already
						// holds its size.
						urow.MailBoxSize = (result[uid] as string);
					}
				}
				// Rows are added in hashtable order, not in the order of the search results.
				foreach (string uid in ht.Keys) 
				{
					MailBoxDataset.StatistikRow urow = (ht[uid] as MailBoxDataset.StatistikRow);
					mdt.Statistik.AddStatistikRow(urow);
				}
				return mdt;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Loads a single user mailbox with its attributes, addresses, service flags and calendar
		/// permission; null means failed login or that any of the three lookup results is missing.
		/// </summary>
		[WebMethod]
		public MailBoxDataset findById(string id, DS_User autentification)
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return null;
				}
				MailBoxDataset mdt = new MailBoxDataset();
				string strPath = string.Format(@"OU={0}, {1}",autentification.he_customer[0].Kunde, autentification.he_mandant[0].LDAP_PFAD);
				Common.User u = null;
				System.Collections.IList emails = null;
				string primarySmtp = null;

				// The lookup fills the user, every address and the primary SMTP address through
				// out parameters.
				Common.CDOUser.findUserById(strPath, id, out u, out emails, out primarySmtp);
				if ((u == null) || (emails == null) || (primarySmtp == null)) 
				{
					return null;
				}
				// The three empty strings fill the columns between Memo and Fax; in the resource
				// methods the second and third of them carry the resource type id and text.
				mdt.User.AddUserRow(u.UserId, u.position, u.firstname, u.lastname, u.zipcode, u.city, u.street, u.telefon, u.mobil, u.Memo,
					string.Empty, string.Empty, string.Empty, u.fax, u.description, u.SmaAccountName, u.CA9, u.pager, u.company);
				foreach (string s in emails) 
				{
					mdt.Email.AddEmailRow(u.UserId, s.Split('@')[0], s.Split('@')[1], s.Equals(primarySmtp));
				}
				// unmaterializeServices swallows its own errors, so a bad service value leaves the
				// Services table partly filled instead of failing the lookup.
				unmaterializeServices(u, mdt.Services);
				bool isCalendarPermitted = Common.CDOAccess.isCalendarPermitted(strPath, u.UserId, autentification.he_customer[0].Kunde, null, null);
				if (isCalendarPermitted) 
				{
					// A calendar permission is shown as one row that has the user's own id on both
					// sides.
					mdt.Permissions.AddPermissionsRow(u.UserId, u.UserId);
				}
				return mdt;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}
		
		/// <summary>
		/// Lacks the WebMethod attribute, so it is a public method of the class but not a web
		/// operation. It turns each statistics entry into a row, and null means failed login or no
		/// data.
		/// </summary>
		public MailboxStatisticsDataset getStatistics(DS_User autentification)
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return null;
				}
				string strPath = string.Format(@"OU={0}, {1}",autentification.he_customer[0].Kunde, autentification.he_mandant[0].LDAP_PFAD);
				System.Collections.IList statistics = Common.CDOUser.getMailboxStatistics(strPath, autentification.he_customer[0].Kunde.ToString());
				if (statistics == null) 
				{
					return null;
				}
				MailboxStatisticsDataset mssd = new MailboxStatisticsDataset();
				foreach (string[] stats in statistics) 
				{
					// Each entry must be a string array of at least six items, the fifth and sixth
					// being whole numbers; anything else throws and is mailed and rethrown.
					mssd.Statistics.AddStatisticsRow(stats[0], stats[1], stats[2], stats[3], long.Parse(stats[4]), long.Parse(stats[5]));
				}
				return mssd;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Runs change and then changeCalendarPermissions on the same dataset, queuing two separate
		/// tasks. A false from the first skips the second, and if the second throws, the first task
		/// is already stored. Login is checked by each call, and an exception is mailed by the
		/// inner method and again here before being rethrown.
		/// </summary>
		[WebMethod]
		public bool changeComplete(MailBoxDataset mailBox, DS_User autentification) 
		{
			try 
			{
				bool res = change(mailBox, autentification);
				if (!res) 
				{
					return res;
				}
				res = changeCalendarPermissions(mailBox, autentification);
				return res;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/*############
		* R E S O U R C E    M A I L B O X E S
		*#############*/

		[WebMethod]
		public bool IsResourceMailboxLimitReached(DS_User auth)
		{
			// Same check as IsUserMailboxLimitReached but for resource mailboxes, using
			// MAX_RESOURCE_MAILBOXES and the resource count; failed login and errors answer true,
			// and -1 means unlimited.
			try 
			{
				if (!this.IsAuthenticated(auth)) return true;
				long iMaxMailbox = auth.he_customer[0].MAX_RESOURCE_MAILBOXES;
				if (iMaxMailbox == -1) return false;
				long iCurMailboxCount = Common.CDOUser.GetCurrentResourceMailboxCount(string.Format(@"OU={0},{1}", auth.he_customer[0].Kunde, auth.he_mandant[0].LDAP_PFAD));
				return iCurMailboxCount >= iMaxMailbox;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				return true;
			}
		}

		/// <summary>
		/// Separates the resource type id from its text inside RmbType; addResource and
		/// changeResource join with it and the find methods split on it.
		/// </summary>
		private static readonly char RMB_TYPE_DELIMITER = ';';

		/// <summary>
		/// Queues creation of a resource mailbox from the first User row and its permissions,
		/// placing it in the mandant's ResourceStore instead of the user Store.
		/// </summary>
		[WebMethod]
		public bool addResource(MailBoxDataset resource, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return false;
				}
				MailBoxDataset.UserRow rowU = resource.User[0];
				Common.User u = materializeUser(rowU);
				u.UserId = string.Empty;
				materializeCompany(u, autentification.he_customer[0]);

				// Resource mailboxes get HTTP only, unlike user mailboxes, where
				// materializeServices enables all three protocols; services and email rows are not
				// read here.
				u.protocolHTTP = true;
				u.protocolIMAP4 = false;
				u.protocolPOP3 = false;

				// The type id and text are stored together in one value so they can be split apart
				// again on lookup.
				u.RmbType = rowU.ResourceTypeId + RMB_TYPE_DELIMITER + rowU.ResourceTypeText;

				Common.HandleMsg24MailboxCommand cmd = new Common.HandleMsg24MailboxCommand();
				cmd.Action = Common.MailboxAction.CreateResource;
				cmd.User = u;
				cmd.Customer = autentification.he_customer[0].Kunde;
				cmd.Mandator = autentification.he_customer[0].Mandant;
				cmd.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = autentification.he_mandant[0].ResourceStore;
				cmd.Permissions = materializePermissions(resource.Permissions);
				try 
				{
					Common.Task t = new Common.Task();
					t.Action = "Create";
					t.ObjectTyp = "Msg24Mailbox";
					t.racf = u.UserId;
					t.AdminUserId = "-1";
					t.CompanyId = -1;
					t.Data = cmd.convertToXML();
					t.Message = string.Empty;
					t.insert();
				}
				catch (Exception exc) 
				{
					log("Create Msg24Mailbox", string.Empty, string.Empty, Common.Logging.STATUS_ERROR, exc.Message, cmd.Mandator + "/" + cmd.Mandator, null, null);
					throw exc;
				}
				
				return true;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Queues deletion of a resource mailbox; like remove it sends only the UserId, but with
		/// the DeleteResource action and the ResourceStore.
		/// </summary>
		[WebMethod]
		public bool removeResource(MailBoxDataset mailBox, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return false;
				}
				Common.User u = new Common.User();
				MailBoxDataset.UserRow rowU = mailBox.User[0];
				u.UserId = rowU.UserId.ToString();
				Common.HandleMsg24MailboxCommand cmd = new Common.HandleMsg24MailboxCommand();
				cmd.Action = Common.MailboxAction.DeleteResource;
				cmd.User = u;
				cmd.Customer = autentification.he_customer[0].Kunde;
				cmd.Mandator = autentification.he_customer[0].Mandant;
				cmd.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = autentification.he_mandant[0].ResourceStore;
				try 
				{
					Common.Task t = new Common.Task();
					t.Action = "Delete";
					t.ObjectTyp = "Msg24Mailbox";
					t.racf = u.UserId;
					t.AdminUserId = "-1";
					t.CompanyId = -1;
					t.Data = cmd.convertToXML();
					t.Message = string.Empty;
					t.insert();
				}
				catch (Exception exc) 
				{
					log("Delete Msg24Mailbox (RMB)", string.Empty, string.Empty, Common.Logging.STATUS_ERROR, exc.Message, cmd.Mandator + "/" + cmd.Mandator, null, null);
					throw exc;
				}
				
				return true;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Queues a resource modification with attributes, the combined type value and the
		/// permission list; the password is cleared as in change.
		/// </summary>
		[WebMethod]
		public bool changeResource(MailBoxDataset mailBox, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return false;
				}
				MailBoxDataset.UserRow rowU = mailBox.User[0];
				Common.User u = materializeUser(rowU);
				u.password = null;
				materializeCompany(u, autentification.he_customer[0]);
				u.RmbType = rowU.ResourceTypeId + RMB_TYPE_DELIMITER + rowU.ResourceTypeText;
				Common.HandleMsg24MailboxCommand cmd = new Common.HandleMsg24MailboxCommand();
				cmd.Action = Common.MailboxAction.ModifyResource;
				cmd.User = u;
				cmd.Customer = autentification.he_customer[0].Kunde;
				cmd.Mandator = autentification.he_customer[0].Mandant;
				cmd.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = autentification.he_mandant[0].ResourceStore;
				cmd.Permissions = materializePermissions(mailBox.Permissions);
				try 
				{
					Common.Task t = new Common.Task();
					t.Action = "Modify";
					t.ObjectTyp = "Msg24Mailbox";
					t.racf = u.UserId;
					t.AdminUserId = "-1";
					t.CompanyId = -1;
					t.Data = cmd.convertToXML();
					t.Message = string.Empty;
					t.insert();
				}
				catch (Exception exc) 
				{
					log("Modify Msg24Mailbox (RMB)", string.Empty, string.Empty, Common.Logging.STATUS_ERROR, exc.Message, cmd.Mandator + "/" + cmd.Mandator, u, u);
					throw exc;
				}
				
				return true;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Loads a single resource mailbox with its type, addresses and the users it lists as
		/// permitted; null means failed login or a missing lookup result.
		/// </summary>
		[WebMethod]
		public MailBoxDataset findResourceById(string id, DS_User autentification)
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return null;
				}
				MailBoxDataset mdt = new MailBoxDataset();
				string strPath = string.Format(@"OU={0}, {1}",autentification.he_customer[0].Kunde, autentification.he_mandant[0].LDAP_PFAD);
				Common.User u = null;
				System.Collections.IList emails = null;
				string primarySmtp = null;

				Common.CDOUser.findResourceById(strPath, id, out u, out emails, out primarySmtp);
				if ((u == null) || (emails == null) || (primarySmtp == null)) 
				{
					return null;
				}

				// A stored value such as "R1;Meeting room" gives the id "R1" and the text "Meeting
				// room"; any parts after the second are not used.
				string[] strRmbType = u.RmbType.Split(RMB_TYPE_DELIMITER);
				if (strRmbType.Length == 0) 
				{
					strRmbType = new string[2]{"",""};
				}
				else if (strRmbType.Length == 1)
				{
					// A value with no delimiter is padded with an empty text so that index 1 below
					// exists.
					strRmbType = new string[2]{strRmbType[0].ToString(),""};
				}
				mdt.User.AddUserRow(u.UserId, u.position, u.firstname, u.lastname, u.zipcode, u.city, u.street, u.telefon, u.mobil, u.Memo,
					string.Empty, strRmbType[0].ToString(), strRmbType[1].ToString(), u.fax, u.description, u.SmaAccountName, u.CA9, u.pager, u.company);
				foreach (string s in emails) 
				{
					mdt.Email.AddEmailRow(u.UserId, s.Split('@')[0], s.Split('@')[1], s.Equals(primarySmtp));
				}
				// Each user string returned becomes one Permissions row with the resource id as
				// UserId and that user as ForUserId.
				System.Collections.IList permissions = Common.CDOAccess.getResourcePermissions(strPath, u.UserId, null, null);

				foreach (string user in permissions) 
				{
					mdt.Permissions.AddPermissionsRow(u.UserId, user);
				}
				return mdt;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Searches the customer's OU for resource mailboxes matching pattern and typeId, using the
		/// attributes listed in the RMB_SearchAttributes setting, which must be present.
		/// </summary>
		[WebMethod]
		public MailBoxDataset findResources(string pattern, string typeId, DS_User autentification)
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return null;
				}
				MailBoxDataset mdt = new MailBoxDataset();
				string strPath = string.Format(@"OU={0}, {1}",autentification.he_customer[0].Kunde, autentification.he_mandant[0].LDAP_PFAD);
				string strResultNames = System.Configuration.ConfigurationSettings.AppSettings.Get("RMB_SearchAttributes");
				string[] strResult = strResultNames.Split(';');
				System.Collections.IList strResultList = new System.Collections.ArrayList(strResult);
				System.Collections.IList lstUsers = Common.CDOUser.findResourceByPattern(pattern, strResultList, typeId, strPath, RMB_TYPE_DELIMITER.ToString());
				if (lstUsers == null) 
				{
					return mdt;
				}
				foreach (Common.User u in lstUsers) 
				{
					// A missing or delimiter-less type is replaced by ";???", which splits into an
					// empty id and the text "???", so both indexes below exist.
					if ((u.RmbType == null) || (u.RmbType.Trim() == string.Empty) || (u.RmbType.IndexOf(RMB_TYPE_DELIMITER) < 0)) 
					{
						u.RmbType = RMB_TYPE_DELIMITER + "???";
					}

					mdt.User.AddUserRow(u.UserId, u.position, u.firstname, u.lastname, u.zipcode, u.city, u.street, u.telefon, u.mobil, u.Memo,
						string.Empty, u.RmbType.Split(RMB_TYPE_DELIMITER)[0].ToString(), u.RmbType.Split(RMB_TYPE_DELIMITER)[1].ToString(), u.fax, u.description, u.SmaAccountName, u.CA9, u.pager, u.company);
				}
				return mdt;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Queues a change to a resource's permission list; it is like changeCalendarPermissions
		/// but uses ModifyResourcePermissions and the ResourceStore.
		/// </summary>
		[WebMethod]
		public bool changeResourcePermissions(MailBoxDataset resourcePermissions, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return false;
				}
				Common.HandleMsg24MailboxCommand cmd = new Common.HandleMsg24MailboxCommand();
				cmd.Action = Common.MailboxAction.ModifyResourcePermissions;
				cmd.User = materializeUser(resourcePermissions.User[0]);
				materializeCompany(cmd.User, autentification.he_customer[0]);
				cmd.Customer = autentification.he_customer[0].Kunde;
				cmd.Permissions = materializePermissions(resourcePermissions.Permissions);
				cmd.Mandator = autentification.he_customer[0].Mandant;
				cmd.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = autentification.he_mandant[0].ResourceStore;
				try 
				{
					Common.Task t = new Common.Task();
					t.Action = "Modify";
					t.ObjectTyp = "Msg24Mailbox";
					t.racf = string.Empty;
					t.AdminUserId = "-1";
					t.CompanyId = -1;
					t.Data = cmd.convertToXML();
					t.Message = string.Empty;
					t.insert();
				}
				catch (Exception exc) 
				{
					log("Modify Msg24Mailbox RMBPERM", string.Empty, string.Empty, Common.Logging.STATUS_ERROR, exc.Message, cmd.Mandator + "/" + cmd.Mandator, null, null);
					throw exc;
				}
				
				return true;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Runs changeResource and then changeResourcePermissions, queuing two tasks in that order;
		/// a false from the first skips the second, and an exception is mailed by the inner method
		/// and again here.
		/// </summary>
		[WebMethod]
		public bool changeResourceComplete(MailBoxDataset resource, DS_User autentification) 
		{
			try 
			{
				bool res = changeResource(resource, autentification);
				if (!res) 
				{
					return res;
				}
				res = changeResourcePermissions(resource, autentification);
				return res;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		#region "Private Functions"

		/// <summary>
		/// Writes one Logging record with the given action, status, message and object states,
		/// leaving the other text fields empty and the numeric field 0.
		/// </summary>
		private void log(string action, string attributesStart, string attributesEnd, string status, string msg, string userid,
			object stateBefore, object stateAfter) 
		{
			Common.Logging l = new Common.Logging(0, action, attributesStart, attributesEnd, status, msg, string.Empty, string.Empty, string.Empty, string.Empty, userid, stateBefore, stateAfter);
			l.insert();
		}

		/// <summary>
		/// Fills the Services table from the user's CA13 value: one row per CA13Service member,
		/// then the PF_Klasse and PF_Grösse rows. The layout mirrors what materializeServices reads
		/// back.
		/// </summary>
		private void unmaterializeServices(Common.User u, MailBoxDataset.ServicesDataTable sdt) 
		{
			try 
			{
				Common.BusinessObjects.CA13Wrapper ca13 = new Common.BusinessObjects.CA13Wrapper(u.CA13, false);
				MailBoxDataset.ServicesRow rowS;
				foreach (Common.CA13Service service in Enum.GetValues(typeof(Common.CA13Service))) 
				{
					rowS = sdt.NewServicesRow();
					rowS.Service = service.ToString();
					// An error on one service drops only that row, which was never added, and the
					// loop continues with the next service.
					try 
				{
						switch (service) 
				{
							// UnifiedMessaging and Pin carry a value; every other service is a
							// flag.
							case Common.CA13Service.UnifiedMessaging:
							case Common.CA13Service.Pin :
							{
								rowS.Value = ca13.GetServiceValue(service);
								break;
							}
							default :
							{
								// Any casing of "true" counts as enabled; every other value,
								// including an empty one, gives false.
								if (ca13.GetServiceValue(service).ToUpper() == "TRUE") 
						{
									rowS.enable = true;
								}
								else
								{
									rowS.enable = false;
								}
								break;
							}
						}
						rowS.Datum = ca13.GetServiceDate(service);
						
						sdt.AddServicesRow(rowS);
					}
					catch 
					{
					}
				}
				// The contract value has the form class_date: the part before the first '_'
				// becomes Value and the part after it is parsed as the date. Without a '_' or with
				// an unparsable date, the outer catch ends the method silently and PF_Grösse is
				// not added.
				rowS = sdt.NewServicesRow();
				rowS.Service = "PF_Klasse";
				rowS.Value = ca13.Contract.Split('_')[0];
				rowS.Datum = Convert.ToDateTime(ca13.Contract.Split('_')[1]);
				sdt.AddServicesRow(rowS);
				rowS = sdt.NewServicesRow();
				rowS.Service = "PF_Grösse";
				rowS.Value = u.mailsendlimit;
				// PF_Grösse carries the send limit with the current time as its date.
				rowS.Datum = DateTime.Now;
				sdt.AddServicesRow(rowS);
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Sets the user's company to the customer's Beschreibung, or to an empty string when that
		/// column is null.
		/// </summary>
		private void materializeCompany(Common.User u, DS_User.he_customerRow company) 
		{
			u.company = (company.IsBeschreibungNull()) ? string.Empty : company.Beschreibung;
		}

		/// <summary>
		/// Builds the user's CA13 value and quota fields from Services rows; it is the reverse of
		/// unmaterializeServices. All three protocols are always enabled.
		/// </summary>
		private void materializeServices(Common.User u, MailBoxDataset.ServicesDataTable sdt) 
		{
			u.protocolHTTP = true;
			u.protocolIMAP4 = true;
			u.protocolPOP3 = true;
			Common.BusinessObjects.CA13Wrapper ca13 = new Common.BusinessObjects.CA13Wrapper(false);
			Common.CA13Service service;
			foreach (MailBoxDataset.ServicesRow rowS in sdt) {
				try {
					// Names are matched to CA13Service ignoring case; a name that is not a member
					// throws and is handled by the catch below.
					service = (Common.CA13Service) Enum.Parse(typeof(Common.CA13Service), rowS.Service, true);
					switch (service.ToString()) {
					case "UnifiedMessaging" :
					case "Pin" :
						ca13.SetService(service, rowS.Value, rowS.Datum);
						break;
					default :
						ca13.SetService(service, rowS.enable.ToString(), rowS.Datum);
						break;
					}
				} catch {
					// Only PF_Klasse and PF_Grösse are recognized among the non-member names; any
					// other unknown name is skipped.
					switch (rowS.Service) {
					case "PF_Klasse":
						// This joins value and date with '_', the format unmaterializeServices
						// splits apart.
						ca13.Contract = rowS.Value + "_" + rowS.Datum.ToString();
						break;
					case "PF_Grösse":
						// maildefaultlimit is false only when that setting reads "false" in any
						// casing; a missing setting throws, and because this runs inside a catch
						// block the exception leaves the method.
						u.maildefaultlimit = (System.Configuration.ConfigurationSettings.AppSettings["maildefaultlimit"].ToUpper() == "FALSE") ? false : true;
						u.mailsendlimit = rowS.Value;
						// The warn and hard limits are the send limit plus the configured offsets:
						// a value of "100000" with an ADD_mailwarnlimit of "5000" gives "105000".
						// A non-numeric value throws out of the method.
						u.mailwarnlimit = (Convert.ToInt64(rowS.Value) + Convert.ToInt64(System.Configuration.ConfigurationSettings.AppSettings["ADD_mailwarnlimit"])).ToString();
						u.mailhardlimit = (Convert.ToInt64(rowS.Value) + Convert.ToInt64(System.Configuration.ConfigurationSettings.AppSettings["ADD_mailhardlimit"])).ToString();
						break;
					}
				}
			}
			// The CA13 value is written to the user only after every row has been applied.
			u.CA13 = ca13.ToString();
		}

		/// <summary>
		/// Copies one User row into a new Common.User, filling the country attributes from the
		/// default country and leaving the account enabled; errors are mailed and rethrown.
		/// </summary>
		private Common.User materializeUser(MailBoxDataset.UserRow rowUser) 
		{
			try 
			{
				Common.User u = new Common.User();
				u.UserId = (rowUser.UserId == null) ? null : rowUser.UserId.ToString();
				u.firstname = rowUser.FirstName;
				u.lastname = rowUser.LastName;
				u.position = rowUser.Title;
				// Title and position both come from the row's Title column.
				u.Title = u.position;
				u.street = rowUser.Street;
				u.zipcode = rowUser.Zip;
				u.city = rowUser.City;
				Common.BusinessObjects.Country country = Common.BusinessObjects.Country.findCountryById(Common.CountryConsts.DEFAULT_COUNTRY_ID);
				u.Attribute_c = country.IsoCode;
				u.Attribute_countryCode = country.CountryCode;
				u.Attribute_co = country.Description;

				u.disabled = false;
				u.telefon = rowUser.Phone;
				u.mobil = rowUser.MobilePhone;
				u.Memo = rowUser.Memo;
				u.password = rowUser.InitialPassword;
				u.fax = rowUser.Fax;
				u.CA9 = rowUser.CA9;
				u.description = rowUser.Addition;
				u.pager = rowUser.AlternativeUM;
				// Every caller in this class runs materializeCompany afterwards, which replaces
				// this value.
				u.company = "musterfirma";
				return u;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Turns each Email row into an EmailWrapper, keeping the table order and the Primary flag.
		/// </summary>
		private System.Collections.IList materializeEmails(MailBoxDataset.EmailDataTable edt) 
		{
			try 
			{
				System.Collections.IList l = new System.Collections.ArrayList();
				Common.HandleMsg24MailboxCommand.EmailWrapper emw;
				foreach (MailBoxDataset.EmailRow er in edt) 
				{
					emw = new Common.HandleMsg24MailboxCommand.EmailWrapper();
					emw.UserId = er.UserId;
					emw.Name = er.Name;
					emw.Domain = er.Domain;
					emw.IsPrimary = er.Primary;
					l.Add(emw);
				}
				return l;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Turns each Permissions row into a PermissionWrapper that pairs UserId with ForUserId; an
		/// empty table gives an empty list.
		/// </summary>
		private System.Collections.IList materializePermissions(MailBoxDataset.PermissionsDataTable pdt) 
		{
			try 
			{
				System.Collections.IList l = new System.Collections.ArrayList();
				Common.HandleMsg24MailboxCommand.PermissionWrapper pw;
				foreach (MailBoxDataset.PermissionsRow pr in pdt) 
				{
					pw = new Common.HandleMsg24MailboxCommand.PermissionWrapper();
					pw.UserId = pr.UserId;
					pw.ForUserId = pr.ForUserId;
					l.Add(pw);
				}
				return l;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		#endregion

		#region Colleague Authorizations

		/// <summary>
		/// Queues a change to the colleague authorizations of the first User row, with one
		/// permission wrapper per Permissions row; it uses the user Store and an empty racf.
		/// </summary>
		[WebMethod]
		public bool ChangeColleagueAuthorizations(MailBoxDataset collAuths, DS_User autentification) 
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return false;
				}
				Common.HandleMsg24MailboxCommand cmd = new Common.HandleMsg24MailboxCommand();
				cmd.Action = Common.MailboxAction.ModifyColleagueAuthorizations;
				cmd.User = materializeUser(collAuths.User[0]);
				materializeCompany(cmd.User, autentification.he_customer[0]);
				cmd.Customer = autentification.he_customer[0].Kunde;
				cmd.Permissions = materializePermissions(collAuths.Permissions);
				cmd.Mandator = autentification.he_customer[0].Mandant;
				cmd.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = autentification.he_mandant[0].Store;
				try 
				{
					Common.Task t = new Common.Task();
					t.Action = "Modify";
					t.ObjectTyp = "Msg24Mailbox";
					t.racf = string.Empty;
					t.AdminUserId = "-1";
					t.CompanyId = -1;
					t.Data = cmd.convertToXML();
					t.Message = string.Empty;
					t.insert();
				}
				catch (Exception exc) 
				{
					log("Modify Msg24Mailbox AUTHCOLL", string.Empty, string.Empty, Common.Logging.STATUS_ERROR, exc.Message, cmd.Mandator + "/" + cmd.Mandator, null, null);
					throw exc;
				}
				
				return true;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Returns the colleague authorizations of userId as Permissions rows of the form (userId,
		/// user); the id is used as given and not checked against any dataset row.
		/// </summary>
		[WebMethod]
		public MailBoxDataset GetColleagueAuthorizations(string userId, DS_User autentification)
		{
			try 
			{
				if (!IsAuthenticated(autentification)) 
				{
					return null;
				}
				MailBoxDataset mdt = new MailBoxDataset();
				string strPath = string.Format(@"OU={0}, {1}",autentification.he_customer[0].Kunde, autentification.he_mandant[0].LDAP_PFAD);
				System.Collections.IList permissions = Common.CDOAccess.GetColleagueAuthorizations(strPath, userId, null, null);

				foreach (string user in permissions) 
				{
					mdt.Permissions.AddPermissionsRow(userId, user);
				}
				return mdt;
			}
			catch (Exception e)
			{
				WebServices.WebServiceBase.SendErrorMail(this, e);
				throw e;
			}
		}

		#endregion
	}
}
