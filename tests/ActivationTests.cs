/*
 * Drives the mobile activation web service from end to end. Each test first seeds its own number
 * row in he_msisdn with SQL and calls Authenticate to get that number's dataset. The dataset's
 * nodes then go back in as the "aads" argument to CreateCustomer, BindMsisdn or SendSMS. Results
 * are checked through returned strings, direct SQL reads and the delivered mail. Every seeded
 * number has the password "pw" followed by the number, so any helper can authenticate it again
 * without keeping state.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class ActivationTests
{
    /// <summary>
    /// Service path shared by every call in this class.
    /// </summary>
    const string Asmx = "ActivationWebService.asmx";

    /// A new mobile number (he_msisdn row) with password "pw" + number, unbound; date = days ago.
    public static string NewMsisdn(int mailboxCount = 2, int technicalState = 3, int days = 0)
    {
        // Keeps only the digits of a fresh GUID's hex text, pads them with '7' to at least eight,
        // cuts to eight and prefixes "49170". For example, GUID digits "3141" become "31417777"
        // and the number "4917031417777", so every call yields a 13-digit number that other tests
        // are unlikely to share.
        var msisdn = "49170" + string.Concat(Guid.NewGuid().ToString("N").Where(char.IsDigit)).PadRight(8, '7').Substring(0, 8);
        // The row starts unbound, with ComPro24State 0 and no Mandator or Customer. Date is set
        // days back so the reminder test can age it, and technicalState defaults to 3, which the
        // tests treat as active, while 2 is used for a suspended number.
        Soap.Exec("INSERT INTO he_msisdn (MSISDN, Password, MailboxCount, ComPro24State, TechnicalState, Date, Provider) VALUES ('"
            + msisdn + "', 'pw" + msisdn + "', " + mailboxCount + ", 0, " + technicalState + ", '" + DateTime.Now.AddDays(-days).ToString("yyyy-MM-dd HH:mm:ss") + "', 'Galrotro')");
        return msisdn;
    }

    /// <summary>
    /// Gives null when the reply has no AuthenticateResult element, which is how a wrong password
    /// shows up in the tests. The language "*" is the default, and a given language comes back in a
    /// Language table.
    /// </summary>
    public static XElement Authenticate(string msisdn, string password, string language = "*") =>
        Soap.Call(Asmx, "Authenticate", ("msisdn", msisdn), ("password", password), ("language", language)).Element(Soap.Ns + "AuthenticateResult");

    /// <summary>
    /// Reads the column from the first row of the table, matching the element by local name so the
    /// dataset's namespace does not matter. First throws if the table has no rows or the column is
    /// missing.
    /// </summary>
    static string Column(XElement dataSet, string table, string column) =>
        Soap.Rows(dataSet, table).First().Elements().First(e => e.Name.LocalName == column).Value;

    /// A new customer with admin user name / "secret", created by CreateCustomer with the number bound to it.
    static (XElement logon, string kunde) CreateCustomer(string msisdn, string name)
    {
        // The customer dataset takes its schema from a fresh Soap.Logon() result. Kunde is left
        // empty for the service to assign, Fremdkundennummer carries the number, and all quotas
        // start at 0 so the number's MailboxCount can be seen landing in MAX_USER_MAILBOXES.
        var customer = Soap.DataSet(Soap.Logon(),
            ("he_customer", new (string, object)[] { ("Mandant", "belvovex"), ("Kunde", ""), ("Beschreibung", "Mobilkunde"),
                ("Fremdkundennummer", msisdn), ("MAX_SHAREPOINT", 0), ("MAX_USER_MAILBOXES", 0), ("MAX_RESOURCE_MAILBOXES", 0), ("MAX_DISTRIBUTION_LISTS", 0),
                ("MAX_CONTACTS", 0), ("MAX_DOMAINS_NEW", 0), ("MAX_DOMAINS_ADOPT", 0), ("MAX_SHAREPOINT_USER", 0) }));
        // The admin row is shaped on the he_login findAll result, with the number as MobilePhone
        // and the password "secret".
        var admin = Soap.DataSet(Soap.Call("he_login.asmx", "findAll", ("auth", Soap.Auth())).Element(Soap.Ns + "findAllResult"),
            ("AdminUserTable", new (string, object)[] { ("Mandant", "belvovex"), ("Name", name), ("Password", "secret"), ("Nachname", "Muster"),
                ("Vorname", "Max"), ("MobilePhone", msisdn), ("EMail", name + "@kunde.example"), ("Role", 0) }));
        // The number must authenticate with its "pw" password before the call. A SoapFault from
        // the service, such as for an admin name already taken, propagates to the caller.
        var logon = Soap.Call(Asmx, "CreateCustomer", ("aads", Authenticate(msisdn, "pw" + msisdn).Nodes().ToArray()), ("customerData", customer), ("auds", admin))
            .Element(Soap.Ns + "CreateCustomerResult");
        // When the service returns no result element, kunde is null as well, so Column is never
        // called on null.
        return (logon, logon == null ? null : Column(logon, "he_customer", "Kunde"));
    }

    [Fact]
    public void AuthenticateNeedsTheRightPasswordAndTakesTheNumberWithPrefix()
    {
        var msisdn = NewMsisdn();
        // Prefixes "+" and "00" still find the number, and the chosen language is echoed back in
        // the Language table.
        var result = Authenticate("+" + msisdn, "pw" + msisdn, "de");
        Assert.Equal(msisdn, Column(result, "he_msisdn", "MSISDN"));
        Assert.Equal("de", Column(result, "Language", "Language"));
        Assert.NotNull(Authenticate("00" + msisdn, "pw" + msisdn));
        Assert.Null(Authenticate(msisdn, "wrong"));
    }

    [Fact]
    public void CreateCustomerCreatesCustomerAndAdminAndBindsTheNumber()
    {
        var msisdn = NewMsisdn(mailboxCount: 3);
        var name = Soap.NewName("act");
        var (logon, kunde) = CreateCustomer(msisdn, name);
        Assert.Equal(name, Column(logon, "he_User", "Name"));
        // Binding shows as Mandator belvovex, the new customer number and ComPro24State 1;
        // Soap.Sql joins the columns with commas.
        Assert.Equal("belvovex," + kunde + ",1", Soap.Sql("SELECT Mandator, Customer, ComPro24State FROM he_msisdn WHERE MSISDN = '" + msisdn + "'"));
        // MAX_USER_MAILBOXES is 3, taken from the number's MailboxCount of 3 rather than the 0
        // sent in the customer dataset.
        Assert.Equal("3", Soap.Sql("SELECT MAX_USER_MAILBOXES FROM he_customer WHERE Kunde = '" + kunde + "'"));
        // an admin id that is taken already is refused
        var fault = Assert.Throws<SoapFault>(() => CreateCustomer(NewMsisdn(), name));
        Assert.Contains("USER_ALREADY_EXISTS", fault.Message);
    }

    [Fact]
    public void BindMsisdnAddsTheMailboxesOfAnUnboundActiveNumberToTheCustomer()
    {
        // NewCustomer gives the logon dataset used as the customer login and the new customer
        // number.
        var (logon, kunde) = Soap.NewCustomer();
        var first = NewMsisdn(mailboxCount: 3);
        Assert.Equal("true", Soap.Result(Asmx, "BindMsisdn", ("aads", Authenticate(first, "pw" + first).Nodes().ToArray()), ("customer", Soap.Auth(logon))));
        // The first number's 3 mailboxes show up as the customer's quota.
        Assert.Equal("3", Soap.Sql("SELECT MAX_USER_MAILBOXES FROM he_customer WHERE Kunde = '" + kunde + "'"));
        Assert.Equal("belvovex," + kunde + ",1", Soap.Sql("SELECT Mandator, Customer, ComPro24State FROM he_msisdn WHERE MSISDN = '" + first + "'"));
        var second = NewMsisdn(mailboxCount: 2);
        // Kept in a variable so the same authenticated number can be offered again below.
        var aads = Authenticate(second, "pw" + second).Nodes().ToArray();
        Assert.Equal("true", Soap.Result(Asmx, "BindMsisdn", ("aads", aads), ("customer", Soap.Auth(logon))));
        // The quota grows by the second number's count: 3 + 2 = 5.
        Assert.Equal("5", Soap.Sql("SELECT MAX_USER_MAILBOXES FROM he_customer WHERE Kunde = '" + kunde + "'"));
        // bound already, so not again
        Assert.Equal("false", Soap.Result(Asmx, "BindMsisdn", ("aads", aads), ("customer", Soap.Auth(logon))));
        // a suspended number is bound but its mailboxes don't count
        var suspended = NewMsisdn(mailboxCount: 4, technicalState: 2);
        Assert.Equal("true", Soap.Result(Asmx, "BindMsisdn", ("aads", Authenticate(suspended, "pw" + suspended).Nodes().ToArray()), ("customer", Soap.Auth(logon))));
        // Still 5: the suspended number's 4 mailboxes were not added.
        Assert.Equal("5", Soap.Sql("SELECT MAX_USER_MAILBOXES FROM he_customer WHERE Kunde = '" + kunde + "'"));
    }

    [Fact]
    public void BindMsisdnRefusesAWrongNumberPasswordOrCustomerLogin()
    {
        var (logon, kunde) = Soap.NewCustomer();
        var msisdn = NewMsisdn();
        var aads = Authenticate(msisdn, "pw" + msisdn);
        // Changing the password only inside the client's logon dataset makes the bind fail, so the
        // service checks the customer login it is given.
        Soap.Set(logon, "he_User", "Password", "wrong");
        Assert.Equal("false", Soap.Result(Asmx, "BindMsisdn", ("aads", aads.Nodes().ToArray()), ("customer", Soap.Auth(logon))));
        Soap.Set(aads, "he_msisdn", "Password", "wrong");
        // A fresh, valid customer login, made for the admin named by the customer number in lower
        // case, is paired with a number dataset whose password was changed.
        Assert.Equal("false", Soap.Result(Asmx, "BindMsisdn", ("aads", aads.Nodes().ToArray()), ("customer", Soap.Auth(Soap.Logon(kunde.ToLower(), "secret")))));
        // "0,-" means the number stayed unbound: state 0 and a null Customer, shown as "-" by
        // isnull.
        Assert.Equal("0,-", Soap.Sql("SELECT ComPro24State, isnull(Customer, '-') FROM he_msisdn WHERE MSISDN = '" + msisdn + "'"));
    }

    [Fact]
    public void BindMsisdnBindsTheNumberToTheLoggedOnUsersOwnCustomer()
    {
        var (logon, kunde) = Soap.NewCustomer();
        var (_, other) = Soap.NewCustomer();
        var msisdn = NewMsisdn(mailboxCount: 3);
        // The dataset now names another customer, yet the number is bound to logon's real customer
        // below, so the service does not take the customer from this field.
        Soap.Set(logon, "he_customer", "Kunde", other);
        Assert.Equal("true", Soap.Result(Asmx, "BindMsisdn", ("aads", Authenticate(msisdn, "pw" + msisdn).Nodes().ToArray()), ("customer", Soap.Auth(logon))));
        Assert.Equal("belvovex," + kunde + ",1", Soap.Sql("SELECT Mandator, Customer, ComPro24State FROM he_msisdn WHERE MSISDN = '" + msisdn + "'"));
    }

    [Fact]
    public void SendSmsGoesToTheGatewayAddressOfTheNumber()
    {
        var msisdn = NewMsisdn();
        var aads = Authenticate(msisdn, "pw" + msisdn);
        var text = Soap.NewName("sms");
        Assert.Equal("true", Soap.Result(Asmx, "SendSMS", ("aads", aads.Nodes().ToArray()), ("subject", "Hinweis"), ("body", text)));
        // The SMS is sent as mail to the number at the SMS gateway domain, and WaitForText looks
        // for a message with both texts.
        Assert.NotNull(Soap.WaitForText("To: " + msisdn + "@sms.hosting.example", text));
        Soap.Set(aads, "he_msisdn", "Password", "wrong");
        // A password changed in the dataset makes SendSMS answer false.
        Assert.Equal("false", Soap.Result(Asmx, "SendSMS", ("aads", aads.Nodes().ToArray()), ("subject", "Hinweis"), ("body", text)));
    }

    [Fact]
    public void RepeatActivationSmsRemindsActiveUnboundNumbersAfterTheGivenDays()
    {
        var old = NewMsisdn(days: 40);
        var recent = NewMsisdn(days: 1);
        var suspended = NewMsisdn(technicalState: 2, days: 40);
        // With 30 days, only the 40-day-old active number is due; the 1-day-old one is too recent
        // and the suspended one is skipped for its state.
        Assert.Equal("true", Soap.Result(Asmx, "RepeatActivationSMS", ("AnzahlTage", 30)));
        // The reminder carries the number's password.
        Assert.NotNull(Soap.WaitForText("To: " + old + "@sms.hosting.example", "pw" + old));
        // Each SUM counts the rows of one number that got an UpdateDate, so "1,0,0" means only the
        // old number was stamped.
        Assert.Equal("1,0,0", Soap.Sql("SELECT SUM(CASE WHEN MSISDN = '" + old + "' AND UpdateDate IS NOT NULL THEN 1 ELSE 0 END), SUM(CASE WHEN MSISDN = '" + recent
            + "' AND UpdateDate IS NOT NULL THEN 1 ELSE 0 END), SUM(CASE WHEN MSISDN = '" + suspended + "' AND UpdateDate IS NOT NULL THEN 1 ELSE 0 END) FROM he_msisdn"));
        // reminded now: not again before the days have passed anew
        Assert.Equal("true", Soap.Result(Asmx, "RepeatActivationSMS", ("AnzahlTage", 30)));
        // Exactly one mail file in run/mail/new is addressed to the old number, because the stamp
        // from the first run blocks a second reminder.
        Assert.Single(Directory.GetFiles(Path.Combine(Soap.Root, "run", "mail", "new")), f => File.ReadAllText(f).Contains("To: " + old + "@"));
    }
}
