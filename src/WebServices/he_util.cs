/*
 * Serves link and menu entries for a page from he_links. Both web methods cut the mandator's
 * INTERN_LINK length off the page name. They then query through a chain of fallback languages and
 * return the first non-empty result.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Mail;
using System.Xml.Serialization;
 
namespace WebServices {
	public class he_util : WebServiceBase {

 		private System.ComponentModel.IContainer components = null;
  
		public he_util() {
			InitializeComponent();
		}
		
		private void InitializeComponent() {
		}

		protected override void Dispose( bool disposing ) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each row's Link is prefixed in SQL with EXTERN_LINK, or with nothing when that parameter
		/// is null; rows for mandator '*' and for the given mandator are both returned.
		/// </summary>
		[WebMethod()]
		public DS_Util GetLinks(string language, string mandator, string pageName) {
			DS_Util outputDS = new DS_Util();
			SqlConnection connection = null;
			try {
				connection = Common.Persistence.getConnection();
				ParameterWebService util = new ParameterWebService();
				string internLink = util.getParameter("INTERN_LINK", mandator, language);
				string externLink = util.getParameter("EXTERN_LINK", mandator, language);
				string page = null;
				// Drops the first INTERN_LINK.Length characters of pageName; e.g. prefix /app and
				// page /app/home.aspx gives /home.aspx. A page no longer than the prefix is used
				// whole.
				if (pageName.Length > internLink.Length) {
					page = pageName.Substring(internLink.Length);
				}
				else {
					page = pageName;
				}
				// Tries the full language, then its part before the first '-', then "*": de-CH
				// gives de-CH, de, *, while de alone is queried twice before "*".
				string[] langs = new String[3] { language, language.Split('-')[0], "*" };
				foreach (string lang in langs) {
					string statementLinks = "select Pos, @ExternLink+Link as Link, Text from he_links where Sprache=@Language and Pfad=@Path and Mandant in ('*', @mandator)";
					SqlCommand commandLinks = new SqlCommand(statementLinks, connection);
					commandLinks.Parameters.Add("@ExternLink", externLink == null ? string.Empty : externLink);
					commandLinks.Parameters.Add("@Language", lang);
					commandLinks.Parameters.Add("@Path", page);
					commandLinks.Parameters.Add("@mandator", mandator);
					SqlDataAdapter daLinks = new SqlDataAdapter(commandLinks);	
					daLinks.Fill(outputDS.he_links);
					// Abbruchbedingung
					// Daten wurden gefunden
					if (outputDS.he_links.Rows.Count > 0) {
						// Stops at the first language that returned rows, so rows from later
						// fallbacks are never mixed in.
						return outputDS; 
					}
				}
				return outputDS; 
			}
			catch (Exception ex) {
				SendErrorMail(this,ex);
				throw ex;
			}
			finally {
				Common.Persistence.returnConnection(connection);
			}
		}

		/// <summary>
		/// Same lookup as GetLinks, restricted to rows with IsMenuItem = 1 and filling the MenuItem
		/// table; Link comes back without the EXTERN_LINK prefix.
		/// </summary>
		[WebMethod()]
		public DS_Util GetMenuItems(string language, string mandator, string pageName) {
			DS_Util outputDS = new DS_Util();
			SqlConnection connection = null;
			try {
				connection = Common.Persistence.getConnection();
				ParameterWebService util = new ParameterWebService();
				string internLink = util.getParameter("INTERN_LINK", mandator, language);
				string page = null;
				if (pageName.Length > internLink.Length) {
					page = pageName.Substring(internLink.Length);
				}
				else {
					page = pageName;
				}

				string[] langs = new String[3] { language, language.Split('-')[0], "*" };
				foreach (string lang in langs) {
					string statementMenuItems = "SELECT Pos, Text, Link, ImageUrl, Inhalt FROM he_links where Sprache=@Language and Pfad=@Path and Mandant in ('*', @mandator) and IsMenuItem = 1";
					SqlCommand commandMenuItems = new SqlCommand(statementMenuItems, connection);
					commandMenuItems.Parameters.Add("@Language", lang);
					commandMenuItems.Parameters.Add("@Path", page);
					commandMenuItems.Parameters.Add("@mandator", mandator);
					SqlDataAdapter daMenuItems = new SqlDataAdapter(commandMenuItems);	
					daMenuItems.Fill(outputDS.MenuItem);			
					// Abbruchbedingung
					// Daten wurden gefunden
					if (outputDS.MenuItem.Count > 0) {
						return outputDS; 
					}
				}
				return outputDS; 
			}
			catch (Exception ex) {
				SendErrorMail(this,ex);
				throw ex;
			}
			finally {
				Common.Persistence.returnConnection(connection);
			}
		}
    }
}
