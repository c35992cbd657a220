/*
 * Base class for the web services that re-checks DS_User credentials and sends error mails naming
 * the calling type and method.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Web.Services;
using Common;
using Common.Exceptions;

namespace WebServices
{
	public class WebServiceBase : System.Web.Services.WebService
	{
		/// <summary>
		/// Needs exactly one mandant, customer and user row. It logs on again and succeeds only if
		/// every returned Kunde, Mandant and MANDANT key equals the supplied one.
		/// </summary>
		protected bool IsAuthenticated(DS_User auth){
			if (auth == null || auth.he_mandant == null || auth.he_mandant.Count != 1 || auth.he_customer == null || auth.he_customer.Count != 1 || auth.he_User == null || auth.he_User.Count != 1){
				return false;
			}
			he_login service = new he_login();
			DS_User user = service.he_logon(auth.he_User[0].Mandant, auth.he_User[0].Name, auth.he_User[0].Password);
			return user != null && user.he_User.Rows.Count == 1 && user.he_User[0].Kunde == auth.he_User[0].Kunde && user.he_customer[0].Kunde == auth.he_customer[0].Kunde
				&& user.he_customer[0].Mandant == auth.he_customer[0].Mandant && user.he_mandant[0].MANDANT == auth.he_mandant[0].MANDANT;
		}

		protected static void SendErrorMail(object source, Exception ex){
			StackTrace frame = new StackTrace(true);
			string method = string.Empty;
			string type = string.Empty;
			try{
				if (frame.FrameCount > 0){
					// Frame 0 is SendErrorMail itself, so frame 1 is its caller, for example
					// Authenticate. If anything throws, placeholder names fill the gaps and the
					// mail is still sent.
					method = frame.GetFrame(1).GetMethod().Name;
					type = (source.GetType().Namespace + "." + source.GetType().Name);
				}
			}
			catch{
				if (method == string.Empty){
					method = "Unknown Method";
				}
				if (type == string.Empty){
					type = "Unknown Type";
				}
			}
			SmtpDirect.sendErrorMail(ex, (type + " -> " + method));
		}
	}
}
