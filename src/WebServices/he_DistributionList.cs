/*
 * Web service that lets an authenticated customer list, read, create, change and delete
 * distribution lists kept as groups in the customer's directory OU, and check whether the
 * customer's list quota is used up. Every directory path is built the same way, CN="escaped name",
 * OU=customer, then the tenant's LDAP path, so one list name maps to one group per customer. Reads
 * and deletes act on the directory at once. Create and change only build a Group object and store
 * it as XML in a Task row tied to a company id looked up in SQL. Errors are mailed through
 * SendErrorMail and rethrown, except in the limit check.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using System.Text.RegularExpressions;
using System.Configuration;
using Common;

namespace WebServices
{
	/// <summary>
	/// Summary description for he_DistributionList.
	/// </summary>
	/// 
	public class he_DistributionList : WebServiceBase
	{
		/// <summary>
		/// Login helper; every web method except the limit check calls check_logon on it with the
		/// caller's DS_User before any directory work.
		/// </summary>
		protected he_login hl_login;
		private System.ComponentModel.IContainer components = null;

		public he_DistributionList()
		{
			//CODEGEN: Dieser Aufruf ist für den ASP.NET-Webdienst-Designer erforderlich.
			InitializeComponent();

			hl_login=new he_login();		
		}

		#region Component Designer generierter Code
		
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region WebMethods

		/// <summary>
		/// Check if the distribution list limit for this account has been reached.
		/// </summary>
		/// <param name="auth">Authentication for the active account.</param>
		/// <returns>True, if the limit has been reached. Otherwise false.</returns>
		[WebMethod]
		public bool IsDistributionListLimitReached(DS_User auth)
		{
			try
			{
				// An unauthenticated caller gets true, the same answer the catch below gives on
				// any error, so the result never grants room for a new list without a successful
				// count.
				if (!IsAuthenticated(auth))
				{
					return true;
				}

				long max_DistributionCount = auth.he_customer[0].MAX_DISTRIBUTION_LISTS;

				// A quota of -1 means unlimited and skips the directory count entirely.
				if (max_DistributionCount == -1)
				{
					// If there is no limit, return false.
					return false;
				}

				// Counts the lists under the customer's OU and compares with the quota: with a
				// quota of 5, 5 existing lists give true and 4 give false.
				long current_DistributionCount = Common.CDOGroup.GetCurrentDistributionListCount(string.Format("OU={0},{1}", 
					                                                                                 auth.he_customer[0].Kunde, 
					                                                                                 auth.he_mandant[0].LDAP_PFAD), 
					                                                                                 auth.he_customer[0].Kunde);

				// If the maximum limit has been reached, return true.
				return current_DistributionCount >= max_DistributionCount;
			}
			catch (Exception ex)
			{
				// If there is an error, send an error mail.
				SendErrorMail(this, ex);
				return true;
			}
		}

		/// <summary>
		/// Ändert ein Verteilerliste im LDAP.
		/// </summary>
		/// <param name="ds_dl">Die Quell-Verteilerliste, die geändert werden soll.</param>
		/// <param name="ds_user">Authentifizierungsdaten des Users, der lesen will.</param>
		/// <returns></returns>
		[WebMethod]
		public bool change(DS_DistributionList ds_dl,DS_User ds_user)
		{
			try
			{
				this.hl_login.check_logon(ds_user);

				DS_DistributionList.he_DistributionListRow dlr =ds_dl.he_DistributionList[0];
				
				// Only the first row of ds_dl is used, and the name is escaped so commas or quotes
				// in it stay inside the CN value instead of splitting the distinguished name.
				string path=String.Format("CN=\"{0}\", OU={1}, {2}",he_contact.EscapeDnValue(dlr.Name),ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD);

				// The group is loaded twice: dl is edited below, while old keeps the directory
				// state from before the change and is passed to ModifyDistributionListCommand
				// alongside it.
				Group dl=Common.CDOGroup.getGroupByPath(path);
				Group old=Common.CDOGroup.getGroupByPath(path);

				dl.description=dlr.Description;
				dl.displayname=dlr.Name;
				dl.info=dlr.Notes;
				dl.email=dlr.eMail;

				// Removes index 0 until the list is empty, so afterwards the members are exactly
				// the DNs built from the child User rows.
				for(;dl.members.Count>0;dl.members.Remove(dl.members[0]));
			
				DS_DistributionList.UserRow u;

				foreach (System.Data.DataRow rr in dlr.GetChildRows("he_DistributionList_User"))
				{
					u=(DS_DistributionList.UserRow)rr;
					dl.members.Add(String.Format("CN=\"{0}\", OU={1}, {2}",he_contact.EscapeDnValue(u.displayName),ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD));
				}
				


				// The address list is rebuilt from the eMails child rows only; the primary address
				// set above is not added to it here.
				dl.emails=new ArrayList();

				DS_DistributionList.eMailsRow a;

				foreach (System.Data.DataRow rr in dlr.GetChildRows("he_DistributionList_eMails"))
				{
					a=(DS_DistributionList.eMailsRow)rr;
					dl.emails.Add(a.eMail);
				}
				SqlConnection dbconn;
				dbconn=Persistence.getConnection();
				string stmt="Select company_id from company where  companyname = @company "; 
				SqlCommand cmd=new SqlCommand(stmt, dbconn);
				cmd.Parameters.Add("@company", ds_user.he_customer[0].Mandant);

				int company_id=0;
				// The company id is looked up by the customer's Mandant name; if the query throws
				// or finds no row (unboxing a null result throws), the fixed fallback id is used,
				// and the finally block returns the connection in every case.
				try
				{
					company_id= (int)cmd.ExecuteScalar();
				}
				catch (Exception)
				{
					company_id=142;
				}
				finally
				{
					Persistence.returnConnection(dbconn);
				}
				// The edited group is not written back here; the Modify command holding new and
				// old state is serialized to XML and stored as a Task through insert.
				Task t=new Task();

				t.AdminUserId="0";
				t.CompanyId=company_id;
				t.racf=ds_user.he_customer[0].Kunde;
				t.Message=path;
				t.Action="Modify";
				t.ObjectTyp="Distribution List";

				ModifyDistributionListCommand md=new ModifyDistributionListCommand(dl,0,old);
				t.Data=md.convertToXML();
				t.insert();
				

			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}

			return true;
		}

		/// <summary>
		/// Erzeugt eine Verteilerlist im LDAP.
		/// </summary>
		/// <param name="ds_dl">Die Quell-Verteilerliste, aus der Verteilerliste erzeugt werden soll.</param>
		/// <param name="ds_user">Authentifizierungsdaten des Users, der lesen will.</param>
		/// <returns></returns>
		[WebMethod]
		public bool add(DS_DistributionList ds_dl,DS_User ds_user)
		{

			try
			{
			
				Group dl=new Group();
				this.hl_login.check_logon(ds_user);

				DS_DistributionList.he_DistributionListRow dlr =ds_dl.he_DistributionList[0];
				
				// Same DN scheme as change and findById, so a list created here is found again
				// under the same escaped name.
				string path=String.Format("CN=\"{0}\", OU={1}, {2}",he_contact.EscapeDnValue(dlr.Name),ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD);

				dl.description=dlr.Description;
				dl.displayname=dlr.Name;
				dl.info=dlr.Notes;
				dl.email=dlr.eMail;
				dl.emails=new ArrayList();
				
				dl.emails.Add(dl.email);
				// OUFull is the new group's own DN; OUFolder is the customer OU it is placed in,
				// OU=customer followed by the tenant path.
				dl.OUFull=path;
				dl.OUFolder=string.Format("OU={1}, {2}",dlr.Name,ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD);
				dl.racf=dlr.Name;

				dl.members=new ArrayList();
				DS_DistributionList.UserRow u;

				foreach (System.Data.DataRow rr in dlr.GetChildRows("he_DistributionList_User"))
				{
					u=(DS_DistributionList.UserRow)rr;
					dl.members.Add(String.Format("CN=\"{0}\", OU={1}, {2}",he_contact.EscapeDnValue(u.displayName),ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD));
				}
			


				dl.emails=new ArrayList();

				DS_DistributionList.eMailsRow a;

				foreach (System.Data.DataRow rr in dlr.GetChildRows("he_DistributionList_eMails"))
				{
					a=(DS_DistributionList.eMailsRow)rr;
					dl.emails.Add(a.eMail);
				}
				dl.memberof=new ArrayList();

				string name = dlr.Name;

				string group_customer_adresse=String.Format("GRP_{0}_ADRESSBUCH",ds_user.he_customer[0].Kunde);
				string group_customer_all=String.Format("GRP_{0}_ALL",ds_user.he_customer[0].Kunde);
				string group_all_users=String.Format(Common.CDOUser.GROUP_ALL_USERS,ds_user.he_customer[0].Kunde);

				// Each new list joins the customer's address book group unless its name is one of
				// the customer's three built-in groups. With customer K1, a list named GRP_K1_ALL
				// gets no memberof entry, while a list named Team gets CN=GRP_K1_ADRESSBUCH in the
				// K1 OU.
				if ((name != group_customer_adresse) &&
						(name != group_customer_all) && 
						(name != group_all_users))
				{

					dl.memberof.Add(String.Format("CN=GRP_{1}_ADRESSBUCH, OU={1}, {2}",dlr.Name,ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD));
				}



				SqlConnection dbconn;
				dbconn=Persistence.getConnection();
				string stmt="Select company_id from company where  companyname = @company "; 
				SqlCommand cmd=new SqlCommand(stmt, dbconn);
				cmd.Parameters.Add("@company", ds_user.he_customer[0].Mandant);

				int company_id=0;
				try
				{
					company_id= (int)cmd.ExecuteScalar();
				}
				catch (Exception)
				{
					company_id=142;
				}
				finally
				{
					Persistence.returnConnection(dbconn);
				}
				Task t=new Task();

				t.AdminUserId="0";
				t.CompanyId=company_id;
				t.racf=ds_user.he_customer[0].Kunde;
				t.Message=path;
				t.Action="Create";
				t.ObjectTyp="Distribution List";

				// As in change, nothing is written to the directory in this method; the Create
				// command is stored as XML in a Task row.
				CreateDistributionListCommand cd=new CreateDistributionListCommand(dl,true,"BelvoVex",0);
				t.Data=cd.convertToXML();
				t.insert();
				

			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}

			return true;
		}

		/// <summary>
		/// Löscht eine Verteilerliste im LDAP.
		/// </summary>
		/// <param name="ds_dl">Die Quell-Verteilerliste, die gelöscht werden soll.</param>
		/// <param name="ds_user">Authentifizierungsdaten des Users, der lesen will.</param>
		/// <returns></returns>
		[WebMethod]
		public bool remove(DS_DistributionList ds_dl,DS_User ds_user)
		{
			
			try
			{
				this.hl_login.check_logon(ds_user);


				DS_DistributionList.he_DistributionListRow dlr=ds_dl.he_DistributionList[0];

				string path=String.Format("CN=\"{0}\", OU={1}, {2}",he_contact.EscapeDnValue(dlr.Name),ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD);

				// Unlike add and change, deletion acts on the directory immediately and removes
				// the group together with everything below it.
				CDOUser.deleteTree(path);	
				return true;	
	
			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Liest eine Verteilerliste aus dem LDAP.
		/// </summary>
		/// <param name="s_displayname">Der Name der gewünschten Verteilerliste.</param>
		/// <param name="ds_user">Authentifizierungsdaten des Users, der lesen will.</param>
		/// <returns>Einen ersten DataGrid in einem DataSet. Das DataSet enthält die anderen (wenn vorhanden) DataGrids.</returns>
		[WebMethod]
		public DS_DistributionList findById(string s_displayname, DS_User ds_user)
		{
			try
			{
				this.hl_login.check_logon(ds_user);


				string path=String.Format("CN=\"{0}\", OU={1}, {2}",he_contact.EscapeDnValue(s_displayname), ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD);
				
				Group dl=Common.CDOGroup.getGroupByPath(path);

				DS_DistributionList dls=new DS_DistributionList();
				
				// Builds a new DataSet holding one list row, with User and eMails child rows tied
				// to it through SetParentRow.
				DS_DistributionList.he_DistributionListRow dlr=dls.he_DistributionList.Newhe_DistributionListRow();

				dlr.Description = dl.description;
				dlr.Name = dl.displayname;
				dlr.Notes = dl.info;
				dlr.eMail = dl.email;

				dls.he_DistributionList.Addhe_DistributionListRow(dlr);

				Regex res = new Regex(@",OU=.*");
				Regex res2=new Regex(@".*CN=");

				foreach(string u in dl.members)
				{
					DS_DistributionList.UserRow ur=dls.User.NewUserRow();
					ur.SetParentRow(dlr);
					// Turns a member DN back into a display name by unescaping commas, cutting
					// from ",OU=" to the end, then dropping everything up to the last "CN=":
					// CN=Smith\, Ann,OU=K1,DC=x becomes CN=Smith, Ann and then Smith, Ann.
					ur.displayName=res2.Replace(res.Replace(u.Replace(@"\,",","),""),"");
					dls.User.AddUserRow(ur);
				}

				foreach(string u in dl.emails)
				{
					DS_DistributionList.eMailsRow ur=dls.eMails.NeweMailsRow();
					ur.SetParentRow(dlr);
					ur.eMail=u;
					dls.eMails.AddeMailsRow(ur);
				}

				bool noEdit=false;
				// With customer K1 the prefix is GRP_K1_ (7 characters); GRP_K1_ALL starts with it
				// and is marked NoEdit, while a shorter name such as Team fails the length test
				// before Substring, which would otherwise throw.
				string group_customer_=String.Format("GRP_{0}_",ds_user.he_customer[0].Kunde);

				// this group can't be edited.
				if(group_customer_.Length<=s_displayname.Length)
				{
					if (s_displayname.Substring(0, group_customer_.Length) == group_customer_)
					{
						noEdit=true;
					}
				}
				


				DS_DistributionList.he_DL_ListRow dll;
				dll=dls.he_DL_List.Newhe_DL_ListRow();
				dll.displayName=s_displayname;
				dll.NoEdit=noEdit;
				dls.he_DL_List.Addhe_DL_ListRow(dll);


				// AcceptChanges marks every row Unchanged before the DataSet is returned.
				dls.AcceptChanges();
				return dls;
			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}

		/// <summary>
		/// Such in LDAP nach Verteilerlisten.
		/// </summary>
		/// <param name="pattern">Suchstring.</param>
		/// <param name="ds_user">Authentifizierungsdaten des Users, der lesen will.</param>
		/// <returns>Eine Liste der gefundenen Verteilerlisten.</returns>
		[WebMethod]
		public DS_DistributionList find(string pattern, DS_User ds_user)
		{
			try
			{
				this.hl_login.check_logon(ds_user);

				// Search attributes come from a semicolon-separated app setting; if the setting is
				// missing, Split on null throws and the call ends in the catch below.
				string buf=ConfigurationSettings.AppSettings.Get("DistributionList_SearchAttributes");

			
				string[] attributes=buf.Split(new char[1] {  ';'});
				ArrayList attr=new ArrayList(attributes);

				// Searches only below the customer's OU and yields the matching group names as
				// strings.
				ArrayList result=Common.CDOGroup.findGroupByName("OU="+ds_user.he_customer[0].Kunde+", "+ds_user.he_mandant[0].LDAP_PFAD,pattern, attr);

				DS_DistributionList dl=new DS_DistributionList();

				string group_customer_=String.Format("GRP_{0}_",ds_user.he_customer[0].Kunde);


				foreach (string s in result)
				{
					bool noEdit=false;
					// Names with the customer's GRP_ prefix are built-in groups: the address book
					// group is left out of the result entirely, and the others are listed with
					// NoEdit set.
					if (s.StartsWith(group_customer_))
					{
						if (s == group_customer_+"ADRESSBUCH")
						{
							continue;
						}
						noEdit=true;
					}
					DS_DistributionList.he_DL_ListRow dll;
					dll=dl.he_DL_List.Newhe_DL_ListRow();
					dll.displayName=s;
					dll.NoEdit=noEdit;
					dl.he_DL_List.Addhe_DL_ListRow(dll);
				}
				
				dl.AcceptChanges();
				return dl;
			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}

		#endregion

	}
}
