/*
 * Exercises the mail web service over SOAP and checks what it actually delivers by waiting, with
 * Soap.WaitForText, for a sent message that carries both a recipient line and an expected text.
 * NewUser writes a fresh user straight into he_user, so each test decides whether the service
 * finds a mail address, a mobile number, both or neither. SendPwd then asks the service to send
 * that user's password.
 */
using System.Linq;
using Xunit;

public class MailWebServiceTests
{
    const string Asmx = "MailWebService.asmx";

    /// A user of the operator customer BEL1000 (password "pw" + name) with the mobile number (NULL when null)
    /// and, if withMail, the address name@kunde.example.
    static string NewUser(string mobile, bool withMail)
    {
        // Soap.NewName gives every call an unused name, and the password pw plus that name is the
        // text the tests look for in the delivered message.
        var name = Soap.NewName("m");
        Soap.Exec("INSERT INTO he_user (Mandant, Kunde, Name, Password, MobilePhone, EMail, Role) VALUES ('belvovex', 'BEL1000', '" + name + "', 'pw" + name + "', "
            + (mobile == null ? "NULL" : "'" + mobile + "'") + ", " + (withMail ? "'" + name + "@kunde.example'" : "NULL") + ", 0)");
        return name;
    }

    /// <summary>
    /// Reason 1 is the default, and the result is the service's boolean as text: true when a
    /// message went out.
    /// </summary>
    static string SendPwd(string name, int reason = 1) =>
        Soap.Result(Asmx, "sendPWD", ("strMandant", "belvovex"), ("strUser", name), ("iReason", reason), ("strLanguage", "*"));

    [Fact]
    public void SendPwdMailsThePasswordToTheUsersAddress()
    {
        var name = NewUser("0170 1112223", true);
        Assert.Equal("true", SendPwd(name));
        // SMS_Preferred is false: the mail address wins over the mobile number
        var mail = Soap.WaitForText("To: " + name + "@kunde.example", "pw" + name);
        Assert.Contains("From: admin@hosting.example", mail);
    }

    [Fact]
    public void SendPwdMailsTheAccessDataOfReason2()
    {
        var name = NewUser(null, true);
        Assert.Equal("true", SendPwd(name, 2));
        Assert.NotNull(Soap.WaitForText("To: " + name + "@kunde.example", "lautet: pw" + name));
    }

    [Fact]
    public void SendPwdGoesBySmsWhenTheUserHasNoMailAndFailsWithoutBoth()
    {
        // Seven digits come from a new GUID, padded with 1. A GUID holding only the digits 1 to 5
        // gives 1234511, so the user's number becomes 0170 1234511.
        var digits = string.Concat(System.Guid.NewGuid().ToString("N").Where(char.IsDigit)).PadRight(7, '1').Substring(0, 7);
        var name = NewUser("0170 " + digits, false);
        Assert.Equal("true", SendPwd(name));
        // the gateway address takes the number in international form (PhoneNumberProcessor.Adjust)
        var sms = Soap.WaitForText("To: 49170" + digits + "@sms.hosting.example", "pw" + name);
        Assert.Contains("Benutzer " + name, sms);

        // The service reports false both for a user with neither mail nor mobile and for a name
        // that is not in he_user.
        Assert.Equal("false", SendPwd(NewUser(null, false)));
        Assert.Equal("false", SendPwd("nobody"));
    }

    [Fact]
    public void SendSmsSendsToTheGatewayOnlyForALoggedOnAdmin()
    {
        var text = Soap.NewName("sms");
        // Soap.Auth() without an argument logs on as the admin, and the send must also leave
        // exactly one he_log row with the message text.
        Assert.Equal("true", Soap.Result(Asmx, "sendSMS", ("betreff", "Hinweis"), ("Message", text), ("number", "491705550001"), ("strLanguage", "*"), ("auth", Soap.Auth())));
        Assert.NotNull(Soap.WaitForText("To: 491705550001@sms.hosting.example", text));
        Assert.Equal("1", Soap.Sql("SELECT COUNT(*) FROM he_log WHERE Action = 'SMS gesendet' AND Message = '" + text + "'"));

        var logon = Soap.Logon();
        // Spoiling the stored password in the logon data makes the same call fail.
        Soap.Set(logon, "he_User", "Password", "wrong");
        Assert.Equal("false", Soap.Result(Asmx, "sendSMS", ("betreff", "Hinweis"), ("Message", "x"), ("number", "491705550001"), ("strLanguage", "*"), ("auth", Soap.Auth(logon))));
    }

    [Fact]
    public void SendMailAndSendPwdMailAreNoWebMethods()
    {
        // sendPWD, sendSMS and the HSP order mails use them in the service; over SOAP they would relay any mail
        Assert.Throws<SoapFault>(() => Soap.Result(Asmx, "sendMail", ("strMailFrom", "info@kunde.example"), ("strMailTo", "empfaenger@kunde.example"), ("strSubject", "Betreff"), ("strBody", "Text")));
        Assert.Throws<SoapFault>(() => Soap.Result(Asmx, "sendPWDMail", ("strMailTo", "empfaenger@kunde.example"), ("strSubject", "Betreff"), ("strBody", "Text")));
    }
}
