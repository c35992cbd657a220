/*
 * Exposes SharePoint site and user administration as web methods for an authenticated customer.
 * The write methods never change a site or user directly. Each one fills a HandleMsg24SiteCommand
 * with the customer, mandator and default domain taken from the DS_User record, serializes it to
 * XML into a Task and inserts that task. The site methods then bring the he_sharepointalias table
 * in line with the change. Reads go through SharePointUtil, CDOUser and SQL on the alias and
 * customer-domain tables. Every web method first calls IsAuthenticated, takes a connection from
 * Persistence and returns it in finally, and mails and rethrows any exception.
 */
namespace WebServices {

    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.ComponentModel;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Web.Services;
    
	using Common;
    using Common.SharePoint;
    using Common.BusinessObjects;
    using Common.Commands;

    /// <summary>
    /// Web service whose methods all receive the caller's DS_User record. The customer key (Kunde),
    /// mandator (Mandant), default domain and LDAP path come from the first row of that record's
    /// tables, so an auth record with empty tables fails with an exception instead of a false or
    /// null result.
    /// </summary>
    public class SharePointWebService : WebServiceBase {

        /// <summary>
        /// Designer container; it stays null unless InitializeComponent adds components, and
        /// Dispose only disposes it when it was created.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public SharePointWebService() {
            // InitializeComponent has an empty body, so construction does no more than the base
            // class constructor.
            InitializeComponent();
        }

        #region Component Designer generated code
        
        private void InitializeComponent() {
        }

