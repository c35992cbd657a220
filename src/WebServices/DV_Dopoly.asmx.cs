/*
 * Exposes authenticated web methods that register, query, delete and re-own domains through the
 * Dopoly command interface, and keeps the resulting contact handles in the he_customerdomain
 * table. Each web method builds a "command = ..." query string and passes it to
 * ExecuteDopolyCommand. That method prefixes the configured site and login, sends an HTTP request,
 * reads the whole reply and reduces it to a status string. The caller gets the reply through an
 * out parameter, upper-cased and with spaces removed. Callers then pick single PROPERTY lines out
 * of that text with regular expressions. AddDomain chains AddContact, the domain order, a contact
 * rollback on failure and SetDomainHandles, in that order.
 */
namespace WebServices
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Net;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Services;
	using System.Data.SqlClient;
	using Common;
	using Common.Util;

	/// <summary>
	/// Every web method checks IsAuthenticated first and returns "", false or nothing on failure,
	/// so no Dopoly request is sent for an unauthenticated caller.
	/// </summary>
	public class DV_Dopoly : WebServiceBase
	{
		/// <summary>
		/// Designer container, disposed only when Dispose is called with disposing true;
		/// InitializeComponent never adds anything to it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Konstruktoren und Destruktor

		public DV_Dopoly()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion Konstruktoren und Destruktor

		#region Designer attributes

		private void InitializeComponent()
		{
		}
		#endregion

		#region Dopoly-Funktionen

		/// <summary>
		/// Kodiert einen Wert für die Übergabe im Dopoly-Kommando
		/// </summary>
		/// <param name="value">der Wert</param>
		/// <returns>der kodierte Wert, "" wenn der Wert null ist</returns>
		private static string EncodeValue(string value)
		{
			// A null value becomes an empty parameter rather than failing; otherwise the value is
			// percent-escaped, e.g. "Haupt Str. 5" becomes "Haupt%20Str.%205", so spaces and '&'
			// cannot split the query string.
			return value == null ? "" : Uri.EscapeDataString(value);
		}

		/// <summary>
		/// Sends one command and returns "CODE=200", "549", "530" or "" depending on which marker
		/// the reply contains; resultString receives the full normalized reply for callers that
		/// parse properties from it. Any failure along the way is mailed and rethrown wrapped, so
		/// callers never see a partial result.
		/// </summary>
		private string ExecuteDopolyCommand(string commandString, out string resultString)
		{
			string requeststring = null;
			// The configured dopolyCommandSite value is used as the URL prefix exactly as stored,
			// so it must already end where a query parameter can follow directly, because
			// "s_login=" is appended with no separator.
			try
			{
				//Url-Request zusammenbauen
				requeststring = ConfigurationSettings.AppSettings.Get("dopolyCommandSite");        
				// Login Daten Hinzufügen
				requeststring = requeststring + "s_login=" + ConfigurationSettings.AppSettings.Get("dopolyUser") + "&";
				requeststring = requeststring + "s_pw=" + ConfigurationSettings.AppSettings.Get("dopolyPassword") + "&";        

				// Komando anhängen
				requeststring = requeststring + commandString;

				// Only the command part is traced, so the s_login and s_pw parameters added above
				// do not reach the trace output.
				Trace.WriteLine(commandString, "DoPoly Command");

				// das Command absetzen
				WebRequest WebReq = HttpWebRequest.Create(requeststring);
            
				//Proxy einstellen
				if (StringUtils.GetConfiguration("dopolyProxyAktiv"))
				{
					// The second argument false means local addresses are not exempted, so with
					// dopolyProxyAktiv set every request goes through dopolyProxy.
					WebProxy WP=new WebProxy(ConfigurationSettings.AppSettings.Get("dopolyProxy"),false);
					WebReq.Proxy = WP;
				}
            
				// Response vom Server holen
				WebResponse WebResp = WebReq.GetResponse();
				// Ergebnis in einem StreamReader übernehmen
				Stream responseStream = WebResp.GetResponseStream();
				StreamReader responseStreamReader = new StreamReader(responseStream);
				// The reply is read in blocks of up to 256 characters and appended until Read
				// returns 0, so replies of any length are collected whole.
				char[] parseResult = new char[256];
				int iRead = responseStreamReader.Read(parseResult, 0, 256);
				resultString = "";
				string resultPart;

				while (iRead > 0)
				{
					// StreamReader ergebnis in einem String ablegen
					resultPart = new string (parseResult, 0, iRead);

					// parse the stream
					resultString = resultString + resultPart;
					iRead = responseStreamReader.Read(parseResult, 0, 256);
				}

				// Stays "" when none of the three markers below is found, which callers treat as
				// failure.
				string retString = "";
				// Ergebnis auswerten
				resultString = resultString.ToUpper().Replace(" ","");

				Trace.WriteLine(resultString, "DoPoly Send");
				// The checks run in sequence and a later match overwrites an earlier one. A reply
				// containing both "CODE=200" and "CODE=530" yields "530". Note that only the
				// success value keeps its "CODE=" prefix.
				if (Regex.IsMatch(resultString, "CODE=200"))
					retString = "CODE=200";
				if (Regex.IsMatch(resultString, "CODE=549"))
					retString = "549";
				if (Regex.IsMatch(resultString, "CODE=530"))
					retString = "530";
				Trace.WriteLine(retString, "DoPoly receive");         

				// Stream schließen
				responseStream.Close();
				// The streams and response are closed only on the success path; an exception
				// before this point skips these calls and goes to the catch block.
				responseStreamReader.Close();
				WebResp.Close();
            
				return retString;
			}
			catch (Exception e)
			{
				// The error mail is sent before rethrowing, and the new exception carries the
				// command text (without credentials) with the original as inner exception.
				SendErrorMail (this, e);
				throw new Exception(String.Format("DoPolyCommand {0}", commandString), e);
			}
		}

		/// <summary>
		/// Changes the owner of a dopoly domain
		/// </summary>
		/// <param name="contactHandle">the new owner contact handle</param>
		/// <param name="cont">the contact data to set</param>
		/// <returns>a dopoly status code, will be "CODE=200" in case of success</returns>
		private string ModifyContact
			(
				string contactHandle, 
				Contact_Dopoly cont
			)
		{
			// Every field is sent even when empty, because EncodeValue turns null into an empty
			// value, so the modify request carries the complete contact record.
			string commandstring = "command = ModifyContact";
			commandstring = commandstring + "&contact=" + contactHandle;
			commandstring = commandstring + "&firstname=" + EncodeValue(cont.Firstname);
			commandstring = commandstring + "&lastname=" + EncodeValue(cont.Lastname);
			commandstring = commandstring + "&street=" + EncodeValue(cont.Street);
			commandstring = commandstring + "&city=" + EncodeValue(cont.City);
			commandstring = commandstring + "&zip=" + EncodeValue(cont.Zip);
			commandstring = commandstring + "&country=" + EncodeValue(cont.Country);
			commandstring = commandstring + "&phone=" + EncodeValue(cont.Phone);
			commandstring = commandstring + "&email=" + EncodeValue(cont.Email);
			commandstring = commandstring + "&title=" + EncodeValue(cont.Title);
			commandstring = commandstring + "&middlename=" + EncodeValue(cont.Middlename);
			commandstring = commandstring + "&organisation=" + EncodeValue(cont.Organization);
			commandstring = commandstring + "&state=" + EncodeValue(cont.State);
			commandstring = commandstring + "&fax=" + EncodeValue(cont.Fax);

			string dopstatus = "";
			string resultstring = "";
			dopstatus = this.ExecuteDopolyCommand (commandstring , out resultstring);

			// Only success is passed through; "549", "530" and "" all collapse to "", so callers
			// cannot tell the failure codes apart.
			switch (dopstatus)
			{
				case "CODE=200":         
					return "CODE=200";
			}

			return "";

		} // ModifyContact

		/// <summary>
		/// Holt das DoPoly-Handle zu einem Kontakt
		/// </summary>
		/// <param name="cont">Der Kontakt</param>
		/// <returns>der Kontakt der Kontakt besitzt noch kein gueltiges DoPoly-Handle, wenn 
		/// return == string.Empty ist</returns>
		private string AddContact( Contact_Dopoly cont )
		{
			// DoPoly Befehl zusammenbauen

			string commandstring = "command = AddContact";
			commandstring = commandstring + "&firstname=" + EncodeValue(cont.Firstname);
			commandstring = commandstring + "&lastname=" + EncodeValue(cont.Lastname);
			commandstring = commandstring + "&street=" + EncodeValue(cont.Street);
			commandstring = commandstring + "&city=" + EncodeValue(cont.City);
			commandstring = commandstring + "&zip=" + EncodeValue(cont.Zip);
			commandstring = commandstring + "&country=" + EncodeValue(cont.Country);
			commandstring = commandstring + "&phone=" + EncodeValue(cont.Phone);
			commandstring = commandstring + "&email=" + EncodeValue(cont.Email);
			commandstring = commandstring + "&title=" + EncodeValue(cont.Title);
			commandstring = commandstring + "&middlename=" + EncodeValue(cont.Middlename);
			commandstring = commandstring + "&organisation=" + EncodeValue(cont.Organization);
			commandstring = commandstring + "&state=" + EncodeValue(cont.State);
			commandstring = commandstring + "&fax=" + EncodeValue(cont.Fax);

			string statuscode = "";
			string resultstring = "";
			// The status code is not examined; whether the contact was created is decided solely
			// by finding the handle line in the reply.
			statuscode = this.ExecuteDopolyCommand (commandstring , out resultstring);

			// Ergebnis auswerten
			//String ableiten
			string matchstring1 = "PROPERTY\\[CONTACT\\]\\[0\\]=(.*)\\n";
			// "(.*)\\n" captures up to the end of that line, so the handle is the upper-cased,
			// space-free remainder of the CONTACT line; "" means no handle, and AddDomain then
			// skips the order.
			Match match = Regex.Match(resultstring, matchstring1);
			string contacthandle = "";
			if (match.Success)
			{
				contacthandle = match.Groups[1].ToString();
			}
			else
			{
				contacthandle = "";
			}
			return contacthandle;

		} // AddContact

		/// <summary>
		/// Gets the Id of the owner of a dopoly domain
		/// </summary>
		/// <param name="domainName">the name of the domain</param>
		/// <returns>the ownerHandle, will be "" in case the request was not successful</returns>
		private string GetDopolyOwnerContactHandle (string domainName)
		{
			// Order-Command hinzufügen
			string commandstring = "command = StatusDomain&domain = ";
			// The domain name is escaped with EncodeValue, while the padded "domain = " key and
			// the rest of the literal are sent as written.
			commandstring += EncodeValue(domainName);
			string statuscode = "" ;
			string resultstring = "" ;
			statuscode = this.ExecuteDopolyCommand (commandstring , out resultstring);

			//String ableiten
			string matchstring1 = "PROPERTY\\[OWNERCONTACT\\]\\[0\\]=(.*)\\n";
			// The status code is ignored; a reply without an OWNERCONTACT line, whatever its code,
			// returns "".
			Match match = Regex.Match(resultstring, matchstring1);
			if (match.Success)
			{
				return match.Groups[1].ToString();
			}
			return "";
		}

		/// <summary>
		/// Holt nach Möglichkeit den Ansprechpartner zum übergebenen DoPoly-Handle.
		/// der Kontakt möglicherweise ungültige Werte, wenn nicht alle
		/// Angaben im Dopoly-Account gemacht sind
		/// </summary>
		/// <param name="contactHandle">Das DoPoly-Handle für den Kontakt</param>
		/// <returns>der Ansprechpartner zum Kontakt</returns>
		private Contact_Dopoly GetDopolyContact( string contactHandle )
		{
			// DoPoly Befehl zusammenbauen

			string commandstring = "command = StatusContact&contact = ";
			// The handle is appended as given, without EncodeValue.
			commandstring += contactHandle;
			string statuscode = "";
			string resultstring = "";
			statuscode = this.ExecuteDopolyCommand (commandstring , out resultstring);

			Contact_Dopoly retcontact = new Contact_Dopoly();

			//Kontaktdaten auswerten
			//String ableiten
			string matchstring1 = "PROPERTY\\[COUNTRY\\]\\[0\\]=(.*)\\n";
			matchstring1 += ".*PROPERTY\\[CITY\\]\\[0\\]=(.*)\\n";
			matchstring1 += ".*PROPERTY\\[STATUS\\]\\[0\\]=.*\\n";
			matchstring1 += ".*PROPERTY\\[STREET\\]\\[0\\]=(.*)\\n";
			matchstring1 += ".*PROPERTY\\[EMAIL\\]\\[0\\]=(.*)\\n";
			matchstring1 += ".*PROPERTY\\[UPDATEDDATE\\]\\[0\\]=.*\\n";
			matchstring1 += ".*PROPERTY\\[LASTNAME\\]\\[0\\]=(.*)\\n";
			matchstring1 += ".*PROPERTY\\[ZIP\\]\\[0\\]=(.*)\\n";
			matchstring1 += ".*PROPERTY\\[FIRSTNAME\\]\\[0\\]=(.*)\\n";
			matchstring1 += ".*PROPERTY\\[CREATEDBY\\]\\[0\\]=.*\\n";
			matchstring1 += ".*PROPERTY\\[UPDATEDBY\\]\\[0\\]=.*\\n";
			matchstring1 += ".*PROPERTY\\[PHONE\\]\\[0\\]=(.*)\\n";

			Match match = Regex.Match(resultstring, matchstring1);
			if (match.Success)
			{
				// Group numbers count only the captured properties: STATUS, UPDATEDDATE, CREATEDBY
				// and UPDATEDBY are matched but not captured, so LASTNAME is group 5, not 7.
				retcontact.Country = match.Groups[1].ToString();
				retcontact.City = match.Groups[2].ToString();
				retcontact.Street = match.Groups[3].ToString();
				retcontact.Email = match.Groups[4].ToString();
				retcontact.Lastname = match.Groups[5].ToString();
				retcontact.Zip = match.Groups[6].ToString();
				retcontact.Firstname = match.Groups[7].ToString();
				retcontact.Phone = match.Groups[8].ToString();
			}

			return retcontact;
		}

		/// <summary>
		/// Setzt das Dopoly-Kontakthandle des Besitzers der übergebenen Domain
		/// </summary>
		/// <param name="domainName">Der Name der domain</param>
		/// <param name="handle1">Der neue Handle für den Owner</param>
		/// <param name="handle2">Der neue Handle für den Adminc</param>
		/// <param name="handle3">Der neue Handle für den Techc</param>
		/// <param name="handle4">Der neue Handle für den Billingc</param>
		private void SetDomainHandles(string domainName, 
			string handle1, 
			string handle2,
			string handle3,
			string handle4)
		{
			// The connection comes from Persistence and must go back through returnConnection,
			// which the finally block guarantees.
			SqlConnection dataConnection = Persistence.getConnection();
			try
			{
				string sqlstrsel =  "select count(*) from he_customerdomain where DomainName=@DomainName";
				SqlCommand sqlcmdsel = new SqlCommand(sqlstrsel , dataConnection);            
				sqlcmdsel.Parameters.Add("@DomainName" , domainName);
				SqlDataReader sr = sqlcmdsel.ExecuteReader();
				// The update runs only after the count query has returned a readable row;
				// otherwise the thrown exception is swallowed by the empty catch and nothing is
				// updated.
				if (!sr.HasRows || (!sr.Read()))
					throw new ArgumentException ("error reading domain count to update domain handles");
				sr.Close();
            
				// All four handle columns are overwritten together for every row with this
				// DomainName; values are passed as parameters, not spliced into the SQL.
				string sqlstr = "UPDATE he_customerdomain SET handle1 = @Handle1, handle2 =  @Handle2, handle3 =  @Handle3, handle4 =  @Handle4";
				sqlstr += " WHERE DomainName = @DomainName ";
				SqlCommand sqlcmd = new SqlCommand(sqlstr , dataConnection);
				sqlcmd.Parameters.Add("@Handle1" , handle1);            
				sqlcmd.Parameters.Add("@Handle2" , handle2);
				sqlcmd.Parameters.Add("@Handle3" , handle3);
				sqlcmd.Parameters.Add("@Handle4" , handle4);
				sqlcmd.Parameters.Add("@DomainName" , domainName);
				sqlcmd.ExecuteNonQuery();
			}
			catch
			{
				// Trotzdem nicht false zureuckgeben, da die Grundfunktion in Ordnung ist.
			}
			finally
			{
				// Runs whether the update succeeded, threw, or was never reached, so the
				// connection is returned in every case.
				Persistence.returnConnection (dataConnection);
			}
		}
		#endregion Dopoly-Funktionen

		#region WebMethods

		/// <summary>
		/// Status einer Domain-Registrierung zurückholen
		/// </summary>
		/// <param name="auth"></param>
		/// <param name="domainname"></param>
		/// <returns></returns>
		[WebMethod]
		public string GetDomainStatus(DS_User auth, string domainname)
		{
			// User überprüfen
			if (!IsAuthenticated(auth)) 
				return "";

			// The default covers both a missing STATUS line and any status other than the two
			// mapped below.
			string retstatus = "unknown";

			// Dopolyaccount checken 
			string requeststring = "command = StatusDomain&domain = ";
			requeststring += EncodeValue(domainname);
			string resultstring = "";
			string statuscode = "";
			statuscode = this.ExecuteDopolyCommand (requeststring , out resultstring);         

			//String ableiten
			string matchstring1 = "PROPERTY\\[STATUS\\]\\[0\\]=(.*)\\n";
			Match match = Regex.Match(resultstring, matchstring1);
			string status = "";
			if (match.Success)
			{
				status = match.Groups[1].ToString();
				// The comparison is against upper-case text because ExecuteDopolyCommand
				// upper-cases the whole reply; the result is translated to lower case for the
				// caller.
				if (status == "REQUESTED")
					retstatus = "requested";
				else if (status=="ACTIVE")
					retstatus = "active";
			}

			return retstatus;
		}

		/// <summary>
		/// Löscht die Domain dieses rechenzentrum
		/// </summary>
		/// <param name="auth">DV</param>
		/// <param name="domainname">Name der Domain</param>
		/// <returns>true wenn erfolgreich gelöscht wurde</returns>
		[WebMethod]
		public bool DeleteDomain(DS_User auth, string domainname)
		{
			// User überprüfen
			if (!IsAuthenticated(auth)) 
				return false;

			// Domain löschen und auf die Antwort warten
			string statuscode = "";
			string commandstring = "command = DeleteDomain&domain = ";
			commandstring += EncodeValue(domainname);
			string resultstring = "";
           
			statuscode = this.ExecuteDopolyCommand (commandstring , out resultstring);
			// Only "CODE=200" counts as deleted; "549", "530" and "" all return false.
			if (statuscode != "CODE=200")
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Ändert den Besitzer einer Domain für dieses Rechenzentrum
		/// </summary>
		/// <param name="auth">der User</param>
		/// <param name="domainname">Der Name der Domain deren Besitzer geändert werden soll</param>
		/// <param name="dopolydata">die für dieses Rechenzentrum Relevanten Daten. </param>
		/// <returns>true wenn die Domain erfolgreich geupdated wurde.</returns>
		[WebMethod]
		public bool ModifyDomainOwner(
			DS_User auth, 
			string domainname, 
			DS_DV_Dopoly dopolydata)
		{
			// User überprüfen
			if (!IsAuthenticated(auth)) 
				return false;
            
			// im ersten Schritt wird der OwerHandle geholt
			string ownerHandle = GetDopolyOwnerContactHandle(domainname);
			// Passt der Handle, dann Daten zu diesem Kontakt updaten
			if (ownerHandle != string.Empty)
			{
				// Contact aufbauen
				Contact_Dopoly requestcontact = new Contact_Dopoly();
				// fest codierte Felder
				requestcontact.Firstname = dopolydata.ContactTable[0].Firstname;				
				// ContactTable must hold at least one row; only row 0 is read, and further rows
				// are ignored.
				requestcontact.Lastname = dopolydata.ContactTable[0].Lastname;
				requestcontact.Street = dopolydata.ContactTable[0].Street;
				requestcontact.City = dopolydata.ContactTable[0].City;
				requestcontact.Zip = dopolydata.ContactTable[0].Zip;
				// Country is always sent as "DE" regardless of the input. Middlename,
				// Organization, State and Fax are not copied, so they go out with whatever
				// Contact_Dopoly holds by default.
				requestcontact.Country = "DE";
				requestcontact.Phone = dopolydata.ContactTable[0].Phone;				
				requestcontact.Email = dopolydata.ContactTable[0].Email;
				requestcontact.Title = dopolydata.ContactTable[0].Title;

				// Kontaktdaten bei Dopoly aktualisieren
				ownerHandle = this.ModifyContact (ownerHandle , requestcontact);

				// ownerHandle is reused here to hold ModifyContact's status, so true means the
				// modify reply contained "CODE=200".
				return ownerHandle == "CODE=200";
			}

			return false;
		}

		/// <summary>
		/// legt die domain "Domainname" in anlehnung an das oder die Angegbenen DV-Datensätze an. 
		/// es werden ein Kontakt oder auch drei Kontakte angelegt wenn es sich um 
		/// gewerbliche Adressen handelt. 
		/// </summary>
		/// <param name="auth">DV</param>
		/// <param name="domainname">Die Domain</param>
		/// <param name="dopolydata">nicht alle Kontakt bzw. Domain-Datensätze sind gültig
		/// Es sind ausserdem nia null Werte erlaubt, das Datum muss Dataset-Compilant sein</param>
		/// <returns>true wenn erfolgreich registriert wurde</returns>
		[WebMethod]
		public bool AddDomain(
			DS_User auth, 
			string domainname, 
			DS_DV_Dopoly dopolydata)
		{
			// User überprüfen
			if (!IsAuthenticated(auth)) 
				return false;

			// Werte für die zurückzugebende Fehlermeldung
			string ownerHandle = "";

			// Contact aufbauen
			Contact_Dopoly requestcontact = new Contact_Dopoly();
			// fest codierte Felder
			requestcontact.Firstname = dopolydata.ContactTable[0].Firstname;				
			// As in ModifyDomainOwner, only the first ContactTable row is used and the same fields
			// are copied.
			requestcontact.Lastname = dopolydata.ContactTable[0].Lastname;
			requestcontact.Street = dopolydata.ContactTable[0].Street;
			requestcontact.City = dopolydata.ContactTable[0].City;
			requestcontact.Zip = dopolydata.ContactTable[0].Zip;
			requestcontact.Country = "DE";
			requestcontact.Phone = dopolydata.ContactTable[0].Phone;				
			requestcontact.Email = dopolydata.ContactTable[0].Email;
			requestcontact.Title = dopolydata.ContactTable[0].Title;

			// Kontakt bei Dopoly abgeben um die Erzeugung eines Dopoly-Handles zu erhalten
			ownerHandle = this.AddContact (requestcontact);
                        
			// Stays "" when no owner handle was obtained, which sends control to the failure
			// branch below without any AddDomain request.
			string statuscode = "";
			// wenn der DoPoly Handle ongültig ist wird die Domain gar nicht bestellt
			if (ownerHandle != string.Empty)
			{
				string requeststring = "command = AddDomain&domain = ";
				requeststring += EncodeValue(domainname);
				requeststring += "&period = 1 ";           
				requeststring += "&ownercontact0 = ";
				requeststring += ownerHandle;
				requeststring += "&admincontact0 = ";
				// The configured setting is a format string with the owner handle as {0}. If it
				// contains "{0}", each domain gets a contact derived from its owner handle; if
				// not, the setting is used unchanged for every domain.
				requeststring += string.Format(
					ConfigurationSettings.AppSettings.Get("dopolyAdminCHandle"),
					ownerHandle);            
				requeststring += "&techcontact0 = ";
				requeststring += string.Format(
					ConfigurationSettings.AppSettings.Get("dopolyTechCHandle"),
					ownerHandle);            
				requeststring += "&billingcontact0 = ";
				requeststring += string.Format(
					ConfigurationSettings.AppSettings.Get("dopolyBillingCHandle"),
					ownerHandle);        
				requeststring += "&nameserver0 = ";
				requeststring += ConfigurationSettings.AppSettings.Get("dopolyNamserver1");            
				requeststring += "&nameserver1 = ";
				requeststring += ConfigurationSettings.AppSettings.Get("dopolyNamserver2");
				string resultstring = "";
				// A success here is recognized only by the "CODE=200" value; every other outcome
				// falls into the rollback below.
				statuscode = this.ExecuteDopolyCommand (requeststring , out resultstring);
			}
           
            
			// wenn wir einen Fehler zurückbekommen haben, deleten wir den 
			// erzeugten Kontakt hier wieder
			if (statuscode != "CODE=200")
			{
				// Undoes AddContact when the domain order failed so no orphan contact is left; the
				// delete result is not checked and the method returns false either way.
				if (ownerHandle != string.Empty)
				{
					string requeststring = "command = DeleteContact&contact  = ";
					requeststring += ownerHandle;
					statuscode = "";
					string resultstring = "";
					statuscode = this.ExecuteDopolyCommand (requeststring , out resultstring);
				}
				return false;
			}    
			else
			{
				// kontakthandles im domainrecord setzen
				SetDomainHandles(domainname, 
					ownerHandle, 
					string.Format(ConfigurationSettings.AppSettings.Get("dopolyAdminCHandle"), ownerHandle),
					string.Format(ConfigurationSettings.AppSettings.Get("dopolyTechCHandle"), ownerHandle),
					string.Format(ConfigurationSettings.AppSettings.Get("dopolyBillingCHandle"), ownerHandle));
			}
			// Reached after SetDomainHandles, which swallows its own errors, so true reports the
			// registration even if the handles were not stored in the database.
			return true;

		}
		#endregion WebMethods

		/// <summary>
		/// Test method
		/// </summary>
		[WebMethod]
		public void test()
		{
		}
	}

}
