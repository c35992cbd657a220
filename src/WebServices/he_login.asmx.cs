/*
 * Provides the SOAP methods for logging in, checking a returned login context, and managing admin
 * users and customers in he_User, he_customer and related tables, each row keyed by Mandant and
 * Kunde. he_logon fills a DS_User with the mandant, customer and user rows, and on a unique match
 * also with the customer's resource types, domains, Sharepoint aliases, addresses and contract
 * boxes. Every other web method takes that DS_User back as auth and first calls check_logon, which
 * reruns he_logon with the stored credentials, so each call counts as a login attempt. Write
 * methods take a connection from Persistence and open a transaction on it. They pass both to the
 * Authorized* helpers, then commit or roll back, and always hand the connection back. Failures are
 * mailed through SendErrorMail and then rethrown or turned into null or false, depending on the
 * method.
 */
using System.Data.SqlClient;
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using Common;
using Common.Exceptions;

namespace WebServices
{
	/// <summary>
	/// Web Service: Methoden für das Login.
	/// </summary>
	public class he_login : WebServiceBase
	{
		private System.ComponentModel.IContainer components = null;

		public he_login()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Bereinigen der verwendeten Ressourcen
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The container is released only on an explicit Dispose (disposing is true), and the
			// base class is always given its turn afterwards.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Answers whether the customer's all-users group is a member of the anti-spam group whose
		/// DN comes from the GRP_AntiSpam app setting. The group name is CDOUser.GROUP_ALL_USERS
		/// formatted with the customer number. It is placed in an OU named after the customer under
		/// the mandant's LDAP path; for Kunde "K7" and path "DC=a,DC=b" the DN is
		/// "CN=&lt;group&gt;,OU=K7,DC=a,DC=b".
		/// </summary>
		[WebMethod]
		public bool IsAntiSpamMember(WebServices.DS_User auth)
		{
			// Called outside the try, so a rejected context is mailed once by check_logon itself
			// and reaches the caller without a second mail from this method.
			this.check_logon (auth);

			try
			{
				string ldapPath = auth.he_mandant[0].LDAP_PFAD;
				string allUsersGroup = string.Format(CDOUser.GROUP_ALL_USERS, auth.he_customer[0].Kunde);
				string allUsersGroupDN = string.Format("CN={0},OU={1},{2}", allUsersGroup, auth.he_customer[0].Kunde, ldapPath);
				string antiSpamGroupDN = System.Configuration.ConfigurationSettings.AppSettings.Get("GRP_AntiSpam");
				return CDOGroup.IsGroupMember(antiSpamGroupDN, allUsersGroupDN);
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);

				throw ex;
			}
		}