        /// <summary> 
        ///		Danach aufräumen, wenn alle Komponenten nicht mehr verwendet werden.
        /// </summary>
        protected override void Dispose( bool disposing ) {		
            // Managed components are released only on an explicit Dispose call (disposing true);
            // the base class is disposed in either case.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		
        #endregion

        /// <summary>
        /// Queues creation of a site for the caller's customer. True means the task row and the
        /// alias entry were written, not that the site exists yet. A failed authentication returns
        /// false, while any other failure throws.
        /// </summary>
        [WebMethod]
        public bool add( SharePointReference sharePointReference, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return false;
            }

            // The pooled connection is given back in finally on every path, including the early
            // return true and the rethrow.
            SqlConnection dbConnection = Persistence.getConnection();

            try {
            	    Site site              = new Site();
            	    // Only the first Reference row is read, and any further rows are ignored. The
            	    // storage space id is turned into its name through the getParameter web
            	    // method, so an unknown id makes FindByID return no row and the access to Name
            	    // throws.
            	    site.Quota             = getParameter( auth ).StorageSpace.FindByID( sharePointReference.Reference[0].StorageSpaceId ).Name;
                site.Link              = sharePointReference.Reference[0].Link;
                site.SiteAdmin         = sharePointReference.Reference[0].SiteAdminId;
                site.Title             = sharePointReference.Reference[0].Title;
                // LanguageId is parsed as a base-10 unsigned number: "1031" gives 1031, a null
                // string gives 0, and non-digits throw a FormatException.
                site.Language          = Convert.ToUInt32( sharePointReference.Reference[0].LanguageId, 10 );
                site.Template          = sharePointReference.Reference[0].Template;

                ArrayList users        = site.ExistingUsers;
                // Each permission row becomes one entry of the form "<Type> <ForUserId>", e.g.
                // type "T" for user "U" gives "T U", added to the list read from
                // site.ExistingUsers.
                foreach ( SharePointReference.PermissionsRow permissionRow in sharePointReference.Permissions.Rows ) {
                	  users.Add( string.Format( "{0} {1}", permissionRow.Type, permissionRow.ForUserId ) );
                }
            	
            	  HandleMsg24SiteCommand handleMsg24SiteCommand  = new HandleMsg24SiteCommand();
            	  handleMsg24SiteCommand.Site                    = site;
            	  handleMsg24SiteCommand.Customer                = auth.he_customer[0].Kunde;
            	  handleMsg24SiteCommand.Mandator                = auth.he_customer[0].Mandant;
            	  handleMsg24SiteCommand.DefaultDomain           = auth.he_mandant[0].DefaultDomain;
                handleMsg24SiteCommand.Action                  = SiteAction.CreateSite;
                // Only the create action passes the customer's MAX_SHAREPOINT limit along; change
                // and remove leave MaxSite unset.
                handleMsg24SiteCommand.MaxSite                 = auth.he_customer[0].MAX_SHAREPOINT;
                // The task record carries the fixed marker values -1 for admin user and company,
                // the command XML as payload and the object type "Msg24Site", which is the same
                // shape every write method here uses.
                Task task = new Task();
                task.AdminUserId = "-1";
                task.CompanyId   = -1;
                task.Data        = handleMsg24SiteCommand.convertToXML();
                task.Message     = String.Empty;
                task.Action      = "Create";
                task.ObjectTyp   = "Msg24Site";
                task.insert();

				// Runs after task.insert, so if the alias update throws, the task is already
				// stored even though the caller gets an exception.
				updateSharepointAlias( auth, site.Quota, site.Link );
                return true;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }

		/// <summary>
		/// Creates or updates the alias row that binds the customer's SharePoint site to a customer
		/// domain. Both values come from the first row of auth.SharepointAliasTable, not from the
		/// two string arguments. When auth is null or that table has no rows, nothing is written.
		/// </summary>
		private void updateSharepointAlias( DS_User auth, string sSharepointName, string sOriginalUrl )
		{
			SqlConnection dbConnection = Persistence.getConnection();
			try
			{
				if ( auth != null && auth.SharepointAliasTable.Rows.Count > 0 )
				{
					// The cast requires CustDomainId to hold an int; a DBNull value there throws
					// InvalidCastException.
					int   CustDomainId = (int) auth.SharepointAliasTable.Rows[0]["CustDomainId"];
					// The stored site id is the part after "/sites/<Kunde>_". For example
					// "x/sites/K1_team" with Kunde "K1" is stored as "team", which is the same
					// short form that deleteSharepointAlias and findUrlByAlias work with.
					string SiteId = GetSharepointSiteName( (string) auth.SharepointAliasTable.Rows[0]["SharepointSiteId"], auth.he_User[0].Kunde );
					int 		enty_count=0;
					string    SQL = "SELECT * FROM he_sharepointalias WHERE SharepointSiteId = @SiteId AND Mandant = @Mandant AND Kunde = @Kunde";
					SqlCommand dbCommand  = new SqlCommand( SQL, dbConnection );
					dbCommand.Parameters.Add( "@SiteId", SiteId );
					dbCommand.Parameters.Add( "@Mandant", auth.he_User[0].Mandant );
					dbCommand.Parameters.Add( "@Kunde", auth.he_User[0].Kunde );
					using ( SqlDataReader dataReader = dbCommand.ExecuteReader() )
					{
						// The loop stops after the first row, so enty_count is only ever 0 or 1
						// and serves as an existence flag.
						while ( dataReader.Read() )
						{
							enty_count++;
							break;
						}

						dataReader.Close();
					}
					// The existence check and the write are separate commands with no transaction
					// between them, which makes this an update-or-insert keyed on site id,
					// mandator and customer.
					if(enty_count>0)
					{
						SQL = "UPDATE he_sharepointalias SET CustDomainId = @DomainId WHERE SharepointSiteId = @SiteId AND Mandant = @Mandant AND Kunde = @Kunde";
					}
					else
					{
						SQL = "INSERT INTO he_sharepointalias ( CustDomainId, SharepointSiteId, Mandant, Kunde ) VALUES ( @DomainId, @SiteId, @Mandant, @Kunde )";
					}
					dbCommand = new SqlCommand( SQL, dbConnection );
					dbCommand.Parameters.Add( "@DomainId", CustDomainId );
					dbCommand.Parameters.Add( "@SiteId", SiteId );
					dbCommand.Parameters.Add( "@Mandant", auth.he_User[0].Mandant );
					dbCommand.Parameters.Add( "@Kunde", auth.he_User[0].Kunde );
					dbCommand.ExecuteNonQuery();
				}
			}
			catch ( Exception ex )
			{
				SendErrorMail( this, ex );
				throw ex;
			}
			finally
			{
				Persistence.returnConnection( dbConnection );
			}
		}
			
 
        /// <summary>
        /// Returns the CustDomainId bound to a site for the caller's customer. It returns -1 both
        /// when authentication fails and when no alias row matches, so callers cannot tell those
        /// cases apart.
        /// </summary>
        [WebMethod]
        public int GetSharepointAliasId( string sUri,  DS_User auth )
        {
            if ( ! IsAuthenticated( auth ) ) {
                return -1;
            }

            SqlConnection dbConnection = Persistence.getConnection();
            int  CustDomainId = -1;
            try
            {
            	    string sqlText = "SELECT * FROM he_sharepointAlias where Mandant = @Mandant and Kunde = @Kunde and SharepointSiteId = @SharepointSiteId";
            	    
            	    SqlCommand sqlCmd = new SqlCommand( sqlText, dbConnection );
					sqlCmd.Parameters.Add( "@Mandant", auth.he_User[0].Mandant );
					sqlCmd.Parameters.Add( "@Kunde", auth.he_User[0].Kunde );
                    // sUri is compared as given with the stored SharepointSiteId, and that column
                    // holds the short form produced by GetSharepointSiteName, so callers must pass
                    // that short form and not a full link.
                    sqlCmd.Parameters.Add( "@SharepointSiteId", sUri );
                    
                    SqlDataReader dataReader = sqlCmd.ExecuteReader();

					if ( ! dataReader.HasRows || ! dataReader.Read() ) 
					{
						CustDomainId = -1;
					}
					else
					{
						// Reads the fourth column of SELECT *, so the result depends on the column
						// order of he_sharepointAlias.
						CustDomainId = dataReader.GetInt32(3);
					}
					dataReader.Close();
            }
            catch ( Exception ex )
            {
                SendErrorMail( this, ex );
                throw ex;
            }
            finally
            {
                Persistence.returnConnection( dbConnection );
            }
            return CustDomainId;
        }
        
		/// <summary>
		/// Returns whatever follows the first "/sites/&lt;kunde&gt;_" in name. If the fragment is
		/// missing, IndexOf gives -1 and the substring starts at the fragment length minus one. For
		/// Kunde "K1" (fragment length 10) that is index 9, which throws when name is shorter than
		/// 9 characters.
		/// </summary>
		private string GetSharepointSiteName( string name, string kunde )
		{
			string siteId;
			string searchFragment;
			
			siteId = name;
			searchFragment = "/sites/" + kunde + "_";
			siteId = siteId.Substring(siteId.IndexOf(searchFragment) + searchFragment.Length);		
			return siteId;
		}        
		
		/// <summary>
		/// Lists the customer's domains that may be bound to a site, keeping DomainId itself
		/// selectable. Domains already bound to some other alias are left out.
		/// </summary>
		[WebMethod]
		public DataSet GetReducedDomainList( DS_User auth, int DomainId )
		{
            if ( ! IsAuthenticated( auth ) ) {
                return null;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try
            {
            		DataSet     ds = new DataSet();
					// Worked case: the customer has domains 5, 6 and 7 of type "3rd", aliases use
					// 5 and 6, and DomainId is 5. The subquery yields only 6, so the result is 5
					// and 7. Passing an id no alias uses, such as -1, excludes every bound domain.
					string sqlText = "SELECT CustDomainId, DomainName FROM he_CustomerDomain WHERE Mandant = @Mandant AND Kunde = @Kunde AND DomainType = @DomainType AND CustDomainId NOT IN (SELECT CustDomainId FROM he_SharepointAlias WHERE Mandant = @Mandant AND Kunde = @Kunde AND CustDomainID != @CustDomainId )";
					SqlDataAdapter sqlAdp = new SqlDataAdapter( sqlText, dbConnection );
					sqlAdp.SelectCommand.Parameters.Add( "@Mandant", auth.he_User[0].Mandant );
					sqlAdp.SelectCommand.Parameters.Add( "@Kunde", auth.he_User[0].Kunde );
					sqlAdp.SelectCommand.Parameters.Add( "@DomainType", "3rd" );
					sqlAdp.SelectCommand.Parameters.Add( "@CustDomainId", DomainId );
					sqlAdp.Fill( ds, "CustomerDomain" );
					// Returns null when authentication fails or when Fill leaves the data set
					// without any table.
					if(ds.Tables.Count > 0)
					{
						return ds;						
					}

            }
            catch ( Exception ex )
            {
                SendErrorMail( this, ex );
                throw ex;
            }
            finally
            {
                Persistence.returnConnection( dbConnection );
            }
			return null;
		}

		/// <summary>
		/// Queues a change of title, link, language, quota and permissions for an existing site and
		/// then refreshes the alias row. Unlike add, it sends no site admin or template, and
		/// MaxSite stays unset.
		/// </summary>
		[WebMethod]
		public bool change( SharePointReference sharePointReference, DS_User auth )
		{
            if ( ! IsAuthenticated( auth ) )
            {
                return false;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try {
            	    Site site = new Site();
            	    
            	    
            	    site.Quota              =     getParameter( auth ).StorageSpace.FindByID( sharePointReference.Reference[0].StorageSpaceId ).Name;
					site.Link               =     sharePointReference.Reference[0].Link;
					site.Title              =     sharePointReference.Reference[0].Title;
					site.Language           =     Convert.ToUInt32( sharePointReference.Reference[0].LanguageId, 10 );

            	    ArrayList users = site.ExistingUsers;
            	    foreach ( SharePointReference.PermissionsRow permissionRow in sharePointReference.Permissions.Rows ) {
                	    users.Add( String.Format( "{0} {1}", permissionRow.Type, permissionRow.ForUserId ) );
                    }
                HandleMsg24SiteCommand handleMsg24SiteCommand  =  new HandleMsg24SiteCommand();
                handleMsg24SiteCommand.Site                    =  site;
            	  handleMsg24SiteCommand.Customer                =  auth.he_customer[0].Kunde;
            	  handleMsg24SiteCommand.Mandator                =  auth.he_customer[0].Mandant;
            	  handleMsg24SiteCommand.DefaultDomain           =  auth.he_mandant[0].DefaultDomain;
                handleMsg24SiteCommand.Action                  =  SiteAction.ChangeSite;
                
                Task task         = new Task();
                task.AdminUserId  = "-1";
                task.CompanyId    = -1;
                task.Data         = handleMsg24SiteCommand.convertToXML();
                task.Message      = String.Empty;
                // The task action is "Create" here as in add, so the change is only distinguished
                // by SiteAction.ChangeSite inside the XML.
                task.Action       = "Create";
                task.ObjectTyp    = "Msg24Site";
                task.insert();

				updateSharepointAlias( auth, site.Quota, site.Link );
                return true;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }			
		}

        /// <summary>
        /// Queues deletion of the site named by the first Reference row and removes its alias row.
        /// Returns false only when authentication fails.
        /// </summary>
        [WebMethod]
        public bool remove( SharePointReference sharePointReference, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return false;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try {
            	Site site               = new Site();
            	// ReferenceId is what findById fills with the site link, so a reference obtained
            	// from find or findById can be passed back here unchanged.
            	site.Link = sharePointReference.Reference[0].ReferenceId;
            	HandleMsg24SiteCommand handleMsg24SiteCommand  = new HandleMsg24SiteCommand();
            	handleMsg24SiteCommand.Site              = site;
                handleMsg24SiteCommand.Customer          = auth.he_customer[0].Kunde;
                handleMsg24SiteCommand.Mandator          = auth.he_customer[0].Mandant;
                handleMsg24SiteCommand.DefaultDomain     = auth.he_mandant[0].DefaultDomain;
                handleMsg24SiteCommand.Action            = SiteAction.DeleteSite;
                
                Task task = new Task();
                task.AdminUserId = "-1";
                task.CompanyId   = -1;
                task.Data        = handleMsg24SiteCommand.convertToXML();
                task.Message     = String.Empty;
                task.Action      = "Create";
                task.ObjectTyp   = "Msg24Site";
                task.insert();
                // The alias is deleted right after the task is queued, before any processing of
                // that task.
                deleteSharepointAlias( site.Link,auth.he_customer[0].Kunde, auth.he_customer[0].Mandant );

                return true;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }
        
        /// <summary>
        /// Deletes the alias row of one site. The full link is reduced with GetSharepointSiteName
        /// so the key matches the short site id that updateSharepointAlias stores, and deleting a
        /// site with no alias row affects zero rows without error.
        /// </summary>
        private void deleteSharepointAlias( string sSharepointSiteId, string sKunde, string sMandant )
        {
			SqlConnection dbConnection = Persistence.getConnection();
			try
			{
				string SQL = "DELETE FROM he_sharepointalias WHERE SharepointSiteId = @SiteId AND Kunde = @Kunde AND Mandant = @Mandant";
			    SqlCommand dbCommand  = new SqlCommand( SQL, dbConnection );   
			    dbCommand.Parameters.Add( "@SiteId", GetSharepointSiteName(sSharepointSiteId,sKunde) );
				dbCommand.Parameters.Add( "@Kunde", sKunde );
				dbCommand.Parameters.Add( "@Mandant", sMandant );
				dbCommand.ExecuteNonQuery();
			}
			catch ( Exception ex )
			{
				SendErrorMail( this, ex );
				throw ex;
			}
			finally
			{
				Persistence.returnConnection( dbConnection );
			}
        }
        
        /// <summary>
        /// Finds the caller's sites whose path matches the pattern, restricted to names starting
        /// with "&lt;Kunde&gt;_". Each hit is loaded through findById and merged into a single
        /// result.
        /// </summary>
        [WebMethod]
        public SharePointReference find( string pattern, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return null;
            }
            
            SqlConnection dbConnection = Persistence.getConnection();
            
            try {
                SharePointReference sharePointReference = new SharePointReference();
                string sharePointUrl = GlobalConfig.Instance.ConfigData.SharePoint_Link.Substring( 0, GlobalConfig.Instance.ConfigData.SharePoint_Link.IndexOf( '/', 10 ) );
                SharePointUtil sharePointUtil = new SharePointUtil();
                // Builds SharePoint_Link + "/" + Kunde + "_" + pattern, and an empty pattern
                // becomes ".*". For Kunde "K1" and an empty pattern the tail is "/K1_.*".
                pattern = GlobalConfig.Instance.ConfigData.SharePoint_Link + "/" + auth.he_customer [0].Kunde + "_" + ( pattern == "" ? ".*" : pattern );
                // Cuts the string at the first '/' at or after index 10 of SharePoint_Link, which
                // drops the scheme and host and leaves a path-only pattern for
                // SharePointUtil.Find.
                pattern = pattern.Substring( GlobalConfig.Instance.ConfigData.SharePoint_Link.IndexOf( '/', 10 ) );
                StringCollection sharePointIdCollection = sharePointUtil.Find( pattern );

                foreach ( string sharePointId in sharePointIdCollection ) {
                    // findById returns an empty reference for ids outside the customer's prefix,
                    // so such hits add no rows to the merged result.
                    sharePointReference.Merge( findById( sharePointId, auth ) );
                }

                return sharePointReference;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }

        /// <summary>
        /// Passes the pattern to SharePointUtil.Find unchanged, with no customer prefix added.
        /// Restriction to the caller's own sites therefore rests only on the path check in
        /// findById.
        /// </summary>
        [WebMethod]
        public SharePointReference findSub( string pattern, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return null;
            }

            SqlConnection dbConnection = Persistence.getConnection();
            
            try {
                SharePointReference sharePointReference = new SharePointReference();
                string sharePointUrl = GlobalConfig.Instance.ConfigData.SharePoint_Link.Substring( 0, GlobalConfig.Instance.ConfigData.SharePoint_Link.IndexOf( '/', 10 ) );
                SharePointUtil sharePointUtil = new SharePointUtil();
                StringCollection sharePointIdCollection = sharePointUtil.Find( pattern );

                foreach ( string sharePointId in sharePointIdCollection ) {
                    sharePointReference.Merge( findById( sharePointId, auth ) );
                }

                return sharePointReference;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }

        /// <summary>
        /// Returns 0 when authentication fails. Otherwise it returns the count SharePointUtil
        /// reports for the customer key, and it opens no database connection.
        /// </summary>
        [WebMethod]
        public int count( DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return 0;
            }
            SharePointUtil sharePointUtil = new SharePointUtil();
            return sharePointUtil.Count( auth.he_customer[0].Kunde );
        }

		/// <summary>
		/// Reads the customer's MAX_SHAREPOINT_USER limit and returns 0 when authentication fails.
		/// </summary>
		[WebMethod]
		public int GetMaxUserCount( DS_User auth )
		{
			int maxUserCount = 0;
			if ( ! IsAuthenticated( auth ) ) {
				return 0;
			}

			SqlConnection dbConnection = Persistence.getConnection();

			try
			{
				string sql = "SELECT MAX_SHAREPOINT_USER FROM he_customer WHERE Mandant = @Mandant AND Kunde = @Kunde";
				SqlCommand dbCommand = new SqlCommand ( sql, dbConnection );
				dbCommand.Parameters.Add ( "@Mandant", auth.he_User[ 0 ].Mandant );
				dbCommand.Parameters.Add ( "@Kunde", auth.he_User[ 0 ].Kunde );
				object result = dbCommand.ExecuteScalar();
				// With no matching customer, ExecuteScalar returns null, which passes this test,
				// and Convert.ToInt32(null) yields 0. A NULL column value skips the conversion and
				// also leaves 0.
				if ( result != System.DBNull.Value )
				{
					maxUserCount = Convert.ToInt32 ( result );
				}
			}
			catch (Exception ex )
			{
				SendErrorMail ( this, ex );
				throw ex;
			}
			finally
			{
				Persistence.returnConnection ( dbConnection );
			}

			return maxUserCount;
		}


        /// <summary>
        /// Loads one site with its permissions into a SharePointReference. It returns an empty
        /// reference, not null, when the id lies outside the caller's customer, and null only when
        /// authentication fails.
        /// </summary>
        [WebMethod]
        public SharePointReference findById( object id, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return null;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try {
                SharePointReference             sharePointReference             =    new SharePointReference();
                SharePointUtil                  sharePointUtil = new SharePointUtil();

                // nur Sites des angemeldeten Kunden: ihr Pfad beginnt mit dem von SharePoint_Link und "/<Kunde>_"
                string sitePath = new Uri( new Uri( GlobalConfig.Instance.ConfigData.SharePoint_Link ), id.ToString () ).AbsolutePath;
                // A relative id is resolved against SharePoint_Link by URI rules, while an
                // absolute id keeps its own path. For a link with path "/sites" and Kunde "K1",
                // the prefix is "/sites/K1_", so "/sites/K2_x" is rejected; the case of the
                // letters is ignored.
                if ( ! sitePath.StartsWith( new Uri( GlobalConfig.Instance.ConfigData.SharePoint_Link ).AbsolutePath.TrimEnd( '/' ) + "/" + auth.he_customer[0].Kunde + "_", StringComparison.OrdinalIgnoreCase ) ) {
                    return sharePointReference;
                }

                string language = null, link = null, title = null, template = null, storageSpaceId = null;
                ArrayList permission = null;
                // The directory search base is "OU=<Kunde>,<LDAP_PFAD>", which limits the lookup
                // to the customer's organizational unit. The out values arrive as strings, and
                // permission is a list of object arrays.
                sharePointUtil.FindSiteByID( id.ToString (), String.Format( "OU={0},{1}",auth.he_customer[0].Kunde,auth.he_mandant[0].LDAP_PFAD), out storageSpaceId, out language, out link, out template, out title, out template, out permission );

                // SharePointReference
                SharePointReference.ReferenceRow sharePointReferenceRow;
                sharePointReferenceRow                                          = sharePointReference.Reference.NewReferenceRow();
                sharePointReferenceRow.LanguageId                               = language;
                sharePointReferenceRow.Link                                     = link;
                sharePointReferenceRow.Title                                    = title;
                // The link doubles as the reference id, which remove later reads from ReferenceId.
                sharePointReferenceRow.ReferenceId                              = link;
                sharePointReferenceRow.StorageSpaceId                           = storageSpaceId;
                sharePointReference.Reference.AddReferenceRow( sharePointReferenceRow );

                // Permissions
                if ( permission != null ) {
                    // Each permission entry is an object array whose element 0 is the user id and
                    // element 1 the permission type. Both are cast to string, so other element
                    // types throw InvalidCastException.
                    foreach ( Object[] p in permission ) {
                        SharePointReference.PermissionsRow permissionRow;
                        permissionRow                                           = sharePointReference.Permissions.NewPermissionsRow();
                        permissionRow.ForUserId                                 = ( string )p[0];
                        permissionRow.Type                                      = ( string )p[1];
                        sharePointReference.Permissions.AddPermissionsRow( permissionRow );
                    }
                }

                return sharePointReference;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }
        
        /// <summary>
        /// Maps a domain alias to the full site URL. It takes no auth record and makes no
        /// authentication check. It returns null when the domain is unknown, no alias row points to
        /// it, or the SharepointURL parameter is missing.
        /// </summary>
        [WebMethod]
        public String findUrlByAlias( string sAlias ) {
            SqlConnection dbConnection = Persistence.getConnection();

            try {
            	    string sqlText = "SELECT * FROM he_customerdomain WHERE DomainName = @DomainName";
            	    SqlCommand sqlCmd = new SqlCommand( sqlText, dbConnection );
                sqlCmd.Parameters.Add( "@DomainName", sAlias );
                
                SqlDataReader dataReader = sqlCmd.ExecuteReader();
				int custDomainId = -1;

				while ( dataReader.Read() ) {
				    // Takes column 0 of the first matching domain row as CustDomainId, so the
				    // lookup depends on the table's column order. -1 serves as the "not found"
				    // marker.
				    custDomainId = dataReader.GetInt32( 0 );
                    break;
                }
                dataReader.Close();
                
                if ( custDomainId  != -1 ) {
                    // Rebuilds the site folder name from the short id stored by
                    // updateSharepointAlias, so Kunde "K1" and site id "team" give "K1_team".
                    sqlText = "SELECT Kunde+'_'+SharepointSiteId FROM he_SharepointAlias WHERE CustDomainId = @CustDomainId";
                    sqlCmd = new SqlCommand( sqlText, dbConnection );
                    sqlCmd.Parameters.Add( "@CustDomainId", custDomainId );
                    Object result = sqlCmd.ExecuteScalar();
                    // Checks for both results: null when no alias row exists, and DBNull when the
                    // concatenation yields NULL.
                    if ( result != System.DBNull.Value && result != null ) {
                        string sharepointSiteId = result as string;
                        string sharePointUrl = Parameter.FindParameter( "*", "SharepointURL", "*", "SharePoint_Link" ) as string;
						if ( sharePointUrl == null ) {
							return null;
						}
						// Ensures exactly one separating slash before the site name. A base ending
						// in "/sites" becomes "/sites/", which gives ".../sites/K1_team".
						if ( sharePointUrl[sharePointUrl.Length - 1] != '/' ) {
							sharePointUrl = sharePointUrl + '/';
						}
                        return sharePointUrl + sharepointSiteId ;
                    }
                }
                
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }

            return null;
        }

        /// <summary>
        /// Queues creation of a SharePoint user from the first row of sharePointUser. The row's
        /// InitialPassword becomes the user's password.
        /// </summary>
        [WebMethod]
        public bool addUser( SharePointUser sharePointUser, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return false;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try {
                Common.BusinessObjects.SharePointUser user =  new Common.BusinessObjects.SharePointUser();
                user.Email = sharePointUser.User[0].eMail;
                user.FirstName = sharePointUser.User[0].FirstName;
                user.LastName = sharePointUser.User[0].LastName;
                user.Password = sharePointUser.User[0].InitialPassword;
                user.UserPrincipalName = sharePointUser.User[0].userPrincipalName;
            	HandleMsg24SiteCommand handleMsg24SiteCommand       = new HandleMsg24SiteCommand();
            	handleMsg24SiteCommand.SharePointUser               = user;
            	handleMsg24SiteCommand.Customer                     = auth.he_customer[0].Kunde;
            	handleMsg24SiteCommand.Mandator                     = auth.he_customer[0].Mandant;
            	handleMsg24SiteCommand.DefaultDomain                = auth.he_mandant[0].DefaultDomain;
                handleMsg24SiteCommand.Action                       = SiteAction.CreateUser;
                
                Task task = new Task();
                task.AdminUserId = "-1";
                task.CompanyId   = -1;
                task.Data        = handleMsg24SiteCommand.convertToXML();
                task.Message     = String.Empty;
                task.Action      = "Create";
                task.ObjectTyp   = "Msg24Site";
                task.insert();
                return true;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }

        /// <summary>
        /// Queues an update of a user's mail, name and principal name, keyed by UserId. Password is
        /// left null here; changeUserPassword sends the password with the same ChangeUser action
        /// and task action "Modify".
        /// </summary>
        [WebMethod]
        public bool changeUser( SharePointUser sharePointUser, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return false;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try {
                Common.BusinessObjects.SharePointUser user = new Common.BusinessObjects.SharePointUser();
                user.UserId = sharePointUser.User[0].UserId;
                user.Email = sharePointUser.User[0].eMail;
                user.FirstName = sharePointUser.User[0].FirstName;
                user.LastName = sharePointUser.User[0].LastName;
                user.Password = null;
                user.UserPrincipalName = sharePointUser.User[0].userPrincipalName;
                HandleMsg24SiteCommand handleMsg24SiteCommand =  new HandleMsg24SiteCommand();
                handleMsg24SiteCommand.SharePointUser          =  user;
            	  handleMsg24SiteCommand.Customer                =  auth.he_customer[0].Kunde;
            	  handleMsg24SiteCommand.Mandator                =  auth.he_customer[0].Mandant;
            	  handleMsg24SiteCommand.DefaultDomain           =  auth.he_mandant[0].DefaultDomain;
                handleMsg24SiteCommand.Action                  =  SiteAction.ChangeUser;
                
                Task task = new Task();
                task.AdminUserId = "-1";
                task.CompanyId   = -1;
                task.Data        = handleMsg24SiteCommand.convertToXML();
                task.Message     = String.Empty;
                task.Action      = "Modify";
                task.ObjectTyp   = "Msg24Site";
                task.insert();
                return true;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }

        /// <summary>
        /// Sends only UserId and the new password, so the other user fields of the command stay
        /// unset.
        /// </summary>
        [WebMethod]
        public bool changeUserPassword( SharePointUser sharePointUser, string pwd, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return false;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try {
                Common.BusinessObjects.SharePointUser user = new Common.BusinessObjects.SharePointUser();
                user.UserId = sharePointUser.User[0].UserId;
                user.Password = pwd;
                HandleMsg24SiteCommand handleMsg24SiteCommand =  new HandleMsg24SiteCommand();
                handleMsg24SiteCommand.SharePointUser =  user;
            	handleMsg24SiteCommand.Customer                =  auth.he_customer[0].Kunde;
            	handleMsg24SiteCommand.Mandator                =  auth.he_customer[0].Mandant;
            	handleMsg24SiteCommand.DefaultDomain           =  auth.he_mandant[0].DefaultDomain;
                handleMsg24SiteCommand.Action                  =  SiteAction.ChangeUser;
                
                Task task = new Task();
                task.AdminUserId = "-1";
                task.CompanyId   = -1;
                task.Data        = handleMsg24SiteCommand.convertToXML();
                task.Message     = String.Empty;
                task.Action      = "Modify";
                task.ObjectTyp   = "Msg24Site";
                task.insert();
                return true;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }

        /// <summary>
        /// Queues deletion of the user with the first row's UserId. It is the only write here whose
        /// task action is "Delete".
        /// </summary>
        [WebMethod]
        public bool removeUser( SharePointUser sharePointUser, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return false;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try {
                Common.BusinessObjects.SharePointUser user = new Common.BusinessObjects.SharePointUser();
                user.UserId = sharePointUser.User[0].UserId;
                HandleMsg24SiteCommand handleMsg24SiteCommand =  new HandleMsg24SiteCommand();
                handleMsg24SiteCommand.SharePointUser =  user;
            	handleMsg24SiteCommand.Customer                =  auth.he_customer[0].Kunde;
            	handleMsg24SiteCommand.Mandator                =  auth.he_customer[0].Mandant;
            	handleMsg24SiteCommand.DefaultDomain           =  auth.he_mandant[0].DefaultDomain;
                handleMsg24SiteCommand.Action                  =  SiteAction.DeleteUser;
                
                Task task = new Task();
                task.AdminUserId = "-1";
                task.CompanyId   = -1;
                task.Data        = handleMsg24SiteCommand.convertToXML();
                task.Message     = String.Empty;
                task.Action      = "Delete";
                task.ObjectTyp   = "Msg24Site";
                task.insert();
                return true;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }

        /// <summary>
        /// Searches the customer's organizational unit for users matching the pattern, requesting
        /// the directory attributes sn, givenName and mail.
        /// </summary>
        [WebMethod]
        public SharePointUser findUser( string pattern, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return null;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try {
                SharePointUser sharePointUser = new SharePointUser();
                IList attributeList = new ArrayList();
                attributeList.Add ("sn");
                attributeList.Add ("givenName");
                attributeList.Add ("mail");
                IList result =  CDOUser.FindSharePointUserByPattern( pattern,  attributeList, String.Format( "OU={0},{1}",auth.he_customer[0].Kunde,auth.he_mandant[0].LDAP_PFAD ));
                foreach ( Common.BusinessObjects.SharePointUser u in result ) {
                    // AddUserRow takes its values by position, so this argument order must follow
                    // the column order of the typed User table. Columns with no source are filled
                    // with empty strings.
                    sharePointUser.User.AddUserRow( u.UserId, String.Empty, String.Empty, u.FirstName, u.LastName, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, u.Email, String.Empty, String.Empty, String.Empty, u.UserPrincipalName );
                }
                return sharePointUser;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }

        [WebMethod]
        public SharePointUser findUserById( object id, DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return null;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try {
                SharePointUser              sharePointUser              =   new SharePointUser();
                // FindSharePointUserById receives the search base first and the id second, which
                // is the reverse of the order used in findUser.
                Common.BusinessObjects.SharePointUser u                    =   CDOUser.FindSharePointUserById(  String.Format( "OU={0},{1}",auth.he_customer[0].Kunde,auth.he_mandant[0].LDAP_PFAD ), id.ToString());
                if ( u != null ) {
                    // Same positional fill as findUser, except the last column (userPrincipalName
                    // there) is left empty. A null result from the directory gives an empty
                    // SharePointUser instead of null.
                    sharePointUser.User.AddUserRow( u.UserId, String.Empty, String.Empty, u.FirstName, u.LastName, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, u.Email, String.Empty, String.Empty, String.Empty, String.Empty );
                }
                
                return sharePointUser;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }

        /// <summary>
        /// Returns the SharePoint parameter set, such as the storage spaces add and change resolve
        /// by id, copied into a new SharePointParameter with Merge.
        /// </summary>
        [WebMethod]
        public SharePointParameter getParameter( DS_User auth ) {
            if ( ! IsAuthenticated( auth ) ) {
                return null;
            }

            SqlConnection dbConnection = Persistence.getConnection();

            try {
                SharePointParameter sharePointParameter                   = new SharePointParameter();
                SharePointUtil sharePointUtil                             = new SharePointUtil();
                sharePointParameter.Merge( sharePointUtil.Parameter () );
                return sharePointParameter;
            } catch ( Exception ex ) {
                SendErrorMail( this, ex );
                throw ex;
            } finally {
                Persistence.returnConnection( dbConnection );
            }
        }
    }
}
