/*
 * Sends a user's forgotten password by SMS, by email or to a customer service mailbox, and
 * forwards SMS texts for authenticated callers. Both sendPWD overloads load the user row for a
 * Mandant and name, replace null contact fields with empty strings, and pick a channel. They then
 * build the subject and body from message texts keyed by the reason number and pass them to
 * sendPWDMail. SMS is sent as an email to an address built from the SMS_Gateway format. Every send
 * ends in the five-argument sendMail, which sends a plain-text MailMessage through
 * Common.SmtpDirect. Failures are reported with SendErrorMail and returned as false instead of
 * being thrown.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Common;
using System.Web.Mail;
using Common.Logics;

namespace WebServices
{
	public class MailWebService : WebServiceBase
	{
        /// <summary>
        /// Only SMS and EMAIL are tested in the channel-choosing sendPWD, so any other value,
        /// LETTER included, sends to the customer service mailbox.
        /// </summary>
        public enum MailChannel { EMAIL, SMS, LETTER }


        /// <summary>
        /// Nothing in this class assigns components, so Dispose only disposes it if it was set
        /// elsewhere.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		public MailWebService()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        // Versand mit bevorzugtem Übertragungsweg
        public bool sendPWD(string strMandant, string strUser, int iReason, string strLanguage, MailChannel preferedChannel)
        {
            string strBetreff = string.Empty;
            string strBody = string.Empty;
            string strFilename = string.Empty;
            ParameterWebService PWS = new ParameterWebService();
            // Declared outside the try so the finally block can return the connection on every
            // path, including when an exception is thrown.
            SqlConnection SQLCon = null;
            try
            {
                bool bSend = false;
                AdminUserDataSet DS = new AdminUserDataSet();
                SQLCon = Common.Persistence.getConnection();
				
                #region get User
                // The Mandant and user name are passed as parameters, not joined into the SQL
                // text.
                string SQLText = "SELECT * FROM he_User WHERE MANDANT=@Mandant AND NAME=@Name";
                SqlCommand SQLCom = new SqlCommand(SQLText, SQLCon);
                SQLCom.Parameters.Add("@Mandant", strMandant);
                SQLCom.Parameters.Add("@Name", strUser);
                SqlDataAdapter SQLAd = new SqlDataAdapter(SQLCom);
                SQLAd.Fill(DS.AdminUserTable);

                SQLText="SELECT * FROM he_customeraddress WHERE MANDANT = @Mandant AND KUNDE = @Kunde";
                // The command and adapter are reused, so @Mandant and @Name stay attached and only
                // @Kunde is added for the address query.
                SQLCom.CommandText = SQLText;
                // Kunde is read from the first user row here, before the row count is checked
                // further down.
                SQLCom.Parameters.Add("@Kunde", DS.AdminUserTable[0].Kunde);
                SQLAd.Fill(DS.AdminCustomerAddress);
				
                // Empty strings in place of nulls let the later Trim calls and string
                // concatenation run on every contact field.
                foreach (AdminUserDataSet.AdminUserTableRow dr in DS.AdminUserTable)
                {
                    if (dr.Nachname == null)
                        dr.Nachname = string.Empty;
                    if (dr.Vorname == null)
                        dr.Vorname = string.Empty;
                    if (dr.MobilePhone == null)
                        dr.MobilePhone = string.Empty;
                    if (dr.EMail == null)
                        dr.EMail = string.Empty;
                }
                // Marks the null replacements as accepted, so the data set holds no pending
                // changes.
                DS.AcceptChanges();
                #endregion
				
                // Exactly one matching user is required; zero or several rows make the method
                // return false without sending anything.
                if (DS.AdminUserTable.Rows.Count == 1)
                {
                    string EMail = DS.AdminUserTable[0].EMail;
                    // A blank or whitespace-only address counts as not defined, and the same test
                    // applies to the mobile number on the next line.
                    bool EMailisDefined = (EMail!=null && EMail.Trim().Length > 0);
                    bool SMSisDefined = (DS.AdminUserTable[0].MobilePhone!=null && DS.AdminUserTable[0].MobilePhone.Trim().Length>0);

                    // wenn SMS gewünscht
                    if( SMSisDefined && preferedChannel==MailChannel.SMS)
                    {
                        // Setting Betreff:
                        strBetreff =PWS.GetMessageString("MES_PWD_SMS_SUBJECT" + iReason.ToString(), strLanguage, strMandant);
                        // Setting Nachricht:
                        strBody = string.Format(PWS.GetMessageString("MES_PWD_SMS_BODY" + iReason.ToString(), strLanguage,strMandant),
                                        DS.AdminUserTable[0].Password, DS.AdminUserTable[0].Name);
                        // Versenden per SMS
                        bSend = this.sendPWDMail( String.Format(System.Configuration.ConfigurationSettings.AppSettings.Get("SMS_Gateway"), PhoneNumberProcessor.Adjust(DS.AdminUserTable[0].MobilePhone) ),  strBetreff, strBody);
                    }
                    // Wenn Benutzer eine E-Mail hat und E-Mail gewünscht
                    else if( EMailisDefined && preferedChannel==MailChannel.EMAIL )
                    {
                        // Setting Betreff:
                        strBetreff =PWS.GetMessageString("MES_PWD_MAIL_SUBJECT" + iReason.ToString(), strLanguage, strMandant);
                        // Setting Nachricht:
                        strBody = string.Format(PWS.GetMessageString("MES_PWD_MAIL_BODY" + iReason.ToString(), strLanguage,strMandant),
                                                DS.AdminUserTable[0].Password, DS.AdminUserTable[0].Name, DS.AdminCustomerAddress[0].Title + " " + DS.AdminUserTable[0].Nachname);
                        // The attachment name comes from a message text keyed by the reason, for
                        // example reason 2 reads MES_PWD_MAIL_ATT2.
                        strFilename=PWS.GetMessageString("MES_PWD_MAIL_ATT" + iReason.ToString(), strLanguage,strMandant);

                        // A null or empty attachment text selects the overload without an
                        // attachment.
                        if (strFilename != null && strFilename != string.Empty)
                            bSend = sendPWDMail(EMail, strBetreff, strBody, strFilename);
                        else
                            bSend = sendPWDMail(EMail, strBetreff, strBody);
                    }
                    else // per Letter
                    {
                        // Setting Betreff:
                        strBetreff =PWS.GetMessageString("MES_PWD_MAIL_SUBJECT" + iReason.ToString(), strLanguage, strMandant);
                        // Setting Nachricht:
                        strBody = string.Format(PWS.GetMessageString("MES_PWD_MAIL_BODY" + iReason.ToString(), strLanguage,strMandant),
                                                DS.AdminUserTable[0].Password, DS.AdminUserTable[0].Name);

                        // The letter path sends the mail to the CustomerServiceMailbox parameter
                        // for this Mandant and language instead of to the user, and its body gets
                        // no salutation argument.
                        EMail = PWS.getParameter("CustomerServiceMailbox", strMandant, strLanguage);

                        strFilename=PWS.GetMessageString("MES_PWD_MAIL_ATT" + iReason.ToString(), strLanguage,strMandant);

                        // This path always sends without an attachment, even when an attachment
                        // text was read above.
                        bSend = this.sendPWDMail(EMail, strBetreff, strBody);
                    }
                }
                else //Falscher Benutzername oder Mandant
                {
                    bSend = false;
                }
                // Reports only whether the chosen send returned true.
                return bSend;
            }
            catch(Exception e)
            {
                new Common.Logging(0,"vergessenes PWD senden",string.Empty,string.Empty,"Fehler",e.Message,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
                // The error is reported, and false is returned instead of the exception.
                SendErrorMail(this,e);
                return false;
            }
            finally
            {
                // SQLCon is still null here if getConnection threw.
                Common.Persistence.returnConnection(SQLCon);
            }
        }

        // Web Service Version alt; ohne Parameter "bevorzugter Kanal"
        [WebMethod]
        public bool sendPWD(string strMandant, string strUser, int iReason, string strLanguage)
        {
            string strBetreff = string.Empty;
            string strBody = string.Empty;
            ParameterWebService PWS = new ParameterWebService();
            try
            {
                bool bSend;
                AdminUserDataSet DS = new AdminUserDataSet();
                SqlConnection SQLCon = Common.Persistence.getConnection();
                string SQLText = "SELECT * from he_User WHERE MANDANT=@Mandant AND NAME=@Name";
                SqlCommand SQLCom = new SqlCommand(SQLText, SQLCon);
                SQLCom.Parameters.Add("@Mandant", strMandant);
                SQLCom.Parameters.Add("@Name", strUser);
                SqlDataAdapter SQLAd = new SqlDataAdapter(SQLCom);
                SQLAd.Fill(DS.AdminUserTable);
                // The connection is returned right after the user query, before any message is
                // built or sent.
                Common.Persistence.returnConnection(SQLCon);
                foreach (AdminUserDataSet.AdminUserTableRow dr in DS.AdminUserTable)
                {
                    if (dr.Nachname == null) dr.Nachname = string.Empty;
                    if (dr.Vorname == null) dr.Vorname = string.Empty;
                    if (dr.MobilePhone == null) dr.MobilePhone = string.Empty;
                    if (dr.EMail == null) dr.EMail = string.Empty;
                }
                DS.AcceptChanges();


                if (DS.AdminUserTable.Rows.Count == 1)
                {
                    string EMail = DS.AdminUserTable[0].EMail;
                    bool EMailisDefined = (EMail!=null && EMail.Trim().Length > 0);
                    bool SMSisDefined = (DS.AdminUserTable[0].MobilePhone!=null && DS.AdminUserTable[0].MobilePhone.Trim().Length>0);
                    // Any SMS_Preferred value other than true, compared case-insensitively, counts
                    // as false.
                    bool SMSpreferred = System.Configuration.ConfigurationSettings.AppSettings.Get("SMS_Preferred").ToLower().Equals(bool.TrueString.ToLower());

                    // wenn Mobiltelefon gegeben und SMS gewünscht ODER wenn E-Mail-Adresse nicht gegeben
                    if (SMSisDefined && (SMSpreferred || !EMailisDefined) )
                    {
                        // Setting Betreff:
                        strBetreff =PWS.getMessageString("MES_PWD_SMS_SUBJECT" + iReason.ToString(), strLanguage);
                        // Setting Nachricht:
                        strBody = string.Format(PWS.getMessageString("MES_PWD_SMS_BODY" + iReason.ToString(), strLanguage),
                                        DS.AdminUserTable[0].Password, DS.AdminUserTable[0].Name);
                        // Versenden per SMS
                        bSend = this.sendPWDMail( String.Format(System.Configuration.ConfigurationSettings.AppSettings.Get("SMS_Gateway"), PhoneNumberProcessor.Adjust(DS.AdminUserTable[0].MobilePhone) ),  strBetreff, strBody);
                    }
                    // Wenn Benutzer eine E-Mail hat und SMS nicht gewünscht ODER wenn Mobiltelefon nicht gegeben
                    else if (EMailisDefined && (!SMSpreferred || !SMSisDefined))
                    {
                        // Setting Betreff:
                        strBetreff =PWS.getMessageString("MES_PWD_MAIL_SUBJECT" + iReason.ToString(), strLanguage);
                        // Setting Nachricht:
                        strBody = string.Format(PWS.getMessageString("MES_PWD_MAIL_BODY" + iReason.ToString(), strLanguage),
                            DS.AdminUserTable[0].Password);

                        // Unlike the channel-choosing overload, the body gets only the password
                        // and no attachment is added.
                        bSend = sendPWDMail(EMail, strBetreff, strBody);
                    }
                    else
                    {
                        bSend = false;
                    }
                }
                else //Falscher Benutzername oder Mandant
                {
                    bSend = false;
                }
                return bSend;
            }
            catch(Exception e)
            {
                new Common.Logging(0,"vergessenes PWD senden",string.Empty,string.Empty,"Fehler",e.Message,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
                SendErrorMail(this,e);
                return false;
            }
        }

        [WebMethod]
        public bool sendSMS(string betreff, string Message, string number, string strLanguage, DS_User auth)
        {
            // Unauthenticated callers get false and nothing is logged or sent.
            if (!IsAuthenticated(auth))
                return false;

            // The message text is logged before sending, so the log entry exists even if the send
            // fails.
            new Logging(0, "SMS gesendet", string.Empty, string.Empty, "Message", Message, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            // The number is put into the SMS_Gateway format as given, without the
            // PhoneNumberProcessor.Adjust step that sendPWD applies.
            return sendMail(System.Configuration.ConfigurationSettings.AppSettings.Get("Administrator_Email"), String.Format(System.Configuration.ConfigurationSettings.AppSettings.Get("SMS_Gateway"), number), betreff, Message);

        }

        /// <summary>
        /// The sender is always the Administrator_Email setting.
        /// </summary>
        public bool sendPWDMail(string strMailTo, string strSubject, string strBody)
        {
            return sendMail(System.Configuration.ConfigurationSettings.AppSettings.Get("Administrator_Email"), strMailTo, strSubject, strBody);
        }

        public bool sendPWDMail(string strMailTo, string strSubject, string strBody, string strFilename)
        {
            return sendMail(System.Configuration.ConfigurationSettings.AppSettings.Get("Administrator_Email"), strMailTo, strSubject, strBody, strFilename);
        }

        public bool sendMail(string strMailFrom, string strMailTo, string strSubject, string strBody)
        {
            // A null filename tells the full overload to add no attachment.
            return sendMail(strMailFrom, strMailTo, strSubject, strBody, null);
        }

        public bool sendMail(string strMailFrom, string strMailTo, string strSubject, string strBody,  string strFilename)
        {
            try
            {
                MailMessage PwdMail = new MailMessage();
                PwdMail.From = strMailFrom;
                PwdMail.To = strMailTo;
                PwdMail.Subject = strSubject;
                PwdMail.Body = strBody;
                PwdMail.BodyFormat = MailFormat.Text;
                // Only a non-null filename adds an attachment, and the file is named by its path.
                if (strFilename != null)
                    PwdMail.Attachments.Add(new MailAttachment(strFilename));
                // The SMTP server is set on a static member before every send, so all calls share
                // whatever value was set last.
                Common.SmtpDirect.SmtpServer = Common.GlobalConfig.Instance.ConfigData.MAIL_Server;
                Common.SmtpDirect.SimpleSend(PwdMail);
            }
            catch (Exception e)
            {
                // Any failure while building or sending the message is reported and turned into
                // false; true is returned only when SimpleSend returns normally.
                SendErrorMail(this,e);
                return false;
            }
            return true;
        }
	}
}