		/// <summary>
		/// Does not touch the directory itself; it stores a Task of action "Modify" and object type
		/// "Msg24Mailbox" whose Data is the XML form of the command. The method returns as soon as
		/// task.insert completes.
		/// </summary>
		[WebMethod]
		public void ChangeAntiSpamMembership(WebServices.DS_User auth, bool enableMembership)
		{
			this.check_logon (auth);

			try
			{
				HandleMsg24MailboxCommand cmd = new HandleMsg24MailboxCommand();
				cmd.Action = enableMembership ? MailboxAction.addMSG24Membership : MailboxAction.removeMSG24Membership;
				// No single user is targeted; the command names the customer's all-users group
				// instead, the same group IsAntiSpamMember checks.
				cmd.User = null;
				cmd.Customer = auth.he_customer[0].Kunde;
				cmd.Mandator = auth.he_customer[0].Mandant;
				cmd.DefaultDomain = auth.he_mandant[0].DefaultDomain;
				cmd.DefaultStore = auth.he_mandant[0].Store;
				cmd.Group = string.Format(CDOUser.GROUP_ALL_USERS, auth.he_customer[0].Kunde);
						
				Task task = new Task();
				task.Action = "Modify";
				task.ObjectTyp = "Msg24Mailbox";
				task.racf = String.Empty;
				task.AdminUserId = "-1";
				task.CompanyId = -1;
				task.Data = cmd.convertToXML();
				task.Message = String.Empty;
				task.insert();
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);

				throw ex;
			}
		}
		
		/// <summary>
		/// Returns the filled DS_User on success, or null when the account is locked or nothing
		/// matched; the password is compared directly in SQL. The mandant query ignores the
		/// password, so he_mandant can be filled even for a wrong password. Only the
		/// exactly-one-customer case loads the extra customer tables.
		/// </summary>
		[WebMethod]
		public DS_User he_logon(string s_Mandant, string s_Name, string s_Password)
		{
			SqlConnection connection = Persistence.getConnection();
			
			try
			{
				DS_User ds_User = new DS_User();

					
				String multiMandantLogin = System.Configuration.ConfigurationSettings.AppSettings["MultiMandantLogin"];
				SqlCommand cmdMandanten;
				SqlCommand cmdKunden;
				SqlCommand cmdUsers;
				// With MultiMandantLogin set to "TRUE" (any case), users are found by name across
				// all mandants and s_Mandant is left out of the SQL. The @Mandant parameter is
				// still added to each command but is simply not referenced.
				if (multiMandantLogin != null && multiMandantLogin.ToUpper() == "TRUE")
				{
					//nur nach Name suchen
					cmdMandanten = new SqlCommand("SELECT he_mandant.* FROM he_mandant, he_user WHERE he_mandant.Mandant=he_user.Mandant AND he_user.Name=@Name", connection);
					cmdKunden =new SqlCommand("SELECT he_customer.* FROM he_customer, he_user WHERE he_customer.Mandant=he_user.Mandant AND he_customer.Kunde=he_user.Kunde AND he_user.Name=@Name AND he_user.Password=@Password AND he_customer.IsDeleted != 1", connection);
					cmdUsers =new SqlCommand("SELECT * FROM he_user, he_customer WHERE  he_user.Mandant=he_Customer.Mandant AND he_user.Kunde = he_customer.Kunde AND he_customer.IsDeleted != 1 AND he_user.Name=@Name AND he_user.Password=@Password", connection);
				}
				else
				{
					//checke s_Mandant beim Anmelden
					cmdMandanten = new SqlCommand("SELECT * FROM he_mandant WHERE MANDANT=@Mandant", connection);
					cmdKunden =new SqlCommand("SELECT he_customer.* FROM he_customer, he_user WHERE he_customer.Mandant=@Mandant AND he_customer.Mandant=he_user.Mandant AND he_customer.Kunde=he_user.Kunde AND he_user.Name=@Name AND he_user.Password=@Password AND he_customer.IsDeleted != 1", connection);
					cmdUsers =new SqlCommand("SELECT * FROM he_user, he_customer WHERE  he_user.Mandant=he_Customer.Mandant AND he_user.Kunde = he_customer.Kunde AND he_customer.IsDeleted != 1 AND he_user.Mandant=@Mandant AND he_user.Name=@Name AND he_user.Password=@Password", connection);
				}
				cmdMandanten.Parameters.Add("@Mandant", s_Mandant);
				cmdMandanten.Parameters.Add("@Name", s_Name);
				SqlDataAdapter daMandanten = new SqlDataAdapter(cmdMandanten);
				daMandanten.Fill(ds_User.he_mandant);

				cmdKunden.Parameters.Add("@Mandant", s_Mandant);
				cmdKunden.Parameters.Add("@Name", s_Name);
				cmdKunden.Parameters.Add("@Password", s_Password);
				SqlDataAdapter daCustomers = new SqlDataAdapter(cmdKunden);
				daCustomers.Fill(ds_User.he_customer);

				cmdUsers.Parameters.Add("@Mandant", s_Mandant);
				cmdUsers.Parameters.Add("@Name", s_Name);
				cmdUsers.Parameters.Add("@Password", s_Password);
				SqlDataAdapter daUsers = new SqlDataAdapter(cmdUsers);
				daUsers.Fill(ds_User.he_User);

				if (ds_User.he_customer.Count == 1) //FailedLogins überschreiten kann nur bei tatsächlicher Anmeldung auftreten
				{
					// A locked account is refused even with the right password: with
					// LOGIN_MaxTries 3, FailedLogins 3 already returns null here. The user row is
					// assumed to exist because the user query uses the same join and filters as
					// the customer query.
					if (ds_User.he_User[0].FailedLogins >= Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings.Get("LOGIN_MaxTries")))
					{
						return null;
					}
					// The counter is reset only after the lock check, so a correct password does
					// not unlock an account that has already reached the limit.
					MasterAdminToolWebService.ResetFailedLoginCount (s_Mandant, s_Name);

					string sql = "SELECT ResTypeID,ResourceType, isnull(description,'') as description FROM he_resourcetype WHERE MANDANT=@Mandant AND KUNDE=@Kunde order by ResTypeID";
					SqlCommand cmdResourceTypes = new SqlCommand(sql, connection);
					cmdResourceTypes.Parameters.Add("@Mandant", ds_User.he_customer[0].Mandant);
					cmdResourceTypes.Parameters.Add("@Kunde", ds_User.he_customer[0].Kunde);
					// @Status is not used by the resource type query. It stays on the command
					// object that is reused below, so the domain query can leave out domains whose
					// Status is "inactive".
					cmdResourceTypes.Parameters.Add("@Status", "inactive");
					SqlDataAdapter da = new SqlDataAdapter(cmdResourceTypes);
					da.Fill(ds_User.ResourceTypeTable);

					cmdResourceTypes.CommandText = "SELECT CustDomainID, DomainName, DomainType, Status FROM he_customerdomain WHERE MANDANT=@Mandant AND KUNDE=@Kunde AND Status <> @Status ORDER BY DomainType, DomainName";
					// The adapter keeps the command object it was built with; reassigning it after
					// changing CommandText makes it clear that each Fill uses the new text with
					// the same parameters.
					da.SelectCommand = cmdResourceTypes;
					da.Fill (ds_User.CustDomainTable);

					cmdResourceTypes.CommandText = "SELECT CustDomainId, SharepointSiteId FROM he_sharepointalias WHERE Mandant=@Mandant AND Kunde=@Kunde";
					da.SelectCommand = cmdResourceTypes;
					da.Fill (ds_User.SharepointAliasTable);

					cmdResourceTypes.CommandText = "SELECT CustAddressID, Strasse, PLZ, Ort, Telefon, Fax, Title, Company FROM he_customeraddress WHERE MANDANT=@Mandant AND KUNDE=@Kunde";
					da.SelectCommand = cmdResourceTypes;
					da.Fill (ds_User.CustAddressTable);

					cmdResourceTypes.CommandText = "SELECT Mandant, Kunde, Mailbox_Type, Max_Number, Is_Archiving_Checked, Is_Blackberry_Checked FROM he_contract_boxes WHERE Mandant=@Mandant AND Kunde=@Kunde";
					da.SelectCommand = cmdResourceTypes;
					da.Fill (ds_User.he_contract_boxes);

				}
				else //user/password-Kombination wurden nicht identifiziert
				{
					// Neither a customer nor a user matched, so the name or password is wrong; the
					// attempt is counted against the name and the call fails.
					if (ds_User.he_customer.Rows.Count == 0 && ds_User.he_User.Rows.Count == 0) //User unbekannt oder Passwort falsch: Fehlversuch eines vorhandenen Users zählen
					{
						MasterAdminToolWebService.IncreaseFailedLoginCount (s_Mandant, s_Name);
						return null;
					}
					
					// This branch is reached when more than one customer matched. The attempt is
					// still counted, and the DS_User is returned without the extra tables unless
					// the updated count is above the limit. A count of -1 from GetFailedLoginCount
					// skips the limit check.
					MasterAdminToolWebService.IncreaseFailedLoginCount (s_Mandant, s_Name);
					int failedLogins = MasterAdminToolWebService.GetFailedLoginCount (s_Mandant, s_Name);
					if (failedLogins != -1 && failedLogins > Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings.Get("LOGIN_MaxTries")))
					{
						return null;
					}
				}
				return ds_User;
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);

				throw ex;
			}
			finally
			{
				// Runs on every path, including the early null returns, so the connection always
				// goes back to Persistence.
				Persistence.returnConnection (connection);
			}
		}

		/// <summary>
		/// A failure while setting the flag is mailed but not passed on, so the caller sees success
		/// either way. A rejected context from check_logon still throws.
		/// </summary>
		[WebMethod]
		public void SetHasLoggedIn (DS_User auth, bool hasLoggedIn)
		{
			this.check_logon (auth);

			try
			{
				this.SetLoggedInFlag (auth, hasLoggedIn);
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);
			}
		}

		/// <summary>
		/// Repeats the login with the mandant, name and password carried in the caller's DS_User.
		/// It then compares six key fields of the fresh result with the submitted ones, so a client
		/// cannot edit its context to reach another customer or mandant. As a side effect, every
		/// check resets or raises the failed-login counter just like a real login.
		/// </summary>
		public void check_logon(DS_User ds_check)
		{
			try
			{			
				DS_User.he_UserRow row = ds_check.he_User[0];
				// If he_logon returns null (locked account or wrong credentials), the next line
				// throws a NullReferenceException. That exception is mailed and rethrown just like
				// a mismatch.
				DS_User ds_new = he_logon(row.Mandant, row.Name, row.Password);
				if(ds_new.he_customer[0].MAX_USER_MAILBOXES != ds_check.he_customer[0].MAX_USER_MAILBOXES 
					|| ds_new.he_mandant[0].LDAP_PFAD != ds_check.he_mandant[0].LDAP_PFAD
					|| ds_new.he_User[0].Kunde != ds_check.he_User[0].Kunde
					|| ds_new.he_customer[0].Kunde != ds_check.he_customer[0].Kunde
					|| ds_new.he_customer[0].Mandant != ds_check.he_customer[0].Mandant
					|| ds_new.he_mandant[0].MANDANT != ds_check.he_mandant[0].MANDANT)
				{
					throw new ApplicationException ("Usercontext fehlerhaft: check_logon");
				}
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);

				throw ex;
			}
		}

		/// <summary>
		/// Lists every he_User row of the caller's mandant and customer. Errors are mailed and
		/// turned into a null result instead of an exception.
		/// </summary>
		[WebMethod]
		public AdminUserDataSet findAll(WebServices.DS_User auth)
		{
			this.check_logon(auth);

			try
			{
				AdminUserDataSet ds = new AdminUserDataSet();
				SqlConnection connection = Persistence.getConnection();
				string sql = "SELECT * FROM he_User WHERE MANDANT=@Mandant AND KUNDE=@Kunde";
				SqlCommand cmd = new SqlCommand(sql, connection);
				cmd.Parameters.Add("@Mandant", auth.he_customer[0].Mandant);
				cmd.Parameters.Add("@Kunde", auth.he_customer[0].Kunde);
				SqlDataAdapter da = new SqlDataAdapter(cmd);
				da.Fill(ds.AdminUserTable);

				Persistence.returnConnection(connection);

				// Null surnames, first names, phone numbers and e-mail addresses become empty
				// strings, so clients reading the typed columns do not hit null-column exceptions.
				foreach(AdminUserDataSet.AdminUserTableRow row in ds.AdminUserTable)
				{
					if(row.IsNachnameNull())
						row.Nachname = string.Empty;
					if(row.IsVornameNull())
						row.Vorname = string.Empty;
					if(row.IsMobilePhoneNull())
						row.MobilePhone = string.Empty;
					if(row.IsEMailNull())
						row.EMail = string.Empty;
				}
				// Marks the replacements as unchanged, so the returned set carries no pending
				// modifications back to the client.
				ds.AcceptChanges();
				return ds;
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);
				return null;
			}
		}

		/// <summary>
		/// Adds an admin user, renaming it if needed, and returns the name actually stored, or null
		/// on any failure. Mandant and Kunde always come from auth, not from the submitted row. The
		/// search and the insert run in one transaction on one connection.
		/// </summary>
		[WebMethod]
		public String SafeAddAdminUser(AdminUserDataSet adminUser, DS_User auth)
		{
			this.check_logon(auth);
			SqlConnection c = null;
			SqlTransaction t = null;
			string baseUserId = adminUser.AdminUserTable[0].Name;
			string currentUserId = null;
			bool idFound = false;
			int counter = 0;

			try
			{
				adminUser.AdminUserTable[0].Mandant = auth.he_mandant[0].MANDANT;
				adminUser.AdminUserTable[0].Kunde = auth.he_customer[0].Kunde;
				c = Persistence.getConnection();
				t = c.BeginTransaction();

				//Suche eine ID, für welche der Mandant noch nicht von der DB belegt ist:
				while(!idFound)
				{
					// The first try uses the plain name and later tries append the counter. For
					// base "anna" the order is "anna", "anna1", "anna2", and so on, because
					// counter is already 1 when the first suffix is built.
					if(currentUserId == null)
						currentUserId = baseUserId;
					else
						currentUserId = baseUserId + counter;
					idFound = IsUserIdUnique(auth.he_mandant[0].MANDANT, currentUserId, c, t);

					counter++;
					// Stops after 10001 checks, the plain name plus suffixes 1 to 10000.
					// Uniqueness is checked per mandant only, so a name used by another customer
					// of the same mandant also counts as taken.
					if (counter > 10000) //Zu lange Suche abbrechen
						break;
				}

				if(!idFound)
				{
					t.Rollback();
					return null;
				}
				adminUser.AdminUserTable[0].Name = currentUserId;

				//Einfügen:
				bool ret = this.AuthorizedAddAdminUser(adminUser, c, t);
				// AuthorizedAddAdminUser checks uniqueness again inside the same transaction. A
				// clash found there throws UserIdNotUniqueException, which ends in the general
				// catch and a null result.
				if(!ret)
				{
					t.Rollback();
					return null;
				}

				t.Commit();
				return currentUserId;
			}
			catch(Exception ex)
			{
				t.Rollback();
				SendErrorMail(this, ex);
				return null;
			}
			finally
			{
				Persistence.returnConnection(c);
			}
		}

		/// <summary>
		/// Adds an admin user under the exact submitted name, with Mandant and Kunde taken from
		/// auth. Other failures only mail and return false.
		/// </summary>
		[WebMethod]
		public Boolean addAdminUser(WebServices.AdminUserDataSet adminUser, DS_User auth)
		{
			this.check_logon (auth);

			SqlConnection c = null;
			SqlTransaction t = null;
			bool r = false;

			try
			{
				adminUser.AdminUserTable[0].Mandant = auth.he_mandant[0].MANDANT;
				adminUser.AdminUserTable[0].Kunde = auth.he_customer[0].Kunde;
				c = Persistence.getConnection();
				t = c.BeginTransaction();
				r = AuthorizedAddAdminUser(adminUser, c, t);
				t.Commit();
			}
			catch (Common.Exceptions.UserIdNotUniqueException ex)
			{
				// A duplicate name is turned into a SOAP client fault with
				// MSG_USER_ALREADY_EXISTS, so the client can tell a taken name apart from other
				// failures.
				t.Rollback();
				throw new System.Web.Services.Protocols.SoapException (Common.Exceptions.UserIdNotUniqueException.MSG_USER_ALREADY_EXISTS, System.Web.Services.Protocols.SoapException.ClientFaultCode, ex);
			}
			catch (Exception ex)
			{
				t.Rollback();
				SendErrorMail(this, ex);
				r = false;
			}
			finally
			{
				Persistence.returnConnection(c);
			}
			return r;
		}

		/// <summary>
		/// Deletes by mandant and name, narrowed to the customer only when the row has a Kunde.
		/// Without a Kunde, every user of that name in the mandant matches. It returns true whether
		/// or not a row was removed.
		/// </summary>
		public bool AuthorizedDeleteAdminUser(AdminUserDataSet ads, SqlConnection c, SqlTransaction t)			
		{
			string sql = "DELETE from he_User WHERE MANDANT=@Mandant AND NAME=@Name";
			if (!ads.AdminUserTable[0].IsKundeNull())
				sql += " AND KUNDE=@Kunde";
			SqlCommand cmd = new SqlCommand(sql, c, t); 
			cmd.Parameters.Add("@Mandant", ads.AdminUserTable[0].Mandant);
			cmd.Parameters.Add("@Name", ads.AdminUserTable[0].Name);
			if (!ads.AdminUserTable[0].IsKundeNull())
				cmd.Parameters.Add("@Kunde", ads.AdminUserTable[0].Kunde);
			cmd.ExecuteNonQuery();

			return true;
		}

		[WebMethod]
		public bool delAdminUser(AdminUserDataSet adminUser, DS_User auth)
		{
			SqlConnection c = null;
			SqlTransaction t = null;

			this.check_logon (auth);
			try
			{
				// Compares the caller's NAME with the target name, so an admin can never delete
				// their own account; the mandant is not part of this comparison.
				if (auth.he_User[0]["NAME"] as String == adminUser.AdminUserTable[0].Name)
				{
					// Cannot delete him(her)self!
					return false;
				}

				// The target's mandant and customer are overwritten with the caller's, so the
				// delete always includes KUNDE and is confined to the caller's own customer.
				adminUser.AdminUserTable[0].Mandant = auth.he_mandant[0].MANDANT;
				adminUser.AdminUserTable[0].Kunde = auth.he_customer[0].Kunde;

				c = Persistence.getConnection();
				t = c.BeginTransaction();
				bool r = AuthorizedDeleteAdminUser(adminUser, c, t);
				if(!r)
					t.Rollback();
				else
					t.Commit();
				return r;
			}
			catch(Exception ex)
			{
				t.Rollback();
				SendErrorMail(this, ex);
				return false;
			}
			finally
			{
				Persistence.returnConnection(c);
			}
		}

		/// <summary>
		/// Updates password, names, phone, e-mail and role of the user chosen by uid and mandator.
		/// The Name column of the row is not used, so the user name itself cannot be changed here.
		/// The result is always true.
		/// </summary>
		public bool AuthorizedUpdateAdminUser(string uid, string mandator, AdminUserDataSet ads, SqlConnection c, SqlTransaction t)			
		{
			string sql = "Update he_User SET PASSWORD=@PWD, NACHNAME=@Nachname, VORNAME=@Vorname, MobilePhone=@MobilePhone, EMail=@EMail, Role=@Role WHERE MANDANT=@Mandator AND NAME=@Name";
			if (!ads.AdminUserTable[0].IsKundeNull())
				sql += " AND KUNDE=@Kunde";
			SqlCommand cmd = new SqlCommand(sql, c, t);
			cmd.Parameters.Add("@Mandator", mandator);
			cmd.Parameters.Add("@Name", uid);
			if (!ads.AdminUserTable[0].IsKundeNull())
				cmd.Parameters.Add("@Kunde", ads.AdminUserTable[0].Kunde);
			cmd.Parameters.Add("@Nachname", ads.AdminUserTable[0].Nachname);
			cmd.Parameters.Add("@Vorname", ads.AdminUserTable[0].Vorname);
			cmd.Parameters.Add("@PWD", ads.AdminUserTable[0].Password);
			cmd.Parameters.Add("@MobilePhone", ads.AdminUserTable[0].MobilePhone);
			cmd.Parameters.Add("@EMail", ads.AdminUserTable[0].EMail);
			cmd.Parameters.Add("@Role", ads.AdminUserTable[0].Role);
			cmd.ExecuteNonQuery();	

			return true;
		}
		
		[WebMethod]
		public bool updAdminUser(String name, AdminUserDataSet adminUserNew, DS_User auth)
		{
			this.check_logon (auth);

			SqlConnection c = null;
			SqlTransaction t = null;
			try
			{
				// Only Kunde is copied from auth into the row; the mandant is passed separately
				// from auth.he_mandant, and the name parameter picks the user to change.
				adminUserNew.AdminUserTable[0].Kunde = auth.he_customer[0].Kunde;
				c = Persistence.getConnection();
				t = c.BeginTransaction();
				bool r = AuthorizedUpdateAdminUser(name, auth.he_mandant[0].MANDANT, adminUserNew, c, t);
				if(!r)
					t.Rollback();
				else
					t.Commit();
				return r;
			}
			catch(Exception ex)
			{
				t.Rollback();
				SendErrorMail(this, ex);
				return false;
			}
			finally
			{
				Persistence.returnConnection(c);
			}
		}

		/// <summary>
		/// Sets the password of strName within the caller's customer, without a transaction. It
		/// returns true even when no user of that name exists.
		/// </summary>
		[WebMethod]
		public bool changePassword(string strName, string strPWD, DS_User auth)
		{
			this.check_logon (auth);

			try
			{
				SqlConnection c = Persistence.getConnection();
				string sql = "Update he_User SET PASSWORD=@PWD WHERE MANDANT=@Mandator AND KUNDE=@Kunde AND NAME=@Name";
				SqlCommand cmd = new SqlCommand(sql, c);
				cmd.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				cmd.Parameters.Add("@Kunde", auth.he_customer[0].Kunde);
				cmd.Parameters.Add("@Name", strName);
				cmd.Parameters.Add("@PWD", strPWD);
				cmd.ExecuteNonQuery();
				Persistence.returnConnection(c);
			
				return true;
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);

				return false;
			}
		}

		/// <summary>
		/// Wraps AuthorizedCreateCustomer in one transaction, so the customer and all its address,
		/// contract, domain and resource type rows are stored together or not at all. Any failure
		/// yields null.
		/// </summary>
		[WebMethod]
		public DS_User createCustomer(DS_User customerData, DS_User auth)
		{
			this.check_logon(auth);

			SqlConnection c = null;
			SqlTransaction t = null;

			DS_User response = null;

			try
			{
				c = Persistence.getConnection();
				t = c.BeginTransaction();
				response = AuthorizedCreateCustomer(customerData, c, t);
				t.Commit();
			}
			catch(Exception ex)
			{
				t.Rollback();
				SendErrorMail(this, ex);
				response = null;
			}
			finally
			{
				Persistence.returnConnection(c);
			}

			return response;
		}

		//----------------------------SetLoggedInFlag-----------------------------------------
		//Setzt ein Flag in he_User, das anzeigt, ob sich der jeweilige User schon einmal eingeloggt hat.
		private void SetLoggedInFlag (DS_User auth, bool flag)
		{
			// Uses its own connection, separate from the one check_logon used; it is returned in
			// the finally block even when the update throws.
			SqlConnection connection = Persistence.getConnection();
			try
			{
				// The key comes from the caller's he_User row, so only the logged-in user's own
				// flag changes.
				string sql = "UPDATE he_User SET HasLoggedIn=@HasLoggedIn WHERE Mandant=@Mandator AND Kunde=@Customer AND Name=@UserId";
				SqlCommand cmd = new SqlCommand(sql, connection);
				cmd.Parameters.Add("@HasLoggedIn", flag);
				cmd.Parameters.Add("@Mandator", auth.he_User[0].Mandant);
				cmd.Parameters.Add("@Customer", auth.he_User[0].Kunde);
				cmd.Parameters.Add("@UserId", auth.he_User[0].Name);

				cmd.ExecuteNonQuery();

			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				Persistence.returnConnection(connection);
			}
		}

		/// <summary>
		/// Inserts the admin user within the given transaction after checking that the name is free
		/// in the mandant. A taken name throws UserIdNotUniqueException. New users always start
		/// with HasLoggedIn false and FailedLogins 0.
		/// </summary>
		public bool AuthorizedAddAdminUser(AdminUserDataSet adminUser, SqlConnection conn, SqlTransaction trans)
		{
			if (!IsUserIdUnique(adminUser.AdminUserTable[0].Mandant, adminUser.AdminUserTable[0].Name, conn, trans))
			{
				throw new Common.Exceptions.UserIdNotUniqueException (adminUser.AdminUserTable[0].Name);
			}
			string strSQL="INSERT INTO he_User (Mandant, Kunde, Name, Password, Nachname, Vorname, MobilePhone, EMail, Role, HasLoggedIn, FailedLogins) VALUES (@Mandant,@Kunde,@Name,@Password,@Nachname,@Vorname,@MobilePhone,@EMail,@Role,@HasLoggedIn,@FailedLogins)";
			SqlCommand cmd=new SqlCommand(strSQL,conn,trans);
			cmd.Parameters.Add("@Mandant", adminUser.AdminUserTable[0].Mandant);
			cmd.Parameters.Add("@Kunde", adminUser.AdminUserTable[0].Kunde);
			cmd.Parameters.Add("@Name", adminUser.AdminUserTable[0].Name);
			cmd.Parameters.Add("@Password", adminUser.AdminUserTable[0].Password);
			cmd.Parameters.Add("@Nachname", adminUser.AdminUserTable[0].Nachname);
			cmd.Parameters.Add("@Vorname", adminUser.AdminUserTable[0].Vorname);
			cmd.Parameters.Add("@MobilePhone", adminUser.AdminUserTable[0].MobilePhone);
			cmd.Parameters.Add("@EMail", adminUser.AdminUserTable[0].EMail);
			cmd.Parameters.Add("@Role", adminUser.AdminUserTable[0].Role);
			cmd.Parameters.Add("@HasLoggedIn", false);
			// FailedLogins is typed BigInt explicitly, so the zero is not sent as a plain Int32
			// value.
			SqlParameter sqlParamFailedLogins = new SqlParameter("@FailedLogins", SqlDbType.BigInt);
			sqlParamFailedLogins.Value = 0;
			cmd.Parameters.Add(sqlParamFailedLogins);
			cmd.ExecuteNonQuery();
			return true;
		}

		/// <summary>
		/// Returns true when no he_User row in the mandant has this name. The check is not limited
		/// to a customer, and running it inside the caller's transaction means it also sees rows
		/// that transaction has already inserted.
		/// </summary>
		private bool IsUserIdUnique(string mandator, string uid, SqlConnection conn, SqlTransaction trans)
		{
			string strSQL="SELECT COUNT(*) AS UserCount FROM he_User WHERE Mandant=@Mandator AND Name=@UserId";

			SqlCommand cmd=new SqlCommand(strSQL,conn,trans);
			cmd.Parameters.Add("@Mandator", mandator);
			cmd.Parameters.Add("@UserId", uid);

			bool exists = false;
			// COUNT(*) always yields one row, so HasRows is true and the single value is read.
			SqlDataReader reader = cmd.ExecuteReader ();
			if (reader.HasRows)
			{
				reader.Read ();
				exists = reader.GetInt32 (0) > 0;
			}
			// The reader must be closed before the next command runs on the same connection, since
			// a connection allows only one open reader.
			reader.Close ();

			return !exists;
		}

		/// <summary>
		/// Creates a customer from the single he_customer row in customerData, giving it a new
		/// number. It then inserts its addresses, contract boxes, domains and resource types under
		/// that number, all within the given transaction. The new number is written into the
		/// submitted row itself, and customerData is returned with that change.
		/// </summary>
		public DS_User AuthorizedCreateCustomer(DS_User customerData, SqlConnection conn, SqlTransaction trans)
		{
			// Exactly one customer row is required; zero or several rows abort before anything is
			// written.
			if(customerData.he_customer.Count != 1)
				throw new Exception("addCustAddress: he_customer.Count != 1");

			DS_User.he_customerRow cSelected = customerData.he_customer[0];

			//Neue Kundennummer errechnen:
			//Vorhandene Kundennummern auflisten:
			string sql = "SELECT Kunde FROM he_customer WHERE MANDANT=@Mandant";
			SqlCommand command = new SqlCommand(sql, conn);
			// A command on a connection with an open transaction must be enlisted in it; every
			// command below does the same.
			command.Transaction = trans;
			command.Parameters.Add("@Mandant", cSelected.Mandant);
			SqlDataReader reader = command.ExecuteReader();
			SplittedKunde maxKunde = new SplittedKunde();
			while (reader.Read())
			{
				SplittedKunde kunde = new SplittedKunde(reader.GetString(0));
				// Only the trailing counters are compared, and with >= a later row wins a tie. For
				// "KD12", "KD7" and "X", the counters are 12, 7 and -1, so "KD12" is kept. A digit
				// suffix too large for an int makes int.Parse throw and aborts the creation.
				if (kunde.Counter >= maxKunde.Counter)
					maxKunde = kunde;
			}
			reader.Close();
			// The increment gives a new object with the counter raised by one: 12 becomes 13. With
			// no customers yet, the empty start value goes from -1 to 0.
			maxKunde++;

			//Prefix zu Kundennummer holen:
			string sql2 = "SELECT LDAP_PREFIX FROM he_mandant WHERE MANDANT=@Mandant";
			SqlCommand command2 = new SqlCommand(sql2, conn);
			command2.Transaction = trans;
			command2.Parameters.Add("@Mandant", cSelected.Mandant);
			// The head of the old number is dropped and the mandant's LDAP_PREFIX is used instead;
			// prefix "P" and counter 13 give "P13". If no mandant row exists, the cast yields null
			// and the number is the bare counter.
			string kundenprefix = (string) command2.ExecuteScalar();
			
			//Kundennummer bilden:
			cSelected.Kunde = kundenprefix + maxKunde.Counter.ToString();

			//Kunden einfügen
			string sql3 = "INSERT INTO he_customer (Mandant, Kunde, Beschreibung, Fremdkundennummer, LockState, AllowBatch, LockDate, MAX_SHAREPOINT, MAX_USER_MAILBOXES, MAX_RESOURCE_MAILBOXES, MAX_DISTRIBUTION_LISTS, MAX_CONTACTS, MAX_DOMAINS_NEW, ContractOwner, MAX_SHAREPOINT_USER) VALUES (@Mandant,@Kunde,@Beschreibung,@Fremdkundennummer,@LockState,@AllowBatch,@LockDate,@MAX_SHAREPOINT,@MAX_USER_MAILBOXES,@MAX_RESOURCE_MAILBOXES,@MAX_DISTRIBUTION_LISTS,@MAX_CONTACTS,@MAX_DOMAINS_NEW, @ContractOwner, @MAX_SHAREPOINT_USER)";
			SqlCommand command3 = new SqlCommand(sql3, conn);
			command3.Transaction = trans;
			command3.Parameters.Add("@Mandant", cSelected.Mandant);
			command3.Parameters.Add("@Kunde", cSelected.Kunde);
			command3.Parameters.Add("@Beschreibung", cSelected.Beschreibung);
			command3.Parameters.Add("@MAX_SHAREPOINT", cSelected.MAX_SHAREPOINT);
			command3.Parameters.Add("@MAX_USER_MAILBOXES", cSelected.MAX_USER_MAILBOXES);
			command3.Parameters.Add("@MAX_RESOURCE_MAILBOXES", cSelected.MAX_RESOURCE_MAILBOXES);
			command3.Parameters.Add("@MAX_DISTRIBUTION_LISTS", cSelected.MAX_DISTRIBUTION_LISTS);
			command3.Parameters.Add("@MAX_CONTACTS", cSelected.MAX_CONTACTS);
			command3.Parameters.Add("@MAX_DOMAINS_NEW", cSelected.MAX_DOMAINS_NEW);
			command3.Parameters.Add("@Fremdkundennummer", cSelected.Fremdkundennummer);
			// New customers always start unlocked, with batch allowed and no lock date.
			// ContractOwner falls back to "self" when the submitted row has none.
			command3.Parameters.AddWithValue("@LockState", 0);
			command3.Parameters.Add("@AllowBatch", true);
			command3.Parameters.Add("@LockDate", System.DBNull.Value);
			command3.Parameters.Add("@ContractOwner", cSelected.IsContractOwnerNull() ? "self" : cSelected.ContractOwner);
			command3.Parameters.Add("@MAX_SHAREPOINT_USER", cSelected.MAX_SHAREPOINT_USER);
			command3.ExecuteNonQuery();
			
			// Address fields that are null become empty strings, except Strasse, which is passed
			// as it stands.
			foreach (DS_User.CustAddressTableRow addrRow in customerData.CustAddressTable)
			{
				string addrSql = "INSERT INTO he_customeraddress (Mandant, Kunde, Strasse, PLZ, Ort, Telefon, Fax, Title, Company) VALUES (@Mandant,@Kunde,@Strasse,@PLZ,@Ort,@Telefon,@Fax,@Title,@Company)";
				SqlCommand addrCommand = new SqlCommand(addrSql, conn);
				addrCommand.Transaction = trans;
				addrCommand.Parameters.Add("@Mandant", cSelected.Mandant);
				addrCommand.Parameters.Add("@Kunde", cSelected.Kunde);
				addrCommand.Parameters.Add("@Strasse", addrRow.Strasse);
				addrCommand.Parameters.Add("@PLZ", addrRow.IsPLZNull() ? string.Empty : addrRow.PLZ);
				addrCommand.Parameters.Add("@Ort", addrRow.IsOrtNull() ? string.Empty : addrRow.Ort);
				addrCommand.Parameters.Add("@Telefon", addrRow.IsTelefonNull() ? string.Empty : addrRow.Telefon);
				addrCommand.Parameters.Add("@Fax", addrRow.IsFaxNull() ? string.Empty : addrRow.Fax);
				addrCommand.Parameters.Add("@Title", addrRow.IsTitleNull() ? string.Empty : addrRow.Title);
				addrCommand.Parameters.Add("@Company", addrRow.IsCompanyNull() ? string.Empty : addrRow.Company);
				addrCommand.ExecuteNonQuery();
			}

			foreach (DS_User.he_contract_boxesRow row in customerData.he_contract_boxes)
			{
				string contractBoxSql = "INSERT INTO he_contract_boxes(Mandant, Kunde, Mailbox_Type, Max_Number, Is_Archiving_Checked, Is_Blackberry_Checked) VALUES (@Mandant, @Kunde, @Mailbox_Type, @Max_Number, @Is_Archiving_Checked, @Is_Blackberry_Checked)";
				SqlCommand contractBoxCommand = new SqlCommand(contractBoxSql, conn);
				contractBoxCommand.Transaction = trans;
				contractBoxCommand.Parameters.Add ("@Mandant", cSelected.Mandant);
				contractBoxCommand.Parameters.Add ("@Kunde", cSelected.Kunde);
				contractBoxCommand.Parameters.Add ("@Mailbox_Type", row.Mailbox_Type);
				contractBoxCommand.Parameters.Add ("@Max_Number", row.Max_Number);
				contractBoxCommand.Parameters.Add ("@Is_Archiving_Checked", row.Is_Archiving_Checked);
				contractBoxCommand.Parameters.Add ("@Is_Blackberry_Checked", row.Is_Blackberry_Checked);
				contractBoxCommand.ExecuteNonQuery();
			}
			
			foreach (DS_User.CustDomainTableRow domainRow in customerData.CustDomainTable)
			{
				string domSql = "INSERT INTO he_customerdomain (Mandant,Kunde,DomainName,DomainType,Anrede,Vorname,Nachname,Strasse,PLZ,Ort,Telefon,EMail,RegistrierungsDatum,AuftragsDatum,Status) VALUES (@Mandant,@Kunde,@DomainName,@DomainType,@Anrede,@Vorname,@Nachname,@Strasse,@PLZ,@Ort,@Telefon,@EMail,@RegistrierungsDatum,@AuftragsDatum,@Status)";
				SqlCommand domCommand = new SqlCommand(domSql, conn);
				domCommand.Transaction = trans;
				domCommand.Parameters.Add("@Mandant", cSelected.Mandant);
				domCommand.Parameters.Add("@Kunde", cSelected.Kunde);
				domCommand.Parameters.Add("@DomainName", domainRow.DomainName);
				domCommand.Parameters.Add("@DomainType", domainRow.DomainType);

				// The domain contact fields are stored empty. Both dates are the current local
				// time, and every new domain starts as "active".
				domCommand.Parameters.Add("@Anrede", string.Empty);
				domCommand.Parameters.Add("@Vorname", string.Empty);
				domCommand.Parameters.Add("@Nachname", string.Empty);
				domCommand.Parameters.Add("@Strasse", string.Empty);
				domCommand.Parameters.Add("@PLZ", string.Empty);
				domCommand.Parameters.Add("@Ort", string.Empty);
				domCommand.Parameters.Add("@Telefon", string.Empty);
				domCommand.Parameters.Add("@EMail", string.Empty);
				domCommand.Parameters.Add("@RegistrierungsDatum", DateTime.Now);
				domCommand.Parameters.Add("@AuftragsDatum", DateTime.Now);
				domCommand.Parameters.Add("@Status", "active");
				domCommand.ExecuteNonQuery();
			}
			
			// ResTypeID is not inserted, so its value is left to the database.
			foreach (DS_User.ResourceTypeTableRow resourceTypeRow in customerData.ResourceTypeTable)
			{
				string resTypeSql = "INSERT INTO he_resourcetype (Mandant, Kunde, ResourceType, Description) VALUES (@Mandant,@Kunde,@ResourceType,@Description)";
				SqlCommand resTypeCommand = new SqlCommand(resTypeSql, conn);
				resTypeCommand.Transaction = trans;
				resTypeCommand.Parameters.Add("@Mandant", cSelected.Mandant);
				resTypeCommand.Parameters.Add("@Kunde", cSelected.Kunde);
				resTypeCommand.Parameters.Add("@ResourceType", resourceTypeRow.ResourceType);
				resTypeCommand.Parameters.Add("@Description", resourceTypeRow.Description);
				resTypeCommand.ExecuteNonQuery();
			}
			
			return customerData;
		}

		/// <summary>
		/// Bildet die Kundennummer auf einen alphanumerischen Sockel mit einer laufenden Zahl ab.
		/// </summary>
		private class SplittedKunde
		{
			/// <summary>
			/// Set only by the constructors; it holds everything before the trailing digits.
			/// </summary>
			public readonly string Head;
			private int _counter;
			public int Counter
			{
				get {return _counter;}
			}

			/// <summary>
			/// erzeugt ein leeres Kundenobjekt
			/// </summary>
			public SplittedKunde(): this("")
			{}

			/// <summary>
			/// Scans backwards from the end over digits. "KD0042" gives Head "KD" and Counter 42,
			/// and "123" gives Head "" and Counter 123. The leading zeros are lost, so ToString
			/// then gives "KD42".
			/// </summary>
			public SplittedKunde(string kunde)
			{
				int i = kunde.Length;
				while (i > 0 && Char.IsDigit(kunde, i-1))
					--i;
				if (i < kunde.Length)
				{
					Head = kunde.Substring(0, i);
					_counter = int.Parse(kunde.Substring(i));
				}
				else
				{
					// With no trailing digit, as for "ABC" or the empty string, the whole text is
					// the head and -1 marks the missing counter. Any real counter of 0 or more
					// therefore beats it.
					Head = kunde;
					_counter = -1;
				}
			}

			/// <summary>
			/// Copies an existing SplittedKunde-object.
			/// </summary>
			public SplittedKunde(SplittedKunde splittedKunde)
			{
				Head = splittedKunde.Head;
				_counter = splittedKunde._counter;
			}

			/// <summary>
			/// Increments a SplittedKunde
			/// </summary>
			public static SplittedKunde operator ++(SplittedKunde splittedKunde)
			{
				// Works on a copy, so the operand is left unchanged and only the variable assigned
				// the result sees the raised counter.
				SplittedKunde result = new SplittedKunde(splittedKunde);
				result._counter++;
				return result;
			}

			/// <summary>
			/// Returns the KundenID
			/// </summary>
			public override string ToString()
			{
				// A counter of -1 prints as "-1", so "ABC" comes back as "ABC-1".
				return Head + Counter.ToString();
			}
		}
	}
}
