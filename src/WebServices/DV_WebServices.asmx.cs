/*
 * Manages customer domain records in the he_customerdomain table through SOAP web methods, and
 * queues operator tasks for the changes it makes. Each public method first checks the caller with
 * IsAuthenticated, then opens a pooled connection and scopes its SQL to the caller's Mandant and
 * Kunde. Every status change goes through GetNewDomainStatus, which reads the stored status and
 * maps it and an action name to the next status. Add, update and delete calls then serialize a
 * Handle…Command into a Task row for later processing. Counter methods compare live domain counts
 * with the per-customer limits in he_customer, where -1 means unlimited.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Data.SqlClient;
using Common;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Text.RegularExpressions;

namespace WebServices
{
	/// <summary>
	/// Web service whose methods all follow the same pattern. An exception is reported through
	/// SendErrorMail and then rethrown to the SOAP caller, and connections obtained from
	/// Persistence are handed back through Persistence.returnConnection.
	/// </summary>
	public class DV_WebServices : WebServiceBase
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// InitializeComponent is empty, so constructing the service only runs the base class
		/// constructor and this call.
		/// </summary>
		public DV_WebServices()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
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
			// components is only ever null here because InitializeComponent assigns nothing, so
			// disposal falls straight through to the base class.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
			
		}
		#endregion
		#region Domain
		/// <summary>
		/// Inserts one new domain row for the caller and queues a creation task. Only row 0 of the
		/// dataset is read. The outcome depends on DomainType and DomainOrigin: "2nd" with origin 2
		/// and every "3rd" domain become create_domain, and "2nd" with origin 1 becomes
		/// adopt_domain. Any other combination throws before anything is written.
		/// </summary>
		[WebMethod()]
		public bool AddDomain(DS_User auth, DV_CustDomainDataset custDomain)
		{
			// A rejected caller gets false without any database access, so callers cannot tell an
			// authentication failure from other false results.
			if (!IsAuthenticated(auth))
				return false;

			SqlConnection con = null;
			try
			{
				// The connection is held for the whole method and returned in the finally block,
				// even on the early throws below.
				con = Common.Persistence.getConnection();
				string action = "";
				// check Domain
				string check = "select count(*) from he_customerdomain where DomainName=@DomainName";
				SqlCommand checkCom = new SqlCommand(check, con);
				// The duplicate check uses only DomainName, so a name already stored under any
				// Mandant or Kunde blocks the insert, not just the caller's own.
				checkCom.Parameters.Add("@DomainName", custDomain.DV_CustDomainTable[0].DomainName);
				SqlDataReader checkRead = checkCom.ExecuteReader();
				// count(*) always yields one row, so this branch fires only if the reader cannot
				// be read at all.
				if (checkRead.HasRows == false || checkRead.Read() == false)
				{
					throw new ArgumentException("error reading domain count");
				}
				int domainCount = checkRead.GetInt32(0);
				checkRead.Close();

				// For example, if "example.de" exists once for another customer, domainCount is 1
				// and the call fails with InvalidOperationException, which is mailed and rethrown.
				if(domainCount != 0)
				{
					throw new InvalidOperationException("domain " + custDomain.DV_CustDomainTable[0].DomainName + " already exists!");
				}

				// evaluate domaintype and origin for status
				if(custDomain.DV_CustDomainTable[0].DomainType == "2nd")
				{
					// Origin 2 maps to create_domain and origin 1 to adopt_domain. Any other
					// origin on a "2nd" domain is rejected.
					if (custDomain.DV_CustDomainTable[0].DomainOrigin == 2)
						action = "create_domain";
					else if(custDomain.DV_CustDomainTable[0].DomainOrigin == 1)
						action = "adopt_domain";
					else
					{
						throw new ArgumentException("error performing domain action");
					}
				}
				else if (custDomain.DV_CustDomainTable[0].DomainType == "3rd")
				{
					// Third-level domains are always treated as new creations, whatever
					// DomainOrigin holds.
					action = "create_domain";
				}
				else
				{
					// An unknown DomainType is rejected here, before the status lookup and the
					// insert, so no row is written.
					throw new ArgumentException("error performing domain action");
				}
				// get new domain status based on action

				String status = GetNewDomainStatus(0, action);
				
				// insert Domain
				String insert = "INSERT INTO he_customerdomain " +
					"(Mandant,Kunde,DomainName,DomainType,Anrede,Vorname,Nachname,Strasse,PLZ,Ort,Telefon,EMail,RegistrierungsDatum,AuftragsDatum,Status,DomainOrigin,ARecord,MXRecords) " +
					"VALUES (@Mandant,@Kunde,@DomainName,@DomainType,@Anrede,@Vorname,@Nachname,@Strasse,@PLZ,@Ort,@Telefon,@EMail,@RegistrierungsDatum,@AuftragsDatum,@Status,@Origin,@ARecord,@MXRecords)";
				// The status was computed from GetNewDomainStatus with ID 0. For create_domain and
				// adopt_domain the stored status does not affect the result, so this yields
				// "ordered" or "adopted".
				SqlCommand insertCom = new SqlCommand(insert, con);
				// Mandant and Kunde for the row come from the authenticated customer, not from the
				// submitted dataset, so a caller cannot insert a row for another customer.
				insertCom.Parameters.Add("@Mandant", auth.he_customer[0].Mandant);
				insertCom.Parameters.Add("@Kunde", auth.he_customer[0].Kunde);
				insertCom.Parameters.Add("@DomainName", custDomain.DV_CustDomainTable[0].DomainName);
				insertCom.Parameters.Add("@DomainType", custDomain.DV_CustDomainTable[0].DomainType);
				insertCom.Parameters.Add("@Anrede", custDomain.DV_CustDomainTable[0].Anrede);
				insertCom.Parameters.Add("@Vorname", custDomain.DV_CustDomainTable[0].Vorname);
				insertCom.Parameters.Add("@Nachname", custDomain.DV_CustDomainTable[0].Nachname);
				insertCom.Parameters.Add("@Strasse", custDomain.DV_CustDomainTable[0].Strasse);
				insertCom.Parameters.Add("@PLZ", custDomain.DV_CustDomainTable[0].PLZ);
				insertCom.Parameters.Add("@Ort", custDomain.DV_CustDomainTable[0].Ort);
				insertCom.Parameters.Add("@Telefon", custDomain.DV_CustDomainTable[0].Telefon);
				insertCom.Parameters.Add("@EMail", custDomain.DV_CustDomainTable[0].EMail);
				insertCom.Parameters.Add("@RegistrierungsDatum", custDomain.DV_CustDomainTable[0].RegistrierungsDatum);
				insertCom.Parameters.Add("@AuftragsDatum", custDomain.DV_CustDomainTable[0].AuftragsDatum);
				insertCom.Parameters.Add("@Status", status);
				insertCom.Parameters.Add("@Origin", custDomain.DV_CustDomainTable[0].DomainOrigin);
				// ARecord and MXRecords start empty. UpdateDomain fills them later.
				insertCom.Parameters.Add("@ARecord", string.Empty);
				insertCom.Parameters.Add("@MXRecords", string.Empty);
				insertCom.Parameters.Add("@handle1", string.Empty);
				insertCom.Parameters.Add("@handle2", string.Empty);
				insertCom.Parameters.Add("@handle3", string.Empty);
				insertCom.Parameters.Add("@handle4", string.Empty);
				// The row must exist before the task is built, because GetActDomainID below looks
				// up its new CustDomainID by name.
				insertCom.ExecuteNonQuery();

				// this is done for the opertor task
				if (action == "create_domain") 
				{
					// insert new task for WEBDOMAIN create account
					HandleCreateDomainCommand Command = new HandleCreateDomainCommand();
					Command.Action = HandleCreateDomainCommand.CreateDomainAction.CreateDomain;
					// The command takes Mandant and Kunde from the submitted dataset row, while
					// the inserted row used the values from auth.
					Command.Mandant = custDomain.DV_CustDomainTable[0].Mandant;
					Command.Customer = custDomain.DV_CustDomainTable[0].Kunde;
					// GetActDomainID opens its own connection and finds the row just inserted by
					// its unique name. It returns 0 if the lookup finds nothing.
					Command.Custdomainid = GetActDomainID(custDomain.DV_CustDomainTable[0].DomainName);
					Command.DomainName = custDomain.DV_CustDomainTable[0].DomainName;
					Command.Anrede = custDomain.DV_CustDomainTable[0].Anrede;
					Command.Vorname = custDomain.DV_CustDomainTable[0].Vorname;
					Command.Nachname = custDomain.DV_CustDomainTable[0].Nachname;
					Command.Strasse = custDomain.DV_CustDomainTable[0].Strasse;
					Command.PLZ = custDomain.DV_CustDomainTable[0].PLZ;
					Command.Ort = custDomain.DV_CustDomainTable[0].Ort;
					Command.Telefon = custDomain.DV_CustDomainTable[0].Telefon;
					Command.EMail = custDomain.DV_CustDomainTable[0].EMail;
					Command.DomainType = custDomain.DV_CustDomainTable[0].DomainType;
					Command.User = auth.he_User[0].Name;
					// The caller's user name and password are copied into the command, so they end
					// up in the serialized XML stored in the task's Data field.
					Command.Password = auth.he_User[0].Password;
					
					// The create task leaves Status at whatever Task sets by default. The adopt
					// branch below sets "Prepared" explicitly.
					Task Job = new Task();
					Job.Action      = "Create";
					Job.ObjectTyp   = "CreateDomain";
					Job.racf        = auth.he_User[0].Name;
					Job.AdminUserId = "-1";
					Job.CompanyId   = -1;
					// convertToXML serializes the filled command, and that is the payload the task
					// carries.
					Job.Data        = Command.convertToXML();
					Job.Message     = string.Empty;
					// Once the task row is written the call returns true. The finally block still
					// returns the connection.
					Job.insert();

					return true;
				}	
				// this is done for the operator task
				else if (action == "adopt_domain" && status == "adopted")
				{
					// insert new task for WEBDOMAIN adopted
					HandleAdoptDomainCommand Command = new HandleAdoptDomainCommand();
					// Entered for adopt_domain. status is always "adopted" here, because
					// GetNewDomainStatus maps adopt_domain to that value.
					Command.Action = HandleAdoptDomainCommand.AdoptDomainAction.AdoptDomain;
					Command.DomainName = custDomain.DV_CustDomainTable[0].DomainName;
					Command.Mandant = custDomain.DV_CustDomainTable[0].Mandant;
					Command.Customer = custDomain.DV_CustDomainTable[0].Kunde;
					Command.Custdomainid = GetActDomainID(custDomain.DV_CustDomainTable[0].DomainName);
					Command.DomainName = custDomain.DV_CustDomainTable[0].DomainName;
					Command.Anrede = custDomain.DV_CustDomainTable[0].Anrede;
					Command.Vorname = custDomain.DV_CustDomainTable[0].Vorname;
					Command.Nachname = custDomain.DV_CustDomainTable[0].Nachname;
					Command.Strasse = custDomain.DV_CustDomainTable[0].Strasse;
					Command.PLZ = custDomain.DV_CustDomainTable[0].PLZ;
					Command.Ort = custDomain.DV_CustDomainTable[0].Ort;
					Command.Telefon = custDomain.DV_CustDomainTable[0].Telefon;
					Command.EMail = custDomain.DV_CustDomainTable[0].EMail;
					Command.DomainType = custDomain.DV_CustDomainTable[0].DomainType;
					Command.User = auth.he_User[0].Name;
					Command.Password = auth.he_User[0].Password;

					// The adopt task uses the same Action and ObjectTyp as the create task. It
					// differs only in carrying a HandleAdoptDomainCommand and the status
					// "Prepared".
					Task task = new Task();
					task.Action      = "Create";
					task.ObjectTyp   = "CreateDomain";
					task.racf        = auth.he_User[0].Name;
					task.AdminUserId = "-1";
					task.Status      = "Prepared";
					task.CompanyId   = -1;
					task.Data        = Command.convertToXML();
					task.Message     = string.Empty;
					task.insert();
					
					return true;
				}
			}
			catch (Exception e)
			{
				// Any failure, including the validation exceptions thrown above, is reported
				// through SendErrorMail and then rethrown. The caller sees the exception, not a
				// false result.
				SendErrorMail(this, e);
				throw e;
			}
			finally
			{
				Persistence.returnConnection(con);
			}

			return true;
		}

		/// <summary>
		/// Returns the CustDomainID of the first row whose DOMAINNAME matches, or 0 when there is
		/// none. The lookup is not limited to a Mandant or Kunde. It relies on AddDomain keeping
		/// names unique across the table.
		/// </summary>
		private int GetActDomainID(string custDomainName)
		{
			SqlConnection con = Common.Persistence.getConnection();
			int actDomainId = 0;
			try
			{
				// get act value from db
				string query = "SELECT CUSTDOMAINID from he_customerdomain WHERE DOMAINNAME=@CustDomainName";
				SqlCommand command = new SqlCommand(query, con);
				command.Parameters.Add("@CustDomainName", custDomainName);

				SqlDataReader dataReader = command.ExecuteReader();

				// An unknown name yields 0 rather than an exception, so callers get 0 as the ID in
				// their task data.
				if (dataReader.HasRows == false || dataReader.Read() == false)
				{
					actDomainId = 0;
				}
				else
				{
					// GetInt32 requires CUSTDOMAINID to be an int column. Any other type makes the
					// read throw, and that exception is mailed and rethrown.
					actDomainId = dataReader.GetInt32(0);
				}
				dataReader.Close();
			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
			finally
			{
				Common.Persistence.returnConnection(con);
			}

			return actDomainId;
		}

		/// <summary>
		/// Sets the A record and MX records of one of the caller's domains, moves its status
		/// through change_domain_address, and queues a ModifyDomainDom task. For example, stored
		/// status "active" becomes "dom_changed", and "adr_changed" becomes "changed".
		/// </summary>
		[WebMethod()]
		public bool UpdateDomain(DS_User auth, int custDomainID, string aRecord, string mxRecords)
		{
			if (!IsAuthenticated(auth))
				return false;

			try
			{
			
				string action = "change_domain_address";
				// get new domain status based on action

				String status = GetNewDomainStatus(custDomainID, action);

				// update Domain
				SqlConnection con = Common.Persistence.getConnection();
				// The WHERE clause includes Mandant and Kunde, so an ID belonging to another
				// customer updates no row.
				string update = "UPDATE he_customerdomain SET ARecord=@ARecord,MXRecords=@MXRecords,Status=@Status where CustDomainID=@CustDomainID and Mandant=@Mandant and Kunde=@Kunde";
				SqlCommand updateCom = new SqlCommand(update, con);
				updateCom.Parameters.Add("@ARecord", aRecord);
				updateCom.Parameters.Add("@MXRecords", mxRecords);
				updateCom.Parameters.Add("@Status", status);
				updateCom.Parameters.Add("@CustDomainID", custDomainID);
				updateCom.Parameters.Add("@Mandant", auth.he_customer[0].Mandant);
				updateCom.Parameters.Add("@Kunde", auth.he_customer[0].Kunde);
				updateCom.ExecuteNonQuery();
				// The connection is returned here, before GetDomainByID, which opens its own.
				Persistence.returnConnection(con);

				// The task data is taken from the freshly reloaded row. If the ID does not belong
				// to the caller, GetDomainByID finds no row, throws, and the exception is mailed
				// and rethrown, so no task is queued.
				DV_CustDomainDataset custDataSet = this.GetDomainByID(auth, custDomainID);
				// insert new task for WEBDOMAIN domain change 
				HandleModifyDomainCommand Command = new HandleModifyDomainCommand();
				Command.Action = HandleModifyDomainCommand.ModifyDomainAction.ModifyDomain;
				Command.Mandant = custDataSet.DV_CustDomainTable[0].Mandant;
				Command.Custdomainid = custDataSet.DV_CustDomainTable[0].CustDomainID;
				Command.Customer = custDataSet.DV_CustDomainTable[0].Kunde;
				Command.User = auth.he_User[0].Name;
				Command.Password = auth.he_User[0].Password;
				Command.DomainName = custDataSet.DV_CustDomainTable[0].DomainName;
				Command.Anrede = custDataSet.DV_CustDomainTable[0].Anrede;
				Command.Vorname = custDataSet.DV_CustDomainTable[0].Vorname;
				Command.Nachname = custDataSet.DV_CustDomainTable[0].Nachname;
				Command.Strasse = custDataSet.DV_CustDomainTable[0].Strasse;
				Command.PLZ = custDataSet.DV_CustDomainTable[0].PLZ;
				Command.Ort = custDataSet.DV_CustDomainTable[0].Ort;
				Command.Telefon = custDataSet.DV_CustDomainTable[0].Telefon;
				Command.EMail = custDataSet.DV_CustDomainTable[0].EMail;
				Command.DomainType = custDataSet.DV_CustDomainTable[0].DomainType;
				// The record values come from the method parameters rather than the reloaded row.
				// After the update above, both hold the same values.
				Command.ARecord = aRecord;
				Command.MXRecord = mxRecords;

				Task Job = new Task();
				Job.Action = "Create";
				// ModifyDomainDom separates this record change from the ModifyDomainAdr task
				// queued by UpdateDomainAddress.
				Job.ObjectTyp = "ModifyDomainDom";
				Job.racf = auth.he_User[0].Name;
				Job.AdminUserId = "-1";
				Job.CompanyId = -1;
				Job.Data = Command.convertToXML();
				Job.Message = string.Empty;
				Job.insert();

				return true;
			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}
		/// <summary>
		/// Overwrites the holder and type fields of one of the caller's domains, moves its status
		/// through change_domain_data, and queues a ModifyDomainAdr task. For example, "active"
		/// becomes "adr_changed", and "dom_changed" becomes "changed".
		/// </summary>
		[WebMethod()]
		public bool UpdateDomainAddress(DS_User auth, DV_CustDomainDataset custDomain)
		{
			if (!IsAuthenticated(auth))
				return false;

			SqlConnection con = null;
			try
			{
				
				string action = "change_domain_data";
				// get new domain status based on action

				String status = GetNewDomainStatus(custDomain.DV_CustDomainTable[0].CustDomainID, action);

				// update Domain
				con = Common.Persistence.getConnection();
				// AuftragsDatum, ARecord and MXRecords are not in the SET list, so they keep their
				// stored values. DomainName can change here.
				string update = "UPDATE he_customerdomain SET DomainName=@DomainName,DomainType=@DomainType,Anrede=@Anrede,Vorname=@Vorname,Nachname=@Nachname,Strasse=@Strasse,PLZ=@PLZ,Ort=@Ort,Telefon=@Telefon,EMail=@EMail,RegistrierungsDatum=@RegistrierungsDatum,Status=@Status,DomainOrigin=@Origin where CustDomainID=@CustDomainID and Mandant=@Mandant and Kunde=@Kunde";
				SqlCommand updateCom = new SqlCommand(update, con);
				updateCom.Parameters.Add("@DomainName", custDomain.DV_CustDomainTable[0].DomainName);
				updateCom.Parameters.Add("@DomainType", custDomain.DV_CustDomainTable[0].DomainType);
				updateCom.Parameters.Add("@Anrede", custDomain.DV_CustDomainTable[0].Anrede);
				updateCom.Parameters.Add("@Vorname", custDomain.DV_CustDomainTable[0].Vorname);
				updateCom.Parameters.Add("@Nachname", custDomain.DV_CustDomainTable[0].Nachname);
				updateCom.Parameters.Add("@Strasse", custDomain.DV_CustDomainTable[0].Strasse);
				updateCom.Parameters.Add("@PLZ", custDomain.DV_CustDomainTable[0].PLZ);
				updateCom.Parameters.Add("@Ort", custDomain.DV_CustDomainTable[0].Ort);
				updateCom.Parameters.Add("@Telefon", custDomain.DV_CustDomainTable[0].Telefon);
				updateCom.Parameters.Add("@EMail", custDomain.DV_CustDomainTable[0].EMail);
				updateCom.Parameters.Add("@RegistrierungsDatum", custDomain.DV_CustDomainTable[0].RegistrierungsDatum);
				updateCom.Parameters.Add("@Status", status);
				updateCom.Parameters.Add("@Origin", custDomain.DV_CustDomainTable[0].DomainOrigin);
				updateCom.Parameters.Add("@CustDomainID", custDomain.DV_CustDomainTable[0].CustDomainID);
				updateCom.Parameters.Add("@Mandant", auth.he_customer[0].Mandant);
				updateCom.Parameters.Add("@Kunde", auth.he_customer[0].Kunde);
				// no row: the domain is not the caller's, no task for it
				if (updateCom.ExecuteNonQuery() == 0)
					return false;

				// insert new task for operator CREATE DOMAIN (WEBDOMAIN) domain data change
				HandleModifyAdrDomainCommand Command = new HandleModifyAdrDomainCommand();
				Command.Action = HandleModifyAdrDomainCommand.ModifyAdrDomainAction.ModifyAdrDomain;
				Command.Mandant = custDomain.DV_CustDomainTable[0].Mandant;
				Command.Customer = custDomain.DV_CustDomainTable[0].Kunde;
				// The ID is looked up by the DomainName just written, so a renamed domain is found
				// under its new name.
				Command.Custdomainid = GetActDomainID(custDomain.DV_CustDomainTable[0].DomainName);
				Command.DomainName = custDomain.DV_CustDomainTable[0].DomainName;
				Command.Anrede = custDomain.DV_CustDomainTable[0].Anrede;
				Command.Vorname = custDomain.DV_CustDomainTable[0].Vorname;
				Command.Nachname = custDomain.DV_CustDomainTable[0].Nachname;
				Command.Strasse = custDomain.DV_CustDomainTable[0].Strasse;
				Command.PLZ = custDomain.DV_CustDomainTable[0].PLZ;
				Command.Ort = custDomain.DV_CustDomainTable[0].Ort;
				Command.Telefon = custDomain.DV_CustDomainTable[0].Telefon;
				Command.EMail = custDomain.DV_CustDomainTable[0].EMail;
				Command.DomainType = custDomain.DV_CustDomainTable[0].DomainType;
				Command.User = auth.he_User[0].Name;
				Command.Password = auth.he_User[0].Password;

				Task Job = new Task();
				Job.Action = "Create";
				Job.ObjectTyp = "ModifyDomainAdr";
				Job.racf = auth.he_User[0].Name;
				Job.AdminUserId = "-1";
				Job.CompanyId = -1;
				Job.Data = Command.convertToXML();
				Job.Message = string.Empty;
				Job.insert();

				return true;
			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
			finally
			{
				// The connection is returned on every path, including the early return of false
				// when no row was updated.
				Persistence.returnConnection(con);
			}
		}
		/// <summary>
		/// Marks one of the caller's domains as killed, if it is active, and then either deletes
		/// the row or queues two delete tasks. The decision uses the status read back after the
		/// update.
		/// </summary>
		[WebMethod()]
		public bool DeleteDomain(DS_User auth, int custDomainID)
		{
			if (!IsAuthenticated(auth))
				return false;

			try
			{
				// get action and decide how to continue
				string action = "kill_domain";
				// get new domain status based on action

				String status = GetNewDomainStatus(custDomainID, action);

				// set domainstatus to killed
				SqlConnection con = Common.Persistence.getConnection();
				// kill_domain maps "active" to "killed" and leaves every other status unchanged.
				// For example, a "changed" domain keeps "changed".
				string update = "UPDATE he_customerdomain SET Status=@Status where CustDomainID=@CustDomainID and Mandant=@Mandant and Kunde=@Kunde";
				SqlCommand updateCom = new SqlCommand(update, con);
				updateCom.Parameters.Add("@Status", status);
				updateCom.Parameters.Add("@CustDomainID", custDomainID);
				updateCom.Parameters.Add("@Mandant", auth.he_customer[0].Mandant);
				updateCom.Parameters.Add("@Kunde", auth.he_customer[0].Kunde);
				updateCom.ExecuteNonQuery();
				Persistence.returnConnection(con);

				// Reloading after the update means the status tested below is the one just
				// written. If the ID does not belong to the caller, no row is found and the call
				// throws.
				DV_CustDomainDataset custDataSet = this.GetDomainByID(auth, custDomainID);

				// simple delete of domain if its status is mx_active
				if (custDataSet.DV_CustDomainTable[0].Status == "mx_active")
				{
					// kill_domain never produces "mx_active", so this branch runs only when that
					// status was already stored. Such a row is deleted directly and no task is
					// queued.
					con = Common.Persistence.getConnection();
					updateCom = new SqlCommand("DELETE FROM he_customerdomain WHERE CustDomainId = @CustDomainId AND Mandant = @Mandant AND Kunde = @Kunde", con);
					updateCom.Parameters.Add("@CustDomainId", custDomainID);
					updateCom.Parameters.Add("@Mandant", auth.he_customer[0].Mandant);
					updateCom.Parameters.Add("@Kunde", auth.he_customer[0].Kunde);
					updateCom.ExecuteNonQuery();
					Persistence.returnConnection(con);
					return true;
				}

				// first: for the WEBDOMAIN the domain delete must be performed
				
				HandleDeleteDomainCommand Command = new HandleDeleteDomainCommand();
				// The first task carries the DeleteDomain action. Both tasks share the same
				// ObjectTyp and are told apart only by the Action inside their serialized command.
				Command.Action = HandleDeleteDomainCommand.DeleteDomainAction.DeleteDomain;
				Command.Mandant = custDataSet.DV_CustDomainTable[0].Mandant;
				Command.Customer = custDataSet.DV_CustDomainTable[0].Kunde;
				Command.Custdomainid = custDomainID;
				Command.DomainName = custDataSet.DV_CustDomainTable[0].DomainName;
				Command.Anrede = custDataSet.DV_CustDomainTable[0].Anrede;
				Command.Vorname = custDataSet.DV_CustDomainTable[0].Vorname;
				Command.Nachname = custDataSet.DV_CustDomainTable[0].Nachname;
				Command.Strasse = custDataSet.DV_CustDomainTable[0].Strasse;
				Command.PLZ = custDataSet.DV_CustDomainTable[0].PLZ;
				Command.Ort = custDataSet.DV_CustDomainTable[0].Ort;
				Command.Telefon = custDataSet.DV_CustDomainTable[0].Telefon;
				Command.EMail = custDataSet.DV_CustDomainTable[0].EMail;
				Command.DomainType = custDataSet.DV_CustDomainTable[0].DomainType;
				Command.User = auth.he_User[0].Name;
				Command.Password = auth.he_User[0].Password;

				Task Job = new Task();
				Job.Action = "Create";
				// Both delete tasks are written with status "Prepared".
				Job.Status = "Prepared";
				Job.ObjectTyp = "DeleteDomain";
				Job.racf = auth.he_User[0].Name;
				Job.AdminUserId = "-1";
				Job.CompanyId = -1;
				Job.Data = Command.convertToXML();
				Job.Message = string.Empty;
				Job.insert();

				// second: for the CREATE DOMAIN (WEBDOMAIN) the secod subtask to remove must be performed
				Command = new HandleDeleteDomainCommand();
				// The second task reuses the command variable but gets a new instance with the
				// DeleteAddress action. It is inserted after the first, so the first task row is
				// written first.
				Command.Action = HandleDeleteDomainCommand.DeleteDomainAction.DeleteAddress;
				Command.Mandant = custDataSet.DV_CustDomainTable[0].Mandant;
				Command.Customer = custDataSet.DV_CustDomainTable[0].Kunde;
				Command.Custdomainid = custDomainID;
				Command.DomainName = custDataSet.DV_CustDomainTable[0].DomainName;
				Command.Anrede = custDataSet.DV_CustDomainTable[0].Anrede;
				Command.Vorname = custDataSet.DV_CustDomainTable[0].Vorname;
				Command.Nachname = custDataSet.DV_CustDomainTable[0].Nachname;
				Command.Strasse = custDataSet.DV_CustDomainTable[0].Strasse;
				Command.PLZ = custDataSet.DV_CustDomainTable[0].PLZ;
				Command.Ort = custDataSet.DV_CustDomainTable[0].Ort;
				Command.Telefon = custDataSet.DV_CustDomainTable[0].Telefon;
				Command.EMail = custDataSet.DV_CustDomainTable[0].EMail;
				Command.DomainType = custDataSet.DV_CustDomainTable[0].DomainType;
				Command.User = auth.he_User[0].Name;
				Command.Password = auth.he_User[0].Password;

				Job = new Task();
				Job.Action = "Create";
				Job.Status = "Prepared";
				Job.ObjectTyp = "DeleteDomain";
				Job.racf = auth.he_User[0].Name;
				Job.AdminUserId = "-1";
				Job.CompanyId = -1;
				Job.Data = Command.convertToXML();
				Job.Message = string.Empty;
				Job.insert();

				return true;
			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}
		
		/// <summary>
		/// Returns every domain row of the caller except those with status "inactive", so killed
		/// and changed domains are included.
		/// </summary>
		[WebMethod()]
		public DV_CustDomainDataset GetAllDomains(DS_User auth)
		{
			if (!IsAuthenticated(auth))
				return null;

			SqlConnection con = Common.Persistence.getConnection();
			DV_CustDomainDataset custDataSet = new DV_CustDomainDataset();
			try
			{
				// read domains from DB
				string selectCount = "select * from he_customerdomain where Mandant=@Mandator and Kunde=@Customer and Status<>@Status ";
				SqlCommand command = new SqlCommand(selectCount, con);
				command.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				command.Parameters.Add("@Customer", auth.he_customer[0].Kunde);
				// Only the exact status "inactive" is excluded, which is the terminal status that
				// confirm_kill_domain and cancel_activate_domain lead to.
				command.Parameters.Add("@Status", "inactive");
				SqlDataAdapter adapter = new SqlDataAdapter(command);
				// select * fills the typed table by column name, so the table's columns must match
				// the he_customerdomain columns.
				adapter.Fill(custDataSet.DV_CustDomainTable);

			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);
				throw ex;
			}
			finally
			{
				Common.Persistence.returnConnection(con);
			}
			
			return custDataSet;
		}

		/// <summary>
		/// Same filter as GetAllDomains, plus a condition on the DomainOrigin column.
		/// </summary>
		[WebMethod()]
		public DV_CustDomainDataset GetSubdomains(DS_User auth, int parentDomainID)
		{
			if (!IsAuthenticated(auth))
				return null;

			SqlConnection con = Common.Persistence.getConnection();
			DV_CustDomainDataset custDataSet = new DV_CustDomainDataset();
			try
			{
				// read domains from DB
				string selectCount = "select * from he_customerdomain where Mandant=@Mandator and Kunde=@Customer and Status<>@Status and DomainOrigin=@Parent";
				SqlCommand command = new SqlCommand(selectCount, con);
				command.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				command.Parameters.Add("@Customer", auth.he_customer[0].Kunde);
				command.Parameters.Add("@Status", "inactive");
				// parentDomainID is compared with DomainOrigin, the same column AddDomain fills
				// with 1 or 2 for "2nd" domains.
				command.Parameters.Add("@Parent", parentDomainID);
				SqlDataAdapter adapter = new SqlDataAdapter(command);
				adapter.Fill(custDataSet.DV_CustDomainTable);

			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);
				throw ex;
			}
			finally
			{
				Common.Persistence.returnConnection(con);
			}
			
			return custDataSet;
		}

		/// <summary>
		/// Loads exactly one domain of the caller into a new typed dataset. UpdateDomain and
		/// DeleteDomain also use it to reload a row before building task data.
		/// </summary>
		[WebMethod()]
		public DV_CustDomainDataset GetDomainByID(DS_User auth, int custDomainID)
		{
			if (!IsAuthenticated(auth))
				return null;

			SqlConnection conn = null;
			try
			{
				DV_CustDomainDataset custDataSet = new DV_CustDomainDataset();
				conn = Persistence.getConnection();
				string query = "SELECT CustDomainID,Mandant,Kunde,DomainName,DomainType,Anrede,Vorname,Nachname,Strasse,PLZ,Ort,Telefon,EMail,RegistrierungsDatum,AuftragsDatum,Status,DomainOrigin,ARecord,MXRecords,handle1,handle2,handle3,handle4 FROM he_customerdomain WHERE CUSTDOMAINID=@CustDomainID AND MANDANT=@Mandant AND KUNDE=@Kunde";
				SqlCommand com = new SqlCommand(query, conn);
				com.Parameters.Add("@CustDomainID", custDomainID);
				com.Parameters.Add("@Mandant", auth.he_customer[0].Mandant);
				com.Parameters.Add("@Kunde", auth.he_customer[0].Kunde);
				SqlDataAdapter adap = new SqlDataAdapter(com);
				DataSet ds = new DataSet();
				// The untyped DataSet receives whatever columns the SELECT returns. The loop below
				// copies them by name.
				adap.Fill(ds);

				// A fresh typed row is filled column by column from the first result row. Each
				// selected column name must exist in DV_CustDomainTable.
				DV_CustDomainDataset.DV_CustDomainTableRow storerow = custDataSet.DV_CustDomainTable.NewDV_CustDomainTableRow();
				foreach (System.Data.DataColumn col in ds.Tables[0].Columns)
				{
					// Rows[0] throws when no row matched, for example for another customer's ID,
					// so a missing domain surfaces as an exception rather than an empty dataset.
					storerow[col.ColumnName] = ds.Tables[0].Rows[0][col.ColumnName];
				}

				// The returned dataset always holds exactly one row.
				custDataSet.DV_CustDomainTable.AddDV_CustDomainTableRow(storerow);

				return custDataSet;
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);
				throw ex;
			}
			finally
			{
				Persistence.returnConnection(conn);
			}
		}

		/// <summary>
		/// Counts the caller's non-inactive "2nd" domains by origin: origin 2 as created, origin 1
		/// as adopted. "3rd" domains and other origins are not counted.
		/// </summary>
		[WebMethod()]
		public bool GetExistingDomainCounters(DS_User auth, out int existingCreatedDomainCount, out int existingAdoptedDomainCount, out int existingTotalDomainCount)
		{
			// Out parameters must be assigned before the authentication check can return false, so
			// a rejected caller receives zeros.
			existingCreatedDomainCount = 0;
			existingAdoptedDomainCount = 0;
			existingTotalDomainCount = 0;

			if (!IsAuthenticated(auth))
				return false;

			SqlConnection con = Common.Persistence.getConnection();
			int domainCountCreated = 0;
			int domainCountAdopted = 0;

			try
			{
				// Domain Created
				string selectCount = "select count(*) from he_customerdomain where Mandant=@Mandator and Kunde=@Customer and DomainType=@DomainType and DomainOrigin=@DomainOrigin and Status<>@Status ";
				// The same SQL text is used twice, with the origin parameter changed between the
				// two queries.
				SqlCommand command = new SqlCommand(selectCount, con);
				command.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				command.Parameters.Add("@Customer", auth.he_customer[0].Kunde);
				command.Parameters.Add("@DomainType", "2nd");
				// The byte cast passes DomainOrigin as a tinyint-typed parameter. The second query
				// uses 1 instead of 2.
				command.Parameters.Add("@DomainOrigin", (byte)2);
				command.Parameters.Add("@Status", "inactive");
				SqlDataReader checkRead = command.ExecuteReader();
				if (checkRead.HasRows == false || checkRead.Read() == false)
				{
					throw new ArgumentException("error reading domain count for existing created Domains");
				}
				domainCountCreated = checkRead.GetInt32(0);
				checkRead.Close();

				// Domain Adopted
				command = new SqlCommand(selectCount, con);
				// A new command is built for the second query, because a parameter cannot be added
				// twice to the same command.
				command.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				command.Parameters.Add("@Customer", auth.he_customer[0].Kunde);
				command.Parameters.Add("@DomainType", "2nd");
				command.Parameters.Add("@DomainOrigin", (byte)1);
				command.Parameters.Add("@Status", "inactive");
				checkRead = command.ExecuteReader();
				if (checkRead.HasRows == false || checkRead.Read() == false)
				{
					throw new ArgumentException("error reading domain count for existing adopted Domains");
				}
				domainCountAdopted = checkRead.GetInt32(0);
				checkRead.Close();
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);
				throw ex;
			}
			finally
			{
				Common.Persistence.returnConnection(con);
			}
			
			existingCreatedDomainCount = domainCountCreated;
			existingAdoptedDomainCount = domainCountAdopted;
			// The total is a plain sum. For example, 3 created and 1 adopted give 4.
			existingTotalDomainCount = domainCountCreated + domainCountAdopted;

			// return existing counters
			return true;
		}

		/// <summary>
		/// Computes how many more created and adopted domains the caller may have: the limit from
		/// he_customer minus the current non-inactive count. The result is never negative. -1
		/// signals an unlimited limit and also forces the total to -1.
		/// </summary>
		[WebMethod()]
		public bool GetFreeDomainCounters(DS_User auth, out int freeCreatedDomainCount, out int freeAdoptedDomainCount, out int freeTotalDomainCount)
		{
			freeCreatedDomainCount = 0;
			freeAdoptedDomainCount = 0;
			freeTotalDomainCount = 0;

			if (!IsAuthenticated(auth))
				return false;

			SqlConnection con = Common.Persistence.getConnection();
			int domainCountCreated = 0;
			int maxDomainCountCreated = 0;
			int domainCountAdopted = 0;
			int maxDomainCountAdopted = 0;
			try
			{
				// calc free domain counts CREATED
				// read domain count from DB
				string selectCount = "select count(*) from he_customerdomain where Mandant=@Mandator and Kunde=@Customer and DomainType=@DomainType and DomainOrigin=@DomainOrigin and Status<>@Status ";
				// This counts with the same filter as GetExistingDomainCounters, so free plus
				// existing equals the limit whenever the count is within it.
				SqlCommand command = new SqlCommand(selectCount, con);
				command.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				command.Parameters.Add("@Customer", auth.he_customer[0].Kunde);
				command.Parameters.Add("@DomainType", "2nd");
				command.Parameters.Add("@DomainOrigin", (byte)2);
				command.Parameters.Add("@Status", "inactive");
				SqlDataReader checkRead = command.ExecuteReader();
				if (checkRead.HasRows == false || checkRead.Read() == false)
				{
					throw new ArgumentException("error reading domain count for free created domains");
				}
				domainCountCreated = checkRead.GetInt32(0);
				checkRead.Close();

				// read customer setting for max created domains from DB
				selectCount = "select MAX_DOMAINS_NEW from he_customer where Mandant=@Mandator and Kunde=@Customer";
				// The same connection runs this query after the previous reader has been closed,
				// since only one open reader per connection is used here.
				command = new SqlCommand(selectCount, con);
				command.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				command.Parameters.Add("@Customer", auth.he_customer[0].Kunde);
				checkRead = command.ExecuteReader();
				if (checkRead.HasRows == false || checkRead.Read() == false)
				{
					throw new ArgumentException("error reading customer data for free created domains");
				}
				// Worked example: a limit of 5 and a count of 3 give 2 free. A count of 7 exceeds
				// the limit and gives 0 rather than -2. A limit of -1 would first give 0, because
				// any count exceeds -1, and is then overridden to -1 below.
				maxDomainCountCreated = checkRead.GetInt32(0);
				if (domainCountCreated > maxDomainCountCreated)
					domainCountCreated = 0;
				else
					domainCountCreated = maxDomainCountCreated - domainCountCreated;
				// if the amount is -1 then unlimited domains are allowed 
				if (maxDomainCountCreated == -1)
					domainCountCreated = -1;
				// The reader is closed only after the limit value has been used, and before the
				// next command runs.
				checkRead.Close();

				// calc free domain counts ADOPTED
				domainCountAdopted = 0;
				// read domain count from DB
				selectCount = "select count(*) from he_customerdomain where Mandant=@Mandator and Kunde=@Customer and DomainType=@DomainType and DomainOrigin=@DomainOrigin and Status <> @Status ";
				// The adopted side repeats the created logic with origin 1 and the
				// MAX_DOMAINS_ADOPT limit.
				command = new SqlCommand(selectCount, con);
				command.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				command.Parameters.Add("@Customer", auth.he_customer[0].Kunde);
				command.Parameters.Add("@DomainType", "2nd");
				command.Parameters.Add("@DomainOrigin", (byte)1);
				command.Parameters.Add("@Status", "inactive");
				checkRead = command.ExecuteReader();
				if (checkRead.HasRows == false || checkRead.Read() == false)
				{
					throw new ArgumentException("error reading domain count for free adopted domains");
				}
				domainCountAdopted = checkRead.GetInt32(0);
				checkRead.Close();

				// read customer setting for max adopted domains from DB
				selectCount = "select MAX_DOMAINS_ADOPT from he_customer where Mandant=@Mandator and Kunde=@Customer";
				command = new SqlCommand(selectCount, con);
				command.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				command.Parameters.Add("@Customer", auth.he_customer[0].Kunde);
				checkRead = command.ExecuteReader();
				if (checkRead.HasRows == false || checkRead.Read() == false)
				{
					throw new ArgumentException("error reading customer data for free adopted domains");
				}
				maxDomainCountAdopted = checkRead.GetInt32(0);
				// Same clamping as above. For example, a limit of 2 and a count of 2 give 0 free.
				if (domainCountAdopted > maxDomainCountAdopted)
					domainCountAdopted = 0;
				else
					domainCountAdopted = maxDomainCountAdopted - domainCountAdopted;
				// if the amount is -1 then unlimited domains are allowed 
				if (maxDomainCountAdopted == -1)
					domainCountAdopted = -1;
				// if the amount is -1 then unlimited domains are allowed 
				freeTotalDomainCount = domainCountCreated + domainCountAdopted;
				// Any unlimited side makes the total unlimited. For example, created 2 and adopted
				// -1 give -1, not 1.
				if (domainCountCreated == -1)
					freeTotalDomainCount = -1;
				if (domainCountAdopted == -1)
					freeTotalDomainCount = -1;
				checkRead.Close();
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);
				throw ex;
			}
			finally
			{
				Common.Persistence.returnConnection(con);
			}

			// The per-type results are copied to the out parameters only after success.
			// freeTotalDomainCount was already set inside the try block.
			freeCreatedDomainCount = domainCountCreated;
			freeAdoptedDomainCount = domainCountAdopted;
			
			// return free counters
			return true;
		}
		
		/// <summary>
		/// Returns the caller's raw created and adopted limits from he_customer, plus their total.
		/// -1 on either side marks the total as unlimited.
		/// </summary>
		[WebMethod()]
		public bool GetMaxDomainCounters(DS_User auth, out int maxCreatedDomainCount, out int maxAdoptedDomainCount, out int maxTotalDomainCount)
		{
			maxCreatedDomainCount = 0;
			maxAdoptedDomainCount = 0;
			maxTotalDomainCount = 0;

			if (!IsAuthenticated(auth))
				return false;

			SqlConnection con = Common.Persistence.getConnection();
			int maxDomainCountCreated = 0;
			int maxDomainCountAdopted = 0;
			try
			{
				// read customer setting for max created domains from DB
				string selectCount = "select MAX_DOMAINS_NEW from he_customer where Mandant=@Mandator and Kunde=@Customer";
				SqlCommand command = new SqlCommand(selectCount, con);
				command.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				command.Parameters.Add("@Customer", auth.he_customer[0].Kunde);
				SqlDataReader checkRead = command.ExecuteReader();
				if (checkRead.HasRows == false || checkRead.Read() == false)
				{
					throw new ArgumentException("error reading customer data for max new domains");
				}
				maxDomainCountCreated = checkRead.GetInt32(0);
				checkRead.Close();

				// read customer setting for max adopted domains from DB
				selectCount = "select MAX_DOMAINS_ADOPT from he_customer where Mandant=@Mandator and Kunde=@Customer";
				command = new SqlCommand(selectCount, con);
				command.Parameters.Add("@Mandator", auth.he_customer[0].Mandant);
				command.Parameters.Add("@Customer", auth.he_customer[0].Kunde);
				checkRead = command.ExecuteReader();
				if (checkRead.HasRows == false || checkRead.Read() == false)
				{
					throw new ArgumentException("error reading customer data for free adopted domains");
				}
				maxDomainCountAdopted = checkRead.GetInt32(0);
				checkRead.Close();

				// For example, limits 3 and 4 give a total of 7. Limits -1 and 4 would sum to 3,
				// so the checks below replace the total with -1.
				maxTotalDomainCount = maxDomainCountCreated + maxDomainCountAdopted;
				// if the amount is -1 then unlimited domains are allowed 
				if (maxDomainCountCreated == -1)
					maxTotalDomainCount = -1;
				if (maxDomainCountAdopted == -1)
					maxTotalDomainCount = -1;
			}
			catch (Exception ex)
			{
				SendErrorMail(this, ex);
				throw ex;
			}
			finally
			{
				Common.Persistence.returnConnection(con);
			}

			maxCreatedDomainCount = maxDomainCountCreated;
			maxAdoptedDomainCount = maxDomainCountAdopted;
			
			// return max counters
			return true;
		}

		/// <summary>
		/// Maps the stored status of a domain and an action name to the status that should be
		/// stored next. Actions that do not apply to the current status keep it unchanged. An
		/// unknown action returns the empty string.
		/// </summary>
		private string GetNewDomainStatus(int custDomainID, string action)
		{
			string newStatus = string.Empty;
			string actStatus = string.Empty; 
			try
			{
				// The stored status is read even for create_domain and adopt_domain, which ignore
				// it. AddDomain passes ID 0, so that lookup normally finds no row and returns
				// empty.
				actStatus = GetActDomainStatus(custDomainID);

				switch (action)
				{

					// create_domain and adopt_domain are the only actions that set a status
					// unconditionally.
					case ("create_domain"):
						// domain is created for 1st time
						newStatus = "ordered";
						break;
					case ("adopt_domain"):
						// domain is created for 1st time
						newStatus = "adopted";
						break;
					// Activation, or its cancellation, applies only to "ordered" or "adopted"
					// domains. For example, an "ordered" domain becomes "active", or "inactive" if
					// the activation is cancelled.
					case ("activate_domain"):
						// domain to be activated
						if (actStatus == "ordered" || actStatus == "adopted")
							newStatus = "active";
						else
							newStatus = actStatus;
						break;
					case ("cancel_activate_domain"):
						// domain activation canceled
						if (actStatus == "ordered" || actStatus == "adopted")
							newStatus = "inactive";
						else
							newStatus = actStatus;
						break;
					// The kill cycle: "active" becomes "killed" through kill_domain. From
					// "killed", confirm_kill_domain leads to "inactive" and cancel_kill_domain
					// back to "active".
					case ("kill_domain"):
						// domain to be deleted
						if (actStatus == "active")
							newStatus = "killed";
						else
							newStatus = actStatus;
						break;
					case ("confirm_kill_domain"):
						// domain kill acknowledged 
						if (actStatus == "killed")
							newStatus = "inactive";
						else
							newStatus = actStatus;
						break;
					case ("cancel_kill_domain"):
						// domain reactivate act
						if (actStatus == "killed")
							newStatus = "active";
						else
							newStatus = actStatus;
						break;
					// The two change kinds combine. An "active" domain with a pending address
					// change ("dom_changed") that then gets a data change becomes "changed",
					// meaning both are pending.
					case ("change_domain_data"):
						// domain data (adr) to be changed 
						if (actStatus == "active")
							newStatus = "adr_changed";
						else if (actStatus == "dom_changed")
							newStatus = "changed";
						else
							newStatus = actStatus;
						break;
					// This mirrors change_domain_data: "active" becomes "dom_changed", and
					// "adr_changed" becomes "changed".
					case ("change_domain_address"):
						// domain address (dom) to be changed 
						if (actStatus == "active")
							newStatus = "dom_changed";
						else if (actStatus == "adr_changed")
							newStatus = "changed";
						else
							newStatus = actStatus;
						break;
					// Confirming one change when both are pending leaves the other one pending.
					// For example, "changed" becomes "dom_changed", and a later
					// confirm_domain_change makes it "active".
					case ("confirm_address_change"):
						// domain address (adr) change acknowledged 
						if (actStatus == "adr_changed")
							newStatus = "active";
						else if (actStatus == "changed")
							newStatus = "dom_changed";
						else
							newStatus = actStatus;
						break;
					case ("confirm_domain_change"):
						// domain (dom) change acknowledged 
						if (actStatus == "dom_changed")
							newStatus = "active";
						else if (actStatus == "changed")
							newStatus = "adr_changed";
						else
							newStatus = actStatus;
						break;
					// No action matched, so newStatus keeps its initial empty string.
					default:
						// no matching action found
						break;
				}
			}
			catch (Exception e)
			{
				// newStatus is reset to empty before the rethrow, so no partly computed value
				// escapes.
				newStatus = string.Empty;
				SendErrorMail(this, e);
				throw e;
			}		
			return newStatus;
		}

		/// <summary>
		/// Applies any action name from GetNewDomainStatus to one of the caller's domains and
		/// stores the result. An unrecognized action stores an empty Status. No task is queued.
		/// </summary>
		[WebMethod()]
		public void SwitchDomainStatus(DS_User auth, int custDomainID, string action)
		{
			if (!IsAuthenticated(auth))
				return;

			// The new status is computed before this method's connection is opened.
			// GetActDomainStatus uses and returns its own connection.
			String newStatus = GetNewDomainStatus(custDomainID, action);
			
			SqlConnection con = Common.Persistence.getConnection();
			string actStatus = string.Empty;
			try
			{
				// Mandant and Kunde in the WHERE clause mean another customer's ID updates no row,
				// and the call still returns normally.
				string update = "UPDATE he_customerdomain SET Status = @Status WHERE CustDomainID=@CustDomainID AND Mandant=@Mandant AND Kunde=@Kunde";
				SqlCommand updateCom = new SqlCommand(update, con);
				updateCom.Parameters.Add("@Status", newStatus);
				updateCom.Parameters.Add("@CustDomainID", custDomainID);
				updateCom.Parameters.Add("@Mandant", auth.he_customer[0].Mandant);
				updateCom.Parameters.Add("@Kunde", auth.he_customer[0].Kunde);
				updateCom.ExecuteNonQuery();
				}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
			finally
			{
				Common.Persistence.returnConnection(con);
			}		
		}

		/// <summary>
		/// Reads the Status of a domain by ID only, without any Mandant or Kunde filter. An unknown
		/// ID yields the empty string, which no case in GetNewDomainStatus matches as a current
		/// status.
		/// </summary>
		private string GetActDomainStatus(int custDomainID)
		{
			SqlConnection con = Common.Persistence.getConnection();
			string actStatus = string.Empty;
			try
			{
				// get act value from db
				string query = "SELECT Status from he_customerdomain WHERE CUSTDOMAINID=@CustDomainID";
				SqlCommand command = new SqlCommand(query, con);
				command.Parameters.Add("@CustDomainID", custDomainID);

				SqlDataReader dataReader = command.ExecuteReader();

				// A missing row is not an error here. Callers simply receive the empty string.
				if (dataReader.HasRows == false || dataReader.Read() == false)
				{
					actStatus = string.Empty;
				}
				else
				{
					// GetString requires the Status column to hold a non-null string.
					actStatus = dataReader.GetString(0);
				}
				dataReader.Close();
			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
			finally
			{
				Common.Persistence.returnConnection(con);
			}
			return actStatus;
		}
		#endregion
		#region Validation
		/// <summary>
		/// Checks an IPv4 string against a regular expression fetched from ParameterWebService
		/// under the key "IPV4_REGEX", so the accepted format is set by configuration rather than
		/// in code.
		/// </summary>
		[WebMethod()]
		public bool ValidateIPV4(DS_User auth, string ipV4)
		{
			if (!IsAuthenticated(auth))
				return false;

			ParameterWebService paramWSClient = new ParameterWebService();
			try
			{
				// The pattern is fetched on every call. A failed fetch or an invalid pattern
				// throws, and the exception is mailed and rethrown.
				string regex = paramWSClient.getParameter("IPV4_REGEX", "*", "*");
				Regex r = new Regex(regex);

				// Regex.IsMatch succeeds if the pattern matches anywhere in the input, so a
				// full-string check relies on the configured pattern being anchored.
				return r.IsMatch(ipV4);
			}
			catch (Exception e)
			{
				SendErrorMail(this, e);
				throw e;
			}
		}
		
		/// <summary>
		/// Sets up a SOAP client proxy to authenticate with Basic authentication, using the
		/// SharePoint administrator account from the global configuration, for the URL the proxy
		/// already holds.
		/// </summary>
		private void InitWS(System.Web.Services.Protocols.SoapHttpClientProtocol shcp)
		{
			string SPWSURI = shcp.Url;

			Common.IGlobal config = Common.GlobalConfig.Instance.ConfigData;

			NetworkCredential nc = new NetworkCredential(
				config.SharePoint_Administrator,
				config.SharePoint_Password,
				config.SharePoint_Server);

			CredentialCache cc = new CredentialCache();
			// The CredentialCache entry is keyed to the proxy's current URL and to the "Basic"
			// scheme, so the proxy's Url must already be set when this method is called.
			cc.Add(new Uri(SPWSURI), "Basic", nc);
			shcp.Credentials = cc;
			// The same URL is assigned back, so the target address does not change.
			shcp.Url = SPWSURI;
		}

		/// <summary>
		/// Works like ValidateIPV4, but uses the pattern stored under "MX_REGEX" and applies it to
		/// the given MX string.
		/// </summary>
		[WebMethod()]
		public bool ValidateMX(DS_User auth, string MX)
		{
			if (!IsAuthenticated(auth))
				return false;

			ParameterWebService paramWSClient = new ParameterWebService();
			try
			{
				string regex = paramWSClient.getParameter("MX_REGEX", "*", "*");
				Regex r = new Regex(regex);

				return r.IsMatch(MX);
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
