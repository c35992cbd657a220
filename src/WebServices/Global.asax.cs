/*
 * Hooks the ASP.NET application lifecycle for the web services. The constructor sends Trace output
 * to a WebTrace listener. Application_Start wraps the appSettings in a GlobalImpl and stores it in
 * the shared GlobalConfig.Instance. Application_Error turns any unhandled exception into a
 * plain-text report and mails it through SmtpDirect, using the mail server from that shared
 * configuration. Application_Start therefore has to run before the error handler can send mail. If
 * sending fails, the report is appended to a local text file instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Mail;
using System.Web.SessionState;
using Common;
using Common.Util;

namespace WebServices
{
    /// <summary>
    /// Summary description for Global.
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Global()
        {
            InitializeComponent();
            // Trace Listener des Frameworks entfernen
            // und mit eigenem Listener austauschen
            Trace.Listeners.Remove(Trace.Listeners[0]);
            // After the first registered listener is dropped, WebTrace is added, so later Trace
            // and Debug output in this process reaches it.
            Trace.Listeners.Add(new WebTrace());
        }	

        protected void Application_Start(Object sender, EventArgs e)
        {
            GlobalImpl gImpl = new GlobalImpl();
            // GlobalConfig.Instance.ConfigData is process-wide, so this object is what
            // Application_Error later reads MAIL_Server from.
            gImpl.Settings = System.Configuration.ConfigurationSettings.AppSettings;
            GlobalConfig.Instance.ConfigData = gImpl;
        }
 
        protected void Session_Start(Object sender, EventArgs e)
        {
 
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {

        }

        protected void Application_EndRequest(Object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {
 
        }

        protected void Application_Error(Object sender, EventArgs e)
        {
            Exception ex = Server.GetLastError();

            if (ex != null)
            {
                //Mail schicken
                string strContent = e.ToString() + "\r\n" + sender.ToString() + "\r\n";                       
                // The event sender is the application instance that raised the error. Request
                // details are added only when it is a Global with a Context; otherwise the report
                // holds just the event arguments and the exception chain.
                Global application = sender as Global;
                
                if (application != null && application.Context != null)
                {
                    if (application.Context.User != null && application.Context.User.Identity != null)
                        strContent += "User: " + application.Context.User.Identity.Name;
                    if (application.Context.Handler != null)
                        strContent += "Seite: " + application.Context.Handler.ToString();
                    // Request.Params combines the query string, form fields, cookies and server
                    // variables into one collection.
                    strContent += "\r\nParameter: " + application.Context.Request.Params.ToString();
                    strContent += "\r\nTimestamp: " + application.Context.Timestamp.ToString();

                    if (application.Context.Session != null)
                    {
                        strContent += "\r\nSession:\r\n\r\n";
                        // Each session value is added through string concatenation, so a null
                        // value appears as an empty string after its key.
                        foreach (string strKey in application.Context.Session.Keys)
                        {
                            strContent = strContent + strKey + ": " + application.Context.Session[strKey] + "\r\n";
                        }
                    }
                }
                // A do-while is enough because ex was checked for null above. It walks from the
                // outermost exception to the innermost, adding message, source and stack trace for
                // each.
                do
                {
                    strContent = strContent + "\r\n\r\n\r\n" + ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace;
                    ex = ex.InnerException;
                } while (ex != null);

                try
                {
                    MailMessage objMail = new MailMessage();
                    objMail.To = "error-report@mail.example";
                    objMail.From = "error-report@mail.example";
                    objMail.Subject = "Belvovex Fehler";
                    objMail.BodyFormat = MailFormat.Text;
                    objMail.Body = strContent;
                    // SmtpServer is set through the type name, so it is shared state. It is
                    // reassigned from configuration before every send.
                    SmtpDirect.SmtpServer = GlobalConfig.Instance.ConfigData.MAIL_Server;
                    SmtpDirect.Send(objMail);
                }
                catch (Exception thrownAway)
                {                    
                    // The mail failure's own exception chain is added to the same report. The
                    // whole text is then appended, not overwritten, because the StreamWriter is
                    // opened with append set to true.
                    ex = thrownAway;
                    do
                    {
                        strContent = strContent + "\r\n\r\n\r\n" + ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace;
                        ex = ex.InnerException;
                    } while (ex != null);
                    System.IO.StreamWriter sw = new System.IO.StreamWriter("C:\\Error.txt",true);
                    sw.WriteLine(strContent);
                    sw.Close();
                }
            }
        }
	
        protected void Session_End(Object sender, EventArgs e)
        {

        }
			
        protected void Application_End(Object sender, EventArgs e)
        {
 
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            components = new System.ComponentModel.Container();
        }
    }
}
