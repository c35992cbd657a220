/*
 * Web service for the address-book contacts of a customer in the directory. Each call
 * authenticates the DS_User and builds a distinguished name from the contact's display name
 * (escaped by EscapeDnValue), the customer OU Kunde and the mandant's LDAP_PFAD. find, findById
 * and remove work on the directory directly through CDOContact and CDOUser. add and change instead
 * store a Task record whose XML data holds a create or modify command, stamped with the date given
 * at construction. copy_in_Contact and copy_in_DS map between the DataSet row and the Contact
 * object. Errors are mailed with SendErrorMail and rethrown, except in IsContactLimitReached,
 * which answers true.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using Common;

namespace WebServices
{
    /// <summary>
    /// Summary description for Service1
    /// </summary>
    public class he_contact : WebServiceBase
    {        
        /// <summary>
        /// The parameterless constructor is the one used for web requests, so for service calls dt
        /// is the instance's creation time and ca9 is empty. The other constructors let code set a
        /// later task date and a CA9 value.
        /// </summary>
        protected he_login hl_login;             //Instanz von login zur authentifzierung
        protected DateTime dt;                   //Termindatum
        protected String ca9;
        
        public he_contact()
        {
            //CODEGEN: This call is required by the ASP.NET Web Services Designer
            InitializeComponent();
            hl_login = new he_login();
            dt = DateTime.Now;
            ca9 = String.Empty;
        }

        public he_contact(DateTime date)
        {
            //CODEGEN: This call is required by the ASP.NET Web Services Designer
            InitializeComponent();
            hl_login = new he_login();
            dt = date;
            ca9 = String.Empty;
        }

        public he_contact(DateTime date, string s_ca9)
        {
            //CODEGEN: This call is required by the ASP.NET Web Services Designer
            InitializeComponent();
            hl_login = new he_login();
            dt = date;
            ca9 = s_ca9;
        }

        /// <summary>
        /// Maskiert Backslash und Anführungszeichen für einen in Anführungszeichen gesetzten RDN-Wert.
        /// </summary>
        internal static string EscapeDnValue(string value)
        {
            // The backslash is doubled first, so the backslashes added before quotes are not
            // doubled again. For example, a"b\c becomes a\"b\\c. Only the CN value goes through
            // this; Kunde and LDAP_PFAD are placed in the DNs unchanged.
            if (value == null)
                return value;
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        #region Component Designer generated code
        
        //Required by the Web Services Designer 
        private IContainer components = null;
				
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
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);		
        }
		
        #endregion

        #region WebServices
        
        /// <summary>
        /// Prüft, ob die Nummer des Kunden ins Raster seines Pakets passt.
        /// </summary>
        [WebMethod]
        public bool IsContactLimitReached(DS_User auth)
        {
            try
            {
                if(!IsAuthenticated(auth))
                    return true;

                long maxContacts = auth.he_customer[0].MAX_CONTACTS;
                if (maxContacts == -1)
                    return false;

                // The count is taken below the customer's OU. For example, Kunde K1 gives "OU=K1,"
                // followed by the mandant's LDAP path.
                long contacts = CDOContact.GetCurrentContactCount(
                    String.Format("OU={0},{1}", auth.he_customer[0].Kunde, auth.he_mandant[0].LDAP_PFAD));

                return contacts >= maxContacts;
            }
            catch (Exception ex)
            {
                SendErrorMail(this, ex);
                return true;
            }
        }

        /// <summary>
        /// Löscht den Kontakt
        /// </summary>
        /// <param name="ds_s"> ds_s – Datenset mit zu löschendem Kontakt</param>
        /// <param name="ds_user"> ds_user – Lizenz und Userdaten</param>
        /// <returns>
        ///  true  - bei Erfolg
        ///  wirft einen Fehler bei auftretenden Problemen 
        ///	 </returns>
        [WebMethod]
        public bool remove(DS_Contact ds_s, DS_User ds_user)
        {
            try
            {
                hl_login.check_logon(ds_user);//authentifiziert den User -> bei false die Methode hier wird ein Error geworfen!!
								                
                DS_Contact.he_ContactRow contact = ds_s.he_Contact[0];

                // A display name of Max "M" yields CN="Max \"M\"" followed by the customer OU and
                // mandant path. Only the first row of ds_s is used.
                String userPath = string.Format("CN=\"{0}\", OU={1}, {2}", EscapeDnValue(contact.Displayname),  ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD);
					
                // Unlike add and change, removal is done on the directory at once and not stored
                // as a Task.
                CDOUser.deleteTree(userPath);//loescht den eintrag in unserem LDAP wo der Userpath hinzeigt. 

                return true;
            }
						
            catch (Exception ex)// fängt jeden Error ab und führt die ensprechenden anweisungen aus	
            {
                SendErrorMail(this, ex); 
                throw ex;	
            }
					
        }

        /// <summary>
        /// Ändert den Kontakt
        /// </summary>
        /// <param name="ds_s"> ds_s – enthält die geänderten Userdaten</param>
        /// <param name="ds_user"> ds_user – Lizenz und Userdaten</param>
        /// <returns>
        ///  true  - bei Erfolg
        ///  wirft einen Fehler bei auftretenden Problemen 
        ///	 </returns>
        [WebMethod]
        public bool change(DS_Contact ds_s, DS_User ds_user)
        {
            try
            {
                hl_login.check_logon(ds_user);
				
                DS_Contact.he_ContactRow contact = ds_s.he_Contact[0];
                String userPath = string.Format("CN=\"{0}\", OU={1}, {2}", EscapeDnValue(contact.Displayname),  ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD);				
                
                // The contact is loaded twice. User is then overwritten with the submitted row
                // data, while compairUser keeps the directory state, so the modify command holds
                // both the old and the new values.
                Contact User = CDOContact.getContactByPath(userPath,false); //mit allen infos da alles benötigt wird für das objekt
                Contact compairUser = CDOContact.getContactByPath(userPath,false);  
                User.OUFull = userPath;
                compairUser.OUFull = userPath;
				
                // copy_in_Contact also replaces the email list and sets CA9 from this instance.
                copy_in_Contact(contact, User); //Vergleich
				
                // DB Connection öffnen, um die Company_Id zu ermitteln
                System.Data.SqlClient.SqlConnection cnn = Persistence.getConnection();
              
                // holen der Company_Id
                string strSQL = "Select company_id from company where  companyname = @company ";
                System.Data.SqlClient.SqlCommand objComp = new  System.Data.SqlClient.SqlCommand(strSQL, cnn);
                // The company is looked up by the customer's Mandant name. If no row matches, the
                // null result fails the int cast and the catch takes over, as it does for any
                // database error. The connection is returned in finally either way.
                objComp.Parameters.Add("@company", ds_user.he_customer[0].Mandant);
                int CompanyID = 0;
                try
                {
                    CompanyID = (int) objComp.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    CompanyID=142; //Kunden ohne company werden auf demo gestellt
                }
                finally
                {
                    Persistence.returnConnection(cnn);
                }

                // AdminUserId "0" and the customer Kunde as racf identify the requester, and
                // Message holds the contact's DN.
                Task t=new Task();
                t.AdminUserId="0";
                t.CompanyId=CompanyID;
                t.racf=ds_user.he_customer[0].Kunde;
                t.Message=userPath;
                t.Action="Modify";
                t.ObjectTyp="Custom Recipient";
                ModifyCustomRecipientCommand mrc=new ModifyCustomRecipientCommand(User, 0,compairUser );
                // The modify command is stored as XML in the task's Data field.
                t.Data=mrc.convertToXML();
                
                t.TerminationDate=dt;
                // This method does not write to the directory itself; it returns true once the
                // task row is inserted.
                t.insert();
                
                return true;
            }
            catch (Exception ex)
            {
                SendErrorMail(this, ex);
                throw ex;
            }
        }

        #region Task database
		
        /// <summary>
        /// Erstellt den Kontakt
        /// </summary>
        /// <param name="ds_s"> ds_user – Userdaten</param>
        /// <param name="ds_user"> ds_user – Lizenz und Userdaten</param>
        /// <returns>
        ///  true  - bei Erfolg erfolg
        ///  wirft einen Fehler bei auftretenden Problemen 
        ///	 </returns>
        [WebMethod]
        public bool add(DS_Contact ds_s, DS_User ds_user)
        {
            try
            {
                // The Contact object is created before the logon check, but nothing is stored
                // unless check_logon passes.
                Contact cu = new Contact();

                hl_login.check_logon(ds_user);
				
                DS_Contact.he_ContactRow contact = ds_s.he_Contact[0];
                string userPath = string.Format("CN=\"{0}\", OU={1}, {2}",
                    EscapeDnValue(contact.Displayname), 
                    ds_user.he_customer[0].Kunde, 
                    ds_user.he_mandant[0].LDAP_PFAD);

                //Daten werden ins Contactobject kopiert. 	
                copy_in_Contact(contact, cu);
				
                cu.OUFull = userPath;
                // The format skips argument {0}, so the display name is not used. Kunde K1 gives
                // "OU=K1, " followed by the LDAP path, which is the folder above the contact.
                cu.OUFolder = string.Format("OU={1}, {2}",
                        contact.Displayname, 
                        ds_user.he_customer[0].Kunde, 
                        ds_user.he_mandant[0].LDAP_PFAD);
                
                //Gruppenangabe vereinfachen
                cu.memberof = new System.Collections.ArrayList();
                // The new contact becomes a member of the customer's address-book group. For
                // example, Kunde K1 gives "CN=GRP_K1_ADRESSBUCH, OU=K1, " followed by the mandant
                // path.
                cu.memberof.Add( string.Format("CN=GRP_{1}_ADRESSBUCH, OU={1}, {2}", contact.Displayname, ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD ) );
                              
                // DB Connection öffnen, um die Company_Id zu ermitteln
                System.Data.SqlClient.SqlConnection cnn = Persistence.getConnection();
              
                // holen der Company_Id
                string strSQL = "Select company_id from company where  companyname = @company ";
                System.Data.SqlClient.SqlCommand objComp = new  System.Data.SqlClient.SqlCommand(strSQL, cnn);
                objComp.Parameters.Add("@company", ds_user.he_customer[0].Mandant);
                int CompanyID = 0;
                try
                {
                    CompanyID = (int) objComp.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    CompanyID=142; //Kunden ohne company werden auf demo gestellt
                }
                finally
                {
                    Persistence.returnConnection(cnn);
                }


                Task t=new Task();
                t.AdminUserId="0";
                t.CompanyId=CompanyID;
                t.racf=ds_user.he_customer[0].Kunde;
                t.Message=userPath;
                t.Action="Create";
                t.ObjectTyp="Custom Recipient";

                CreateCustomRecipientCommand crc=new CreateCustomRecipientCommand(cu,true,"BelvoVex",0);
                // The create command is stored as XML in the task, as in change, but the Action is
                // "Create".
                t.Data=crc.convertToXML();
                
                t.TerminationDate=dt;
                t.insert();

                return true;
            }
            catch (Exception ex)// fängt jeden Error ab und führt die ensprechenden anweisungen aus
            {               
                SendErrorMail(this, ex);
                throw ex;
            }
        }

        #endregion		
        
        /// <summary>
        /// Methode um einen DS aus den Userdaten zu erstellen
        /// </summary>
        /// <param name="pattern">Pattert zur Suche</param>
        /// <returns></returns>
        [WebMethod]
        public DS_Contact find(string pattern, DS_User ds_user)
        {
            try
            {
                hl_login.check_logon(ds_user);
					
                // Each string returned by the search becomes a he_contact_list row that holds only
                // the display name. No matches give an empty table.
                ArrayList userList = CDOContact.findContactByName("OU=" + ds_user.he_customer[0].Kunde + ", " + ds_user.he_mandant[0].LDAP_PFAD, pattern);
                DS_Contact contacts = new DS_Contact();					
                foreach (string sDS in userList)
                {                        
                    DS_Contact.he_contact_listRow crow = contacts.he_contact_list.Newhe_contact_listRow();
                    crow.displayname = sDS;
                    contacts.he_contact_list.Addhe_contact_listRow(crow);					
                }
                // AcceptChanges marks the new rows as unchanged, so the client receives them
                // without pending insert state.
                contacts.AcceptChanges();
                return contacts;
            }
						
            catch (Exception ex)// fängt jeden Error ab und führt die ensprechenden anweisungen aus	
            {								
                SendErrorMail(this, ex);							
                throw ex;
            }
        }
		
        /// <summary>
        /// /// Kopiert die Daten aus dem Contact in die DataSet-Reihe
        /// </summary>
        /// <param name="C_row"> C_row – Datasetreihe</param>
        /// <param name="c"> c – Objekt</param>
        protected void copy_in_DS(DS_Contact.he_ContactRow C_row, Common.Contact c)
        {
            try			
            {
                C_row.Displayname = c.displayname;
                C_row.Firstname = c.firstname;
                C_row.Lastname = c.lastname;
                C_row.Description = c.description;
                C_row.Office = c.department;
                C_row.Street = c.street;
                C_row.City = c.city;
                C_row.Zip = c.zipcode;
                C_row.Phone = c.telefon;
                C_row.MobilePhone = c.mobil;
                C_row.Info = c.Memo;
                C_row.Street2 = c.Street2;
                //eMail		
                foreach(string email in c.emails)
                {
                    // The comparison is case-sensitive, so only the primary "SMTP:" entry fills
                    // eMail and the lowercase "smtp:" entries are skipped. If there are several
                    // primary entries, the last one wins.
                    if(email.Substring(0,5) == "SMTP:")
                    {
                        C_row.eMail = email.Substring (5);
                    }
                }
            }
            catch (Exception e)
            {
                SendErrorMail(this, e); 
                throw e;
            }

        }

        /// <summary>
        /// Kopiert die Daten aus dem DataSet in das Contactobject
        /// </summary>
        /// <param name="C_row"> C_row – Datasetreihe</param>
        /// <param name="c"> c – Objekt</param>
        protected void copy_in_Contact(DS_Contact.he_ContactRow C_row, Contact c)
        {					
            try
            {
                // Every null column becomes an empty string. racf is also filled from the display
                // name.
                c.displayname = C_row.IsDisplaynameNull() ? "" : C_row.Displayname;
                c.racf = C_row.IsDisplaynameNull() ? "" : C_row.Displayname;
                c.firstname = C_row.IsFirstnameNull() ? "" : C_row.Firstname;
                c.lastname = C_row.IsLastnameNull() ? "" : C_row.Lastname;
                c.description = C_row.IsDescriptionNull() ? "" : C_row.Description;
                c.department = C_row.IsOfficeNull() ? "" : C_row.Office;
                c.street = C_row.IsStreetNull() ? "" : C_row.Street;
                c.city = C_row.IsCityNull() ? "" : C_row.City;
                c.zipcode = C_row.IsZipNull() ? "" : C_row.Zip;
                c.telefon = C_row.IsPhoneNull() ? "" : C_row.Phone;
                c.mobil = C_row.IsMobilePhoneNull() ? "" : C_row.MobilePhone;
                c.Memo = C_row.IsInfoNull() ? "" : C_row.Info;
                c.Street2 = C_row.IsStreet2Null() ? "" : C_row.Street2;
                
                //eMail					
                c.email = C_row.eMail;
                // The email list is rebuilt from the single eMail column. An address x gives the
                // entries "SMTP:x" and "smtp:x", so any earlier addresses on the object are
                // dropped.
                c.emails = new ArrayList();
                c.emails.Add(string.Format("SMTP:{0}",C_row.eMail));
                c.emails.Add(string.Format("smtp:{0}",C_row.eMail));
                // CA9 comes from the constructor, so it is empty on web-service calls.
                c.CA9 = this.ca9;
            }
            catch (Exception e)
            {
                SendErrorMail(this, e);
                throw e;
            }

        }

        /// <summary>
        /// Liefert den DS mit den Daten des Contacts. 
        /// </summary>
        /// <param name="s_displayname"> displayname, unique </param>
        /// <param name="ds_user"> user/lizenzdaten </param>
        /// <returns>
        ///  DS_Contact - bei Erfolg mit Daten
        ///  wirft einen Fehler bei auftretenden Problemen 
        ///	 </returns>
        [WebMethod]
        public DS_Contact findById(string s_displayname, DS_User ds_user)
        {
            try
            {
                hl_login.check_logon(ds_user);
                string userPath;

                userPath = string.Format("CN=\"{0}\", OU={1}, {2}", EscapeDnValue(s_displayname),  ds_user.he_customer[0].Kunde, ds_user.he_mandant[0].LDAP_PFAD);
                Contact c_user = CDOContact.getContactByPath(userPath,false);

                DS_Contact returnUser = new DS_Contact();
                // An empty display name counts as not found: the method returns an empty
                // he_Contact table, not an error.
                if (c_user.displayname.Length > 0)
                {
                    DS_Contact.he_ContactRow user_row = returnUser.he_Contact.Newhe_ContactRow();
                    copy_in_DS(user_row, c_user);
                    returnUser.he_Contact.Addhe_ContactRow(user_row);
                }
                returnUser.AcceptChanges();
                return returnUser;
            }
            catch (Exception ex)// fängt jeden Error ab und führt die ensprechenden anweisungen aus	
            {								
                SendErrorMail(this, ex);
								
                throw ex;
            }
        }
        #endregion
    }
}
