/*
 * Exposes SOAP web methods that keep the he_customerdomain table for one customer, each first
 * checking the DS_User credentials with IsAuthenticated and returning false, null or -1 when they
 * are rejected. Domain data travels as a CustDomainDataset, of which only the first
 * CustDomainTable row is read. For updates, deletes and reads, Mandant and Kunde are taken from
 * the caller's first he_customer row, so those statements match only that customer's rows. Each
 * database method borrows a connection from Common.Persistence and hands it back, and every caught
 * exception is passed to SendErrorMail and then rethrown. AddDomainToGatewayProxies touches no
 * table and instead stores a Common.Task carrying a domain command as XML.
 */
namespace WebServices
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.Services;

	/// <summary>
	/// Zusammenfassung für CustDomainWebService.
	/// </summary>
	public class CustDomainWebService : WebServiceBase
	{
		/// <summary>
		/// Nothing assigns this container, so it stays null and Dispose only forwards to the base
		/// class.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public CustDomainWebService()
		{
			InitializeComponent();
		}

		#region Vom Komponenten-Designer generierter Code
		
		private void InitializeComponent()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Builds an ADD_DOMAIN command from the first domain row and stores it as a Modify task on
		/// Domains, so true means the task was inserted, not that any proxy was changed. Unlike the
		/// table methods, mandator and customer come from the dataset row here, not from auth.
		/// </summary>
		[WebMethod] 
		public bool AddDomainToGatewayProxies(CustDomainDataset custDomain, DS_User auth)
		{
			if(!IsAuthenticated(auth))
			{
				return false;
			}
			try
			{
				Common.HandleDomainsCommand cmd = new Common.HandleDomainsCommand();
				cmd.Action = Common.DomainAction.ADD_DOMAIN;
				cmd.Domain = custDomain.CustDomainTable[0].DomainName;
				// NameValueCollection.Get returns null for a missing key, so without the
				// DomainGatewayProxyCn setting the command carries a null Cn.
				cmd.Cn = System.Configuration.ConfigurationSettings.AppSettings.Get("DomainGatewayProxyCn");
				cmd.Mandator = custDomain.CustDomainTable[0].Mandant;
				cmd.Customer = custDomain.CustDomainTable[0].Kunde;
				cmd.User = auth.he_User[0].Name;
				Common.Task addTask = new Common.Task();
				addTask.Action = "Modify";
				addTask.ObjectTyp = "Domains";
				addTask.racf = auth.he_User[0].Name;
				addTask.AdminUserId = "-1";
				addTask.CompanyId = -1;
				addTask.Data = cmd.convertToXML();
				addTask.Message = String.Empty;
				addTask.insert();
			}
			catch(Exception e)
			{
				SendErrorMail(this,e);
				// The same exception object is rethrown after mailing, so the client receives a
				// SOAP fault rather than false.
				throw e;
			}
			return true;
		}

		/// <summary>
		/// Inserts a new domain row only if no row with the same DomainName exists; the check has
		/// no Mandant or Kunde filter, so a name stored for any customer is refused.
		/// </summary>
		[WebMethod] 
		public bool addCustDomain(CustDomainDataset custDomain, DS_User auth)
		{
			if(!IsAuthenticated(auth))
			{
				return false;
			}
			SqlConnection conn = null;
			try
			{
				conn = Common.Persistence.getConnection();
				String sqlCommand = "select count(*) from he_customerdomain where DomainName=@DomainName";
				SqlCommand cmd = new SqlCommand(sqlCommand,conn);
				cmd.Parameters.Add("@DomainName",custDomain.CustDomainTable[0].DomainName);
				SqlDataReader reader = cmd.ExecuteReader();
				// A missing count row becomes an exception, so count is never used unset.
				if(!reader.HasRows || !reader.Read())
				{
					throw new ArgumentException("error reading adopted domain count");
				}
				int count = reader.GetInt32(0);
				// The reader must be closed before cmd2 runs, because a SqlConnection without MARS
				// cannot execute another command while a reader is open on it.
				reader.Close();

				// Example: if the name is stored once, count is 1, the InvalidOperationException
				// passes through the catch and the caller gets a fault, not false.
				if(count != 0)
				{
					throw new InvalidOperationException("domain "+custDomain.CustDomainTable[0].DomainName+" already exists!");
				}
				
				// Mandant and Kunde are bound from auth, so any Mandant or Kunde in the dataset
				// row is ignored; CustDomainID is not supplied by this insert.
				String sqlCommand2 = "INSERT INTO he_customerdomain (Mandant,Kunde,DomainName,DomainType,Anrede,Vorname,Nachname,Strasse,PLZ,Ort,Telefon,EMail,RegistrierungsDatum,AuftragsDatum,Status,DomainOrigin) VALUES (@Mandant,@Kunde,@DomainName,@DomainType,@Anrede,@Vorname,@Nachname,@Strasse,@PLZ,@Ort,@Telefon,@EMail,@RegistrierungsDatum,@AuftragsDatum,@Status,@Origin)";
				SqlCommand cmd2 = new SqlCommand(sqlCommand2,conn);
				cmd2.Parameters.Add("@Mandant",auth.he_customer[0].Mandant);
				cmd2.Parameters.Add("@Kunde",auth.he_customer[0].Kunde);
				cmd2.Parameters.Add("@DomainName",custDomain.CustDomainTable[0].DomainName);
				cmd2.Parameters.Add("@DomainType",custDomain.CustDomainTable[0].DomainType);
				cmd2.Parameters.Add("@Anrede",custDomain.CustDomainTable[0].Anrede);
				cmd2.Parameters.Add("@Vorname",custDomain.CustDomainTable[0].Vorname);
				cmd2.Parameters.Add("@Nachname",custDomain.CustDomainTable[0].Nachname);
				cmd2.Parameters.Add("@Strasse",custDomain.CustDomainTable[0].Strasse);
				cmd2.Parameters.Add("@PLZ",custDomain.CustDomainTable[0].PLZ);
				cmd2.Parameters.Add("@Ort",custDomain.CustDomainTable[0].Ort);
				cmd2.Parameters.Add("@Telefon",custDomain.CustDomainTable[0].Telefon);
				cmd2.Parameters.Add("@EMail",custDomain.CustDomainTable[0].EMail);
				cmd2.Parameters.Add("@RegistrierungsDatum",custDomain.CustDomainTable[0].RegistrierungsDatum);
				cmd2.Parameters.Add("@AuftragsDatum",custDomain.CustDomainTable[0].AuftragsDatum);
				cmd2.Parameters.Add("@Status",custDomain.CustDomainTable[0].Status);
				cmd2.Parameters.Add("@Origin",custDomain.CustDomainTable[0].DomainOrigin);
				cmd2.ExecuteNonQuery();
				return true;
			}
			catch(Exception e)
			{
				SendErrorMail(this,e);
				throw e;
			}
			finally
			{
				// Runs on success and failure alike; conn is still null here if getConnection
				// itself threw.
				Common.Persistence.returnConnection(conn);
			}
		}

		/// <summary>
		/// Overwrites the row chosen by CustDomainID within the caller's Mandant and Kunde;
		/// AuftragsDatum, Mandant and Kunde are not in the SET list and keep their stored values.
		/// </summary>
		[WebMethod] 
		public bool updCustDomain(CustDomainDataset custDomain, DS_User auth)
		{
			if(!IsAuthenticated(auth))
			{
				return false;
			}
			SqlConnection conn = null;
			try
			{
				conn = Common.Persistence.getConnection();
				String sqlCommand = "UPDATE he_customerdomain SET DomainName=@DomainName,DomainType=@DomainType,Anrede=@Anrede,Vorname=@Vorname,Nachname=@Nachname,Strasse=@Strasse,PLZ=@PLZ,Ort=@Ort,Telefon=@Telefon,EMail=@EMail,RegistrierungsDatum=@RegistrierungsDatum,Status=@Status,DomainOrigin=@Origin where CustDomainID=@CustDomainID and Mandant=@Mandant and Kunde=@Kunde";
				SqlCommand cmd = new SqlCommand(sqlCommand,conn);
				cmd.Parameters.Add("@DomainName",custDomain.CustDomainTable[0].DomainName);
				cmd.Parameters.Add("@DomainType",custDomain.CustDomainTable[0].DomainType);
				cmd.Parameters.Add("@Anrede",custDomain.CustDomainTable[0].Anrede);
				cmd.Parameters.Add("@Vorname",custDomain.CustDomainTable[0].Vorname);
				cmd.Parameters.Add("@Nachname",custDomain.CustDomainTable[0].Nachname);
				cmd.Parameters.Add("@Strasse",custDomain.CustDomainTable[0].Strasse);
				cmd.Parameters.Add("@PLZ",custDomain.CustDomainTable[0].PLZ);
				cmd.Parameters.Add("@Ort",custDomain.CustDomainTable[0].Ort);
				cmd.Parameters.Add("@Telefon",custDomain.CustDomainTable[0].Telefon);
				cmd.Parameters.Add("@EMail",custDomain.CustDomainTable[0].EMail);
				cmd.Parameters.Add("@RegistrierungsDatum",custDomain.CustDomainTable[0].RegistrierungsDatum);
				cmd.Parameters.Add("@Status",custDomain.CustDomainTable[0].Status);
				cmd.Parameters.Add("@Origin",custDomain.CustDomainTable[0].DomainOrigin);
				cmd.Parameters.Add("@CustDomainID",custDomain.CustDomainTable[0].CustDomainID);
				cmd.Parameters.Add("@Mandant",auth.he_customer[0].Mandant);
				cmd.Parameters.Add("@Kunde",auth.he_customer[0].Kunde);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception e)
			{
				SendErrorMail(this,e);
				throw e;
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
		}

		/// <summary>
		/// Deletes by ID within the caller's Mandant and Kunde and returns true whether or not a
		/// row matched.
		/// </summary>
		[WebMethod] 
		public bool delCustDomain(int custDomainID, DS_User auth)
		{
			if(!IsAuthenticated(auth))
			{
				return false;
			}
			try
			{

				SqlConnection conn = Common.Persistence.getConnection();
				String sqlCommand = "DELETE from he_customerdomain WHERE CUSTDOMAINID=@CustDomainID AND MANDANT=@Mandant AND KUNDE=@Kunde";
				SqlCommand cmd = new SqlCommand(sqlCommand,conn);
				cmd.Parameters.Add("@CustDomainID",custDomainID);
				cmd.Parameters.Add("@Mandant",auth.he_customer[0].Mandant);
				cmd.Parameters.Add("@Kunde",auth.he_customer[0].Kunde);
				cmd.ExecuteNonQuery();
				Common.Persistence.returnConnection(conn);
				return true;
			}
			catch(Exception e)
			{
				SendErrorMail(this,e);
				throw e;
			}
			
		}

		/// <summary>
		/// Loads the row into an untyped DataSet and then copies it into a new typed
		/// CustDomainTableRow, so every selected column must also exist in CustDomainTable under
		/// the same name.
		/// </summary>
		[WebMethod] 
		public CustDomainDataset findByID(int custDomainID, DS_User auth)
		{
			if(!IsAuthenticated(auth))
			{
				return null;
			}
			SqlConnection conn = null;
			try
			{
				CustDomainDataset ds = new CustDomainDataset();
				
				conn = Common.Persistence.getConnection();
				string selectString = "SELECT CustDomainID,Mandant,Kunde,DomainName,DomainType,Anrede,Vorname,Nachname,Strasse,PLZ,Ort,Telefon,EMail,RegistrierungsDatum,AuftragsDatum,Status,DomainOrigin from he_customerdomain WHERE CUSTDOMAINID=@CustDomainID AND MANDANT=@Mandant AND KUNDE=@Kunde";
	            
				SqlCommand selectCommand = new SqlCommand(selectString,conn);
				selectCommand.Parameters.Add("@CustDomainID",custDomainID);
				selectCommand.Parameters.Add("@Mandant",auth.he_customer[0].Mandant);
				selectCommand.Parameters.Add("@Kunde",auth.he_customer[0].Kunde);

				SqlDataAdapter da = new SqlDataAdapter(selectCommand);
	            DataSet result = new DataSet();
				da.Fill(result);

				CustDomainDataset.CustDomainTableRow row = ds.CustDomainTable.NewCustDomainTableRow();
				foreach(DataColumn column in result.Tables[0].Columns)
				{
					// Only Rows[0] is copied; when no row matches, this index throws and the error
					// goes through SendErrorMail and is rethrown.
					row[column.ColumnName] = result.Tables[0].Rows[0][column.ColumnName];
				}
				ds.CustDomainTable.AddCustDomainTableRow(row);

				return ds;
			}
			catch(Exception e)
			{
				SendErrorMail(this,e);
				throw e;
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}

		}

		/// <summary>
		/// Counts the caller's rows with DomainType "2nd" and DomainOrigin 1; the byte cast makes
		/// SqlClient infer a tinyint parameter.
		/// </summary>
		[WebMethod] 
		public int GetAdopted2ndLevelDomainCount(DS_User auth)
		{
			if(!IsAuthenticated(auth))
			{
				return -1;
			}
			SqlConnection conn = Common.Persistence.getConnection();
			// -1 is returned only for rejected credentials, since every other path either sets the
			// count or throws.
			int adoptedCount = -1;
			try
			{
				String sqlCommand = "select count(*) from he_customerdomain where Mandant=@Mandator and Kunde=@Customer and DomainType=@DomainType and DomainOrigin=@DomainOrigin";
				SqlCommand cmd = new SqlCommand(sqlCommand,conn);
				cmd.Parameters.Add("@Mandator",auth.he_customer[0].Mandant);
				cmd.Parameters.Add("@Customer",auth.he_customer[0].Kunde);
				cmd.Parameters.Add("@DomainType","2nd");
				cmd.Parameters.Add("@DomainOrigin",(byte)1);
				SqlDataReader reader = cmd.ExecuteReader();
				if(!reader.HasRows || !reader.Read())
				{
					throw new ArgumentException("error reading adopted domain count");
				}
				adoptedCount = reader.GetInt32(0);
				reader.Close();
			}
			catch(Exception e)
			{
				SendErrorMail(this,e);
				throw e;				
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
			return adoptedCount;
		}

		/// <summary>
		/// Same query as GetAdopted2ndLevelDomainCount except DomainOrigin 2, so the two filters
		/// must be kept in step.
		/// </summary>
		[WebMethod] 
		public int GetNew2ndLevelDomainCount(DS_User auth)
		{
			if(!IsAuthenticated(auth))
			{
				return -1;
			}
			SqlConnection conn = Common.Persistence.getConnection();
			int newCount = -1;
			try
			{
				String sqlCommand = "select count(*) from he_customerdomain where Mandant=@Mandator and Kunde=@Customer and DomainType=@DomainType and DomainOrigin=@DomainOrigin";
				SqlCommand cmd = new SqlCommand(sqlCommand,conn);
				cmd.Parameters.Add("@Mandator",auth.he_customer[0].Mandant);
				cmd.Parameters.Add("@Customer",auth.he_customer[0].Kunde);
				cmd.Parameters.Add("@DomainType","2nd");
				cmd.Parameters.Add("@DomainOrigin",(byte)2);
				SqlDataReader reader = cmd.ExecuteReader();
				if(!reader.HasRows || !reader.Read())
				{
					throw new ArgumentException("error reading new domain count");
				}
				newCount = reader.GetInt32(0);
				reader.Close();
			}
			catch(Exception e)
			{
				SendErrorMail(this,e);
				throw e;
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
			return newCount;
		}

		/// <summary>
		/// select * fills the typed table directly; the adapter matches result columns to table
		/// columns by name, and an empty result leaves an empty table rather than null.
		/// </summary>
		[WebMethod]
		public CustDomainDataset GetAllDomains(DS_User auth)
		{
			if(!IsAuthenticated(auth))
			{
				return null;
			}
			SqlConnection conn = Common.Persistence.getConnection();
			CustDomainDataset ds = new CustDomainDataset();

			try
			{
				String sqlCommand = "select * from he_customerdomain where Mandant=@Mandator and Kunde=@Customer";
				SqlCommand cmd = new SqlCommand(sqlCommand,conn);
				cmd.Parameters.Add("@Mandator",auth.he_customer[0].Mandant);
				cmd.Parameters.Add("@Customer",auth.he_customer[0].Kunde);
				SqlDataAdapter da = new SqlDataAdapter(cmd);
	            da.Fill(ds.CustDomainTable);
			}
			catch(Exception e)
			{
				SendErrorMail(this,e);
				throw e;
			}
			finally
			{
				Common.Persistence.returnConnection(conn);
			}
        return ds;
		}
	}
}
