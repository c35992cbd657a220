/*
 * Exposes SOAP operations that keep MSISDN rows in he_msisdn: creating them with a generated
 * password, changing their mailbox count, technical state or number, and reconciling them in one
 * call. Every web method first reads a timestamp from the SOAP headers. It then opens a pooled
 * connection, does its writes in one SqlTransaction, commits, and returns the connection in
 * finally. Status strings become numeric technical states through MapState, and those numbers
 * decide every branch. Failures roll back, send an error mail and reach the caller as
 * SoapExceptions whose detail element, built by CreateFaultDetailNode, carries a short reason
 * text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using System.Xml;
using System.Xml.Serialization;

using Common;

namespace WebServices {
    [WebService(Namespace = "urn:UPS")]    
    [SoapDocumentService(Use=SoapBindingUse.Literal)]
	public class HostedExchangeWebService : WebServiceBase
	{
		/// <summary>
		/// Passed as the actor of every SoapException this service throws.
		/// </summary>
		public const string ACTOR = "HostedExchangeWebService";

		/// <summary>
		/// Status strings accepted from callers; MapState turns each into the TechnicalState number
		/// stored in he_msisdn (n/a 0, hotlined 1, suspended 2, active 3, cancelled 4).
		/// </summary>
		public const string STATE_NONE = "n/a";
		public const string STATE_SUSPENDED = "suspended";
		public const string STATE_HOTLINED = "hotlined";
		public const string STATE_ACTIVE = "active";
		public const string STATE_CANCELLED = "cancelled";

		public const string ERROR_PREFIX = "ERROR: ";
		public const string WARNING_PREFIX = "WARNING: ";

		/// <summary>
		/// Filled from the matching SOAP header when a request carries one, and echoed back in the
		/// response because the binding is InOut; CheckTimestampHeader uses its timestamp only as a
		/// fallback.
		/// </summary>
		public GalrotroSoapHeader GalrotroHeader;
		/// <summary>
		/// Receives the SOAP headers that have no typed member; CheckTimestampHeader scans these
		/// first for an element whose local name is timestamp.
		/// </summary>
		public SoapUnknownHeader[] unknownHeaders;

		public const string TIMESTAMP_HEADER = "timestamp";

		/// <summary>
		/// Holds the timestamp found by CheckTimestampHeader for the current request; it starts
		/// empty and is written only there.
		/// </summary>
		private string timestamp;

		private System.ComponentModel.IContainer components = null;

		public HostedExchangeWebService()
		{
			InitializeComponent();

			timestamp = string.Empty;
		}

		private void InitializeComponent()
		{
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Typed SOAP header carrying the caller's timestamp as a string.
		/// </summary>
		public class GalrotroSoapHeader : SoapHeader
		{
			public string timestamp;
		}

		/// <summary>
		/// Creates an active MSISDN or reactivates a cancelled one; only status "active" is
		/// accepted. A new number is inserted with a 10-character generated password. An existing
		/// one is reactivated only when its TechnicalState is 4 and its ComPro24State is 0; it then
		/// gets state 3 and a fresh password. In both cases the transaction commits before
		/// Authenticate and SendSMS run, so the password SMS goes out only after the row is stored.
		/// </summary>
		[WebMethod]
		[SoapHeader("GalrotroHeader", Direction=SoapHeaderDirection.InOut)]
		[SoapHeader("unknownHeaders")]
		public void Activate(string msisdn, int cos, string status, string provider, out string info)
		{
			// Called before the try, so a request without a timestamp gets a plain Exception with
			// no database work, no error mail and no SoapException wrapping.
			CheckTimestampHeader();

			SqlTransaction trans = null;
			SqlConnection conn = null;
			try {
				conn = Persistence.getConnection();
				trans = conn.BeginTransaction();

				ActivationWebService activationWebservice = new ActivationWebService();

				if (!STATE_ACTIVE.Equals(status)) {
					// not supported until now
					throw new SoapException(
						"Not activated",
						SoapException.ServerFaultCode, 
						ACTOR,
						CreateFaultDetailNode("Given status is not active"));
				}
				else {

					ActivationAuthenticationDataset ds;
					string password;
					ActivationAuthenticationDataset ds2;
				
					// MSISDN already existing?
					if (activationWebservice.DoesMsisdnExist(msisdn)) {

						// Test if given msinsdn is a cancelled (technical state=4) but not in product state "unbound" (ComPro24State=0)
						ds = LoadMsisdn(msisdn);
						// Example: a row with TechnicalState 4 and ComPro24State 0 is rewritten to
						// state 3 (active per MapState) with the passed cos and provider.
						if (ds.he_msisdn[0].TechnicalState == 4 && ds.he_msisdn[0].ComPro24State == 0) {

							// activate the given MSISDN anew
							UpdateMsisdn(msisdn, cos, 3, provider, conn, trans);
					
							// setting new password
							password = PasswordGenerator.GeneratePassword(msisdn, 10);
							// Uses the same conn and trans, so the password change commits or
							// rolls back together with the state update.
							activationWebservice.UpdateMsisdnPassword(msisdn, password, conn, trans);

						}
						else {
							// Wrong status
							throw new SoapException(
								"Not activated",
								SoapException.ServerFaultCode, 
								ACTOR,
								CreateFaultDetailNode("MSISDN already existing"));
						}

						// Commit precedes Authenticate and SendSMS, which are called without this
						// connection or transaction.
						trans.Commit();
						ds2 = activationWebservice.Authenticate(msisdn, password, "*");
						// The body format receives msisdn as {0} and the new password as {1}; both
						// texts are looked up for language "*".
						activationWebservice.SendSMS(
							ds2, 
							GetMessage("AF_MSISDN_PWD_SUBJECT", "*"),
							string.Format(GetMessage("AF_MSISDN_PWD_BODY", "*"), msisdn, password));
						// This early return sets the reply text itself; the finally block still
						// returns the connection.
						info = "Account already existing in cancelled state";
						return;
					}

					// MSISDN is new
					else {
						// sms generate password
						password = PasswordGenerator.GeneratePassword(msisdn, 10);
						// Here MapState(status) is always 3, because only "active" reaches this
						// branch; the new row also gets ComPro24State 0.
						InsertNewMsisdn(msisdn, cos, MapState(status), password, provider, conn, trans);				
						trans.Commit();
						ds = activationWebservice.Authenticate(msisdn, password, "*");
						activationWebservice.SendSMS(
							ds, 
							GetMessage("AF_MSISDN_PWD_SUBJECT", "*"),
							string.Format(GetMessage("AF_MSISDN_PWD_BODY", "*"), msisdn, password));

					}
				}
			}
			catch (Exception ex) {
				// Rolls back only while the transaction still has a connection; after a Commit its
				// Connection is null, so a failure during authentication or SMS sending skips
				// Rollback.
				if (trans.Connection != null) trans.Rollback();
				SendErrorMail(this,ex);
				// SoapExceptions raised above keep their message and detail; any other error
				// reaches the caller only as a generic fault naming the method.
				if (ex is SoapException) {
					throw ex;
				}
				throw new SoapException("Error calling Activate", 
					SoapException.ServerFaultCode, 
					ACTOR, 
					CreateFaultDetailNode("Error calling Activate"));
			}
			finally {
				// Runs on every path, including the early return and the rethrows.
				Persistence.returnConnection(conn);
			}
			// if nothing else has been set, say it is done
			info = "Done";
		}

		/// <summary>
		/// Changes the mailbox count (cos) of an existing MSISDN. It rejects unknown numbers, an
		/// unchanged count, and rows whose TechnicalState is 4 or 2 (cancelled or suspended per
		/// MapState). The count difference is applied to the mandator and customer counters only
		/// when the number is not unbound. The row is then rewritten with the new count, keeping
		/// its state and provider.
		/// </summary>
		[WebMethod()]
		[SoapHeader("GalrotroHeader", Direction=SoapHeaderDirection.InOut)]
		[SoapHeader("unknownHeaders")]
		public void UpdateCoS(string msisdn, int cos, out string info)
		{
			CheckTimestampHeader();

			SqlTransaction trans = null;
			SqlConnection conn = null;
			try {
				ActivationWebService activationWebservice = new ActivationWebService();
				conn = Persistence.getConnection();
				trans = conn.BeginTransaction();

				// msisdn must exist
				if (!activationWebservice.DoesMsisdnExist(msisdn)) {
					// wrong status
					throw new SoapException(
						"Not updated",
						SoapException.ServerFaultCode, 
						ACTOR,
						CreateFaultDetailNode("MSISDN not existing"));
				}

				// Read through LoadMsisdn's own pooled connection, outside trans.
				ActivationAuthenticationDataset ds = LoadMsisdn(msisdn);

				// COS can only be updated if it has changed
				if (ds.he_msisdn[0].MailboxCount == cos) {
					// no change has been issued
					throw new SoapException(
						"Not updated",
						SoapException.ServerFaultCode, 
						ACTOR,
						CreateFaultDetailNode("No change required"));
				}

				// not valid technical state, account is hotlined or cancelled
				if (ds.he_msisdn[0].TechnicalState == 4 || ds.he_msisdn[0].TechnicalState == 2) {
					// wrong status
					throw new SoapException(
						"Not updated",
						SoapException.ServerFaultCode, 
						ACTOR,
						CreateFaultDetailNode("Wrong state"));
				}	

				// Signed delta between requested and stored count: raising 5 to 8 gives 3,
				// lowering 8 to 5 gives -3.
				int difCount = cos - ds.he_msisdn[0].MailboxCount;

				// For an unbound number only the he_msisdn row changes.
				if (!activationWebservice.IsMsisdnUnbound(msisdn)) {
					// change counts
					activationWebservice.AlterMailboxCount(ds.he_msisdn[0].Mandator, ds.he_msisdn[0].Customer, difCount, conn, trans);
				}
				// State and provider are passed back unchanged, so only MailboxCount and Date
				// change.
				UpdateMsisdn(msisdn, cos, ds.he_msisdn[0].TechnicalState, ds.he_msisdn[0].Provider, conn, trans);
				trans.Commit();
			}
			catch (Exception ex) {
				trans.Rollback();
				SendErrorMail(this,ex);
				if (ex is SoapException) {
					throw ex;
				}
				throw new SoapException("Error calling UpdateCoS", 
					SoapException.ServerFaultCode, 
					ACTOR, 
					CreateFaultDetailNode("Error calling UpdateCoS"));
			}
			finally {
				Persistence.returnConnection(conn);
			}
			info = "Done";
		}

		/// <summary>
		/// Sets a new technical state on an existing MSISDN, keeping its mailbox count and
		/// provider. An unknown status string makes MapState throw ArgumentException, which reaches
		/// the caller as the generic UpdateStatus fault. Setting state 4 on a row whose
		/// ComPro24State is 1 also releases the row's full mailbox count and unbinds the number,
		/// all in the same transaction.
		/// </summary>
		[WebMethod()]
		[SoapHeader("GalrotroHeader", Direction=SoapHeaderDirection.InOut)]
		[SoapHeader("unknownHeaders")]
		public void UpdateStatus(string msisdn, string status, out string info)
		{
			CheckTimestampHeader();

			SqlTransaction trans = null;
			SqlConnection conn = null;
			try {
				ActivationWebService activationWebservice = new ActivationWebService();
				conn = Persistence.getConnection();
				trans = conn.BeginTransaction();

				if (!activationWebservice.DoesMsisdnExist(msisdn)) {
					// wrong status
					throw new SoapException(
						"Not updated",
						SoapException.ServerFaultCode, 
						ACTOR,
						CreateFaultDetailNode("MSISDN not existing"));
				}

				// Values read here are taken before UpdateMsisdn, so the release below uses the
				// old MailboxCount: cancelling a row with 5 mailboxes and ComPro24State 1 passes
				// -5 to IncreaseMailboxCount.
				ActivationAuthenticationDataset ds = LoadMsisdn(msisdn);

				// Mapped after the existence check, so an unknown MSISDN is reported before an
				// invalid status.
				int newState = MapState(status);

				// state can only be updated if it has changed
				if (ds.he_msisdn[0].TechnicalState == newState) {
					// no change has been issued
					throw new SoapException(
						"Not updated",
						SoapException.ServerFaultCode, 
						ACTOR,
						CreateFaultDetailNode("No change required"));
				}
				
				// Update
				UpdateMsisdn(msisdn, ds.he_msisdn[0].MailboxCount, newState, ds.he_msisdn[0].Provider, conn, trans);
				// state cancelled on a bound MSISDN triggers release and unbind
				if (newState == 4 && ds.he_msisdn[0].ComPro24State == 1) {
					// Release licences
					activationWebservice.IncreaseMailboxCount(ds.he_msisdn[0].Customer, ds.he_msisdn[0].Mandator, (ds.he_msisdn[0].MailboxCount * (-1)), conn, trans);
					// Unbind MSISDN
					activationWebservice.UnbindMsisdn(ds.he_msisdn[0].MSISDN, conn, trans);
				}
				// Commits the state change, the count release and the unbind together.
				trans.Commit();
			}
			catch (Exception ex) {
				trans.Rollback();
				SendErrorMail(this,ex);
				if (ex is SoapException) {
					throw ex;
				}
				throw new SoapException("Error calling UpdateStatus", 
					SoapException.ServerFaultCode, 
					ACTOR, 
					CreateFaultDetailNode("Error calling UpdateStatus"));
			}
			finally {
				Persistence.returnConnection(conn);
			}
			info = "Done";
		}


		/// <summary>
		/// Moves an active account from old-msisdn to msisdn. The old number must exist with
		/// TechnicalState 3, and the new one must not exist yet. ReplaceMsisdn then rewrites the
		/// number in he_msisdn and in the customer, address and user rows of the same mandator and
		/// customer.
		/// </summary>
		[WebMethod()]
		[SoapHeader("GalrotroHeader", Direction=SoapHeaderDirection.InOut)]
		[SoapHeader("unknownHeaders")]
		public void ChangeMsisdn(string msisdn, [SoapElement(ElementName="old-msisdn")]string old_msisdn, out string info)
		{
			CheckTimestampHeader();

			SqlTransaction trans = null;
			SqlConnection conn = null;
			try {
				ActivationWebService activationWebservice = new ActivationWebService();
				conn = Persistence.getConnection();
				trans = conn.BeginTransaction();

				if (!activationWebservice.DoesMsisdnExist(old_msisdn)) {
					// wrong status
					throw new SoapException(
						"Not moved",
						SoapException.ServerFaultCode, 
						ACTOR,
						CreateFaultDetailNode("Old MSISDN not existing"));
				}
				
				if (activationWebservice.DoesMsisdnExist(msisdn)) {
					// wrong status
					throw new SoapException(
						"Not moved",
						SoapException.ServerFaultCode, 
						ACTOR,
						CreateFaultDetailNode("MSISDN already existing"));
				}

				// Loads the old number's row for its state and for the mandator and customer keys
				// that ReplaceMsisdn needs.
				ActivationAuthenticationDataset ds = LoadMsisdn(old_msisdn);

				if (ds.he_msisdn[0].TechnicalState != 3) {
					// wrong status
					throw new SoapException(
						"Not moved",
						SoapException.ServerFaultCode, 
						ACTOR,
						CreateFaultDetailNode("Old MSISDN is not active"));
				}

				ReplaceMsisdn(ds, msisdn, conn, trans);

				trans.Commit();
			}
			catch (Exception ex) {
				trans.Rollback();
				SendErrorMail(this,ex);
				if (ex is SoapException) {
					throw ex;
				}
				throw new SoapException("Error calling ChangeMsisdn", 
					SoapException.ServerFaultCode, 
					ACTOR, 
					CreateFaultDetailNode("Error calling ChangeMsisdn"));
			}
			finally {
				Persistence.returnConnection(conn);
			}
			// if nothing else has been set, say it is done
			info = "Done";
		}

		/// <summary>
		/// Reconciles one MSISDN with the caller's full view of it. An unknown number is inserted,
		/// committed and sent its password as in Activate, except that any mapped status is
		/// accepted. A known number gets the passed count, mapped state and provider. When it is
		/// not unbound, a target state of 4 releases its whole current count and unbinds it, and
		/// any other state applies the count delta.
		/// </summary>
		[WebMethod()]
		[SoapHeader("GalrotroHeader", Direction=SoapHeaderDirection.InOut)]
		[SoapHeader("unknownHeaders")]
		public void Refresh(string msisdn, int cos, string status, string provider, out string info) {
			CheckTimestampHeader();

			SqlTransaction trans = null;
			SqlConnection conn = null;			
			try {
				ActivationWebService activationWebservice = new ActivationWebService();
				conn = Persistence.getConnection();
				trans = conn.BeginTransaction();

				// MSISDN is new
				if (!activationWebservice.DoesMsisdnExist(msisdn)) {
					// generate password
					string password = PasswordGenerator.GeneratePassword(msisdn, 10);
					// Insert MSISDN
					InsertNewMsisdn(msisdn, cos, MapState(status), password, provider, conn, trans);				
					trans.Commit();
					ActivationAuthenticationDataset dse = activationWebservice.Authenticate(msisdn, password, "*");
					// Send SMS
					activationWebservice.SendSMS(
						dse, 
						GetMessage("AF_MSISDN_PWD_SUBJECT", "*"),
						string.Format(GetMessage("AF_MSISDN_PWD_BODY", "*"), msisdn, password));
					// The early return skips the trailing assignment, so info is set here.
					info = "Done";
					return;
				}

				ActivationAuthenticationDataset ds = LoadMsisdn(msisdn);
				
				// Example: stored 4 and requested 6 gives +2 for AlterMailboxCount; with the same
				// request and status cancelled, -4 goes to IncreaseMailboxCount instead.
				int diffCount = cos - ds.he_msisdn[0].MailboxCount;
				int newState = MapState(status); 

				// counts change only if the msisdn is bound
				if (!activationWebservice.IsMsisdnUnbound(msisdn)) {
					// target state cancelled releases all accounts and unbinds, otherwise the count is adjusted
					if (newState != 4) {
						activationWebservice.AlterMailboxCount(ds.he_msisdn[0].Mandator, ds.he_msisdn[0].Customer, diffCount, conn, trans);
					}
					else {
						// Unlike UpdateStatus, this branch does not look at ComPro24State, and it
						// unbinds before releasing; both calls share trans.
						activationWebservice.UnbindMsisdn(ds.he_msisdn[0].MSISDN, conn, trans);
						activationWebservice.IncreaseMailboxCount(ds.he_msisdn[0].Customer, ds.he_msisdn[0].Mandator, (ds.he_msisdn[0].MailboxCount * (-1)), conn, trans);
					}
				}

				// Runs for every known number, even when count, state and provider are unchanged,
				// so Date is refreshed on each call.
				UpdateMsisdn(msisdn, cos, newState, provider, conn, trans);
				trans.Commit();
			}
			catch (Exception ex) {
				if (trans.Connection != null) trans.Rollback();
				SendErrorMail(this,ex);
				if (ex is SoapException) {
					throw ex;
				}
				throw new SoapException("Error calling Refresh", 
					SoapException.ServerFaultCode, 
					ACTOR, 
					CreateFaultDetailNode("Error calling Refresh"));
			}
			finally {
				Persistence.returnConnection(conn);
			}
			// if nothing else has been set, say it is done
			info = "Done";
		}

		/// <summary>
		/// Builds a standalone element with SOAP's standard detail name and namespace, holding
		/// detailedInfo as its only text node.
		/// </summary>
		private XmlNode CreateFaultDetailNode(string detailedInfo)
		{
			XmlDocument xmldocument = new XmlDocument();

			XmlNode detail = xmldocument.CreateNode(
				XmlNodeType.Element, 
				SoapException.DetailElementName.Name, 
				SoapException.DetailElementName.Namespace);

			XmlNode detailText = xmldocument.CreateTextNode(detailedInfo);
			detail.AppendChild(detailText);

			return detail;
		}

		/// <summary>
		/// Finds the request timestamp. An unknown header whose name after the last colon equals
		/// timestamp wins, e.g. ns:timestamp. Otherwise a non-blank GalrotroHeader.timestamp is
		/// used. With neither present it throws a plain Exception.
		/// </summary>
		private void CheckTimestampHeader()
		{
			foreach (SoapUnknownHeader soapunknownheader in unknownHeaders) {
				// A name without a colon yields one part, which is compared whole.
				string[] headerParts = soapunknownheader.Element.Name.Split(new Char [] {':'});
				if (headerParts[headerParts.Length - 1] == TIMESTAMP_HEADER) {
					timestamp = soapunknownheader.Element.InnerText;
					return;
				}
			}
			// A header value made only of whitespace counts as missing.
			if (GalrotroHeader != null && GalrotroHeader.timestamp != null && GalrotroHeader.timestamp.Trim().Length > 0) {
				timestamp = GalrotroHeader.timestamp;
				return;
			}
			throw new Exception("ERROR: timestamp field in SOAP-header not found");
		}

		/// <summary>
		/// Looks up a message text by id and language through a new ParameterWebService on each
		/// call.
		/// </summary>
		private String GetMessage(String id, String language) {
			ParameterWebService service = new ParameterWebService();
			return service.getMessageString(id, language);
		}

		/// <summary>
		/// Fills a new dataset's he_msisdn table with every column of the rows matching msisdn,
		/// using a separate pooled connection and no transaction. Callers read row 0 directly and
		/// call it only after DoesMsisdnExist. Errors are mailed and rethrown wrapped in a plain
		/// Exception.
		/// </summary>
		private ActivationAuthenticationDataset LoadMsisdn(string msisdn) {
			SqlConnection conn = null;
			ActivationAuthenticationDataset result = new ActivationAuthenticationDataset();
			try {
				conn = Persistence.getConnection();
				string statement = "select * from he_msisdn where MSISDN=@Msisdn";
				SqlCommand cmd = new SqlCommand(statement,conn);
				cmd.Parameters.Add("@Msisdn", msisdn);
				SqlDataAdapter da = new SqlDataAdapter(cmd);
				da.Fill(result.he_msisdn);
				return result;
			}
			catch (Exception ex) {
				SendErrorMail(this,ex);
				throw new Exception("ERROR: error inserting new msisdn",ex);
			}
			finally {
				Persistence.returnConnection(conn);
			}
		}


		/// <summary>
		/// Inserts a row inside the caller's transaction with ComPro24State 0, Date from the
		/// database clock, and null mandator and customer; the password is stored as given.
		/// </summary>
		private void InsertNewMsisdn(
			string msisdn,
			int mbxCount, 
			int techState,
			string password,
			string provider,
			SqlConnection conn,
			SqlTransaction trans) {
			string insertStatementMobile =
				"insert into he_msisdn(MSISDN,Password,MailboxCount,ComPro24State,TechnicalState,Date,Mandator,Customer,Provider)"+
				" values(@Msisdn,@Password,@MailboxCount,@ComPro24State,@TechnicalState,current_timestamp,null,null,@Provider)";
			SqlCommand insertCommand = new SqlCommand(insertStatementMobile, conn, trans);
			insertCommand.Parameters.Add("@Msisdn", msisdn);
			insertCommand.Parameters.Add("@Password", password);
			insertCommand.Parameters.Add("@MailboxCount", mbxCount);
			insertCommand.Parameters.AddWithValue("@ComPro24State", (byte)0);
			insertCommand.Parameters.Add("@TechnicalState", techState);
			insertCommand.Parameters.Add("@Provider", provider);
			insertCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Sets ComPro24State to 2 and refreshes Date, leaving the row in place.
		/// </summary>
		private void DeleteMsisdn(string msisdn, SqlConnection conn, SqlTransaction trans) {
			string deleteStatement =
				"update he_msisdn set ComPro24State=@ComPro24State,Date=current_timestamp where MSISDN=@Msisdn";
			SqlCommand deleteCommand = new SqlCommand(deleteStatement, conn, trans);
			deleteCommand.Parameters.Add("@ComPro24State", (byte)2);			
			deleteCommand.Parameters.Add("@Msisdn", msisdn);
			deleteCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Writes newMsisdn into four tables under the caller's transaction: first the he_msisdn
		/// key itself, then the customer's Fremdkundennummer, the address's Telefon and the user's
		/// MobilePhone. The last three are matched by the old row's Mandator and Customer. If any
		/// statement throws, the caller's rollback undoes all four.
		/// </summary>
		private void ReplaceMsisdn(ActivationAuthenticationDataset oldMsisdn, String newMsisdn, SqlConnection conn, SqlTransaction trans) {
			
			// Update MSISDN table
			String updateStatement = "update he_msisdn set MSISDN=@NewMsisdn,Date=current_timestamp where MSISDN=@OldMsisdn";
			SqlCommand updateCommand = new SqlCommand(updateStatement, conn, trans);
			updateCommand.Parameters.Add("@OldMsisdn", oldMsisdn.he_msisdn[0].MSISDN);
			updateCommand.Parameters.Add("@NewMsisdn", newMsisdn);
			updateCommand.ExecuteNonQuery();
			// Update data in related TABLES
			String updateStatement1 = "update he_customer set Fremdkundennummer=@NewMsisdn where Mandant=@Mandator and Kunde=@Customer";
			SqlCommand updateCommand1 = new SqlCommand(updateStatement1, conn, trans);
			updateCommand1.Parameters.Add("@NewMsisdn", newMsisdn);
			updateCommand1.Parameters.Add("@Customer", oldMsisdn.he_msisdn[0].Customer);
			updateCommand1.Parameters.Add("@Mandator", oldMsisdn.he_msisdn[0].Mandator);
			updateCommand1.ExecuteNonQuery();
			String updateStatement2 = "update he_customeraddress set Telefon=@NewMsisdn where Mandant=@Mandator and Kunde=@Customer";
			SqlCommand updateCommand2 = new SqlCommand(updateStatement2, conn, trans);
			updateCommand2.Parameters.Add("@NewMsisdn", newMsisdn);
			updateCommand2.Parameters.Add("@Customer", oldMsisdn.he_msisdn[0].Customer);
			updateCommand2.Parameters.Add("@Mandator", oldMsisdn.he_msisdn[0].Mandator);
			updateCommand2.ExecuteNonQuery();
			String updateStatement3 = "update he_user set MobilePhone=@NewMsisdn where Mandant=@Mandator and Kunde=@Customer";
			SqlCommand updateCommand3 = new SqlCommand(updateStatement3, conn, trans);
			updateCommand3.Parameters.Add("@NewMsisdn", newMsisdn);
			updateCommand3.Parameters.Add("@Customer", oldMsisdn.he_msisdn[0].Customer);
			updateCommand3.Parameters.Add("@Mandator", oldMsisdn.he_msisdn[0].Mandator);
			updateCommand3.ExecuteNonQuery();
		}

		/// <summary>
		/// Overwrites count, technical state and provider of one row and stamps Date within the
		/// caller's transaction; callers pass the stored values for fields they mean to keep.
		/// </summary>
		private void UpdateMsisdn(string msisdn, int mbxCount, int state, string provider, SqlConnection conn, SqlTransaction trans) {
			string updateStatement =
				"update he_msisdn set MailboxCount=@MailboxCount,TechnicalState=@TechnicalState,Date=current_timestamp,Provider=@Provider where MSISDN=@Msisdn";
			SqlCommand updateCommand = new SqlCommand(updateStatement, conn, trans);
			updateCommand.Parameters.Add("@MailboxCount", mbxCount);
			updateCommand.Parameters.Add("@TechnicalState", state);
			updateCommand.Parameters.Add("@Provider", provider);			
			updateCommand.Parameters.Add("@Msisdn", msisdn);
			updateCommand.ExecuteNonQuery();			
		}

		/// <summary>
		/// Only these five exact, case-sensitive strings are accepted; anything else, including
		/// null, falls to default and throws ArgumentException.
		/// </summary>
		private int MapState(string state) {
			switch (state) {
				case STATE_NONE: return 0;
				case STATE_ACTIVE: return 3;
				case STATE_CANCELLED: return 4;
				case STATE_HOTLINED: return 1;
				case STATE_SUSPENDED: return 2;
				default: throw new ArgumentException("unexpected state: " + state);
			}
		}
	}
}
