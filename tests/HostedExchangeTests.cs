/*
 * Exercises the hosted exchange SOAP service end to end. Each test seeds he_msisdn and he_customer
 * rows with Soap.Exec, posts a hand-built envelope through Call, and then checks both the returned
 * info string and the table state with Soap.Sql. Row flattens a number's MailboxCount,
 * ComPro24State, TechnicalState and Customer into one string, so an empty string means the number
 * has no row. Bound makes numbers already tied to a customer, NewNumber makes unused ones, and
 * SmsPassword reads the password from the access SMS that Activate and Refresh send. A fault
 * response becomes a SoapFault whose message joins the fault string and the detail.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

public class HostedExchangeTests
{
    /// <summary>
    /// Namespace of the body element, of each parameter element and of the info element that Call
    /// reads back.
    /// </summary>
    static readonly XNamespace Ups = "urn:UPS";

    /// Calls the service as the mobile operator's system does (document/literal in urn:UPS, with a timestamp
    /// header element); gives info, or throws SoapFault with the fault string and its detail.
    static string Call(string method, params (string name, object value)[] args) =>
        Call("<timestamp xmlns=\"urn:UPS\">" + DateTime.Now.ToString("s") + "</timestamp>", method, args);

    /// <summary>
    /// Builds the envelope as text so that the header can be passed raw or left out.
    /// ACallNeedsATimestampInTheHeader relies on this to send one call with no header and one with
    /// the declared header.
    /// </summary>
    static string Call(string header, string method, params (string name, object value)[] args)
    {
        // A null header drops the soap:Header element entirely rather than leaving an empty one.
        header = header == null ? "" : "<soap:Header>" + header + "</soap:Header>";
        // XElement escapes each argument value and puts every parameter in urn:UPS. For example,
        // Call("UpdateCoS", ("msisdn", n), ("cos", 4)) gives <UpdateCoS
        // xmlns="urn:UPS"><msisdn>n</msisdn><cos>4</cos></UpdateCoS>.
        var envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">" + header
            + "<soap:Body>" + new XElement(Ups + method, args.Select(a => new XElement(Ups + a.name, a.value))) + "</soap:Body></soap:Envelope>";
        var content = new StringContent(envelope, Encoding.UTF8, "text/xml");
        // The quoted SOAPAction is built from the same namespace and method name as the body
        // element.
        content.Headers.Add("SOAPAction", "\"urn:UPS/" + method + "\"");
        // Takes the last child of the response envelope, which is the Body after any Header. Its
        // first child is either the method's response element or a Fault.
        var body = XDocument.Parse(Soap.Client.PostAsync("HostedExchangeWebService.asmx", content).Result.Content.ReadAsStringAsync().Result)
            .Root.Elements().Last().Elements().First();
        // Faultstring and detail are joined with ": " so that Assert.Contains checks can match
        // text from either part.
        if (body.Name.LocalName == "Fault")
            throw new SoapFault(body.Element("faultcode")?.Value, body.Element("faultstring")?.Value + ": " + body.Element("detail")?.Value);
        // Returns null when the response carries no info element.
        return body.Element(Ups + "info")?.Value;
    }

    /// <summary>
    /// Takes the digits of a fresh GUID's hex form, pads them with '3' to at least eight and keeps
    /// eight. For example, digits "40712" become "40712333", which gives the 13-character
    /// "4917140712333".
    /// </summary>
    static string NewNumber() => "49171" + string.Concat(Guid.NewGuid().ToString("N").Where(char.IsDigit)).PadRight(8, '3').Substring(0, 8);

    /// A mobile number with mailboxCount mailboxes, active and bound to the customer.
    static string Bound(string kunde, int mailboxCount)
    {
        var msisdn = NewNumber();
        // TechnicalState 3 and ComPro24State 1 with a customer is the bound, active state. After
        // UpdateCoS, Row reads such a number as "4,1,3," plus the customer.
        Soap.Exec("INSERT INTO he_msisdn (MSISDN, Password, MailboxCount, ComPro24State, TechnicalState, Date, Mandator, Customer, Provider) VALUES ('"
            + msisdn + "', 'pw', " + mailboxCount + ", 1, 3, '2024-01-01', 'belvovex', '" + kunde + "', 'Galrotro')");
        return msisdn;
    }

    /// <summary>
    /// A missing Customer shows as '-'. A number without a row gives "", as after a refused
    /// Activate or for a ChangeMsisdn source.
    /// </summary>
    static string Row(string msisdn) =>
        Soap.Sql("SELECT MailboxCount, ComPro24State, TechnicalState, isnull(Customer, '-') FROM he_msisdn WHERE MSISDN = '" + msisdn + "'");

    /// <summary>
    /// The customer's mailbox quota, which UpdateCoS, UpdateStatus and Refresh adjust by the change
    /// in the number's mailbox count.
    /// </summary>
    static string Mailboxes(string kunde) => Soap.Sql("SELECT MAX_USER_MAILBOXES FROM he_customer WHERE Kunde = '" + kunde + "'");

    /// The password that the access SMS to the number gave.
    static string SmsPassword(string msisdn) =>
        Regex.Match(Soap.WaitForText("To: " + msisdn + "@sms.hosting.example", "Rufnummer " + msisdn) ?? "", "Passwort (\\w+)").Groups[1].Value;

    [Fact]
    public void ActivateInsertsANewNumberAndSendsItsPasswordBySms()
    {
        var msisdn = NewNumber();
        // A new number is stored with its cos as MailboxCount, ComPro24State 0, TechnicalState 3
        // and no customer, hence "2,0,3,-".
        Assert.Equal("Done", Call("Activate", ("msisdn", msisdn), ("cos", 2), ("status", "active"), ("provider", "Galrotro")));
        Assert.Equal("2,0,3,-", Row(msisdn));
        var password = SmsPassword(msisdn);
        // The sent password has ten characters and authenticates with the number as user.
        Assert.Equal(10, password.Length);
        Assert.NotNull(ActivationTests.Authenticate(msisdn, password));

        // A second Activate on the same number faults instead of overwriting the row.
        Assert.Contains("MSISDN already existing", Assert.Throws<SoapFault>(() => Call("Activate", ("msisdn", msisdn), ("cos", 2), ("status", "active"), ("provider", "Galrotro"))).Message);
        var other = NewNumber();
        // Only status "active" is accepted, and the refused call stores no row.
        Assert.Contains("Given status is not active", Assert.Throws<SoapFault>(() => Call("Activate", ("msisdn", other), ("cos", 2), ("status", "suspended"), ("provider", "Galrotro"))).Message);
        Assert.Equal("", Row(other));
    }

    [Fact]
    public void ActivateRenewsACancelledUnboundNumberWithANewPassword()
    {
        // A number in TechnicalState 4 without a customer counts as cancelled. Activate reuses its
        // row, answers with an info text instead of "Done" and takes the new cos 3.
        var msisdn = ActivationTests.NewMsisdn(mailboxCount: 1, technicalState: 4);
        Assert.Equal("Account already existing in cancelled state", Call("Activate", ("msisdn", msisdn), ("cos", 3), ("status", "active"), ("provider", "Galrotro")));
        Assert.Equal("3,0,3,-", Row(msisdn));
        // The row's earlier password no longer authenticates; only the newly sent one does.
        Assert.Null(ActivationTests.Authenticate(msisdn, "pw" + msisdn));
        Assert.NotNull(ActivationTests.Authenticate(msisdn, SmsPassword(msisdn)));
    }

    [Fact]
    public void UpdateCoSChangesTheMailboxQuotaOfTheBoundCustomer()
    {
        // The extra column list and values are appended to the customer insert, so this customer
        // starts with MAX_USER_MAILBOXES 5.
        var (_, kunde) = Soap.NewCustomer(", MAX_USER_MAILBOXES", ", 5");
        var msisdn = Bound(kunde, 2);
        // Raising cos from 2 to 4 stores MailboxCount 4 and adds the difference to the quota: 5 +
        // (4 - 2) = 7.
        Assert.Equal("Done", Call("UpdateCoS", ("msisdn", msisdn), ("cos", 4)));
        Assert.Equal("4,1,3," + kunde, Row(msisdn));
        Assert.Equal("7", Mailboxes(kunde));
        // Asking for the cos the number already has is a fault, not a silent success.
        Assert.Contains("No change required", Assert.Throws<SoapFault>(() => Call("UpdateCoS", ("msisdn", msisdn), ("cos", 4))).Message);
        // a suspended number keeps its class of service
        var suspended = ActivationTests.NewMsisdn(technicalState: 2);
        Assert.Contains("Wrong state", Assert.Throws<SoapFault>(() => Call("UpdateCoS", ("msisdn", suspended), ("cos", 4))).Message);
    }

    [Fact]
    public void UpdateStatusCancelledReleasesTheMailboxesAndUnbindsTheNumber()
    {
        var (_, kunde) = Soap.NewCustomer(", MAX_USER_MAILBOXES", ", 5");
        // Two bound numbers with 2 and 3 mailboxes. Only the first is cancelled, so the second's 3
        // must stay counted.
        var msisdn = Bound(kunde, 2);
        Bound(kunde, 3);
        // Cancelling sets TechnicalState 4, clears ComPro24State and Customer, and subtracts the
        // number's mailboxes: 5 - 2 = 3.
        Assert.Equal("Done", Call("UpdateStatus", ("msisdn", msisdn), ("status", "cancelled")));
        Assert.Equal("2,0,4,-", Row(msisdn));
        Assert.Equal("3", Mailboxes(kunde));
        Assert.Contains("No change required", Assert.Throws<SoapFault>(() => Call("UpdateStatus", ("msisdn", msisdn), ("status", "cancelled"))).Message);
        // A status other than the handled ones faults; its message is not checked.
        Assert.Throws<SoapFault>(() => Call("UpdateStatus", ("msisdn", msisdn), ("status", "deleted")));
    }

    [Fact]
    public void ChangeMsisdnRenamesTheNumberInTheCustomersRecords()
    {
        // Fremdkundennummer is given a value here and set to the bound number by the update below,
        // once that number exists.
        var (_, kunde) = Soap.NewCustomer(", Fremdkundennummer", ", 'x'");
        var old = Bound(kunde, 1);
        // Shared filter for the updates below, limited to mandator belvovex and this customer.
        var where = " WHERE Mandant = 'belvovex' AND Kunde = '" + kunde + "'";
        // Plants the old number in the three places ChangeMsisdn must rewrite: the customer's
        // external number, the user's mobile phone and an address phone.
        Soap.Exec("UPDATE he_customer SET Fremdkundennummer = '" + old + "'" + where);
        Soap.Exec("UPDATE he_user SET MobilePhone = '" + old + "'" + where);
        Soap.Exec("INSERT INTO he_customeraddress (Mandant, Kunde, Telefon) VALUES ('belvovex', '" + kunde + "', '" + old + "')");
        var msisdn = NewNumber();
        // The row moves to the new number with MailboxCount, state and customer kept, and the old
        // number is left without a row.
        Assert.Equal("Done", Call("ChangeMsisdn", ("msisdn", msisdn), ("old_msisdn", old)));
        Assert.Equal("1,1,3," + kunde, Row(msisdn));
        Assert.Equal("", Row(old));
        // The join over customer, user and address must show the new number in all three columns.
        Assert.Equal(msisdn + "," + msisdn + "," + msisdn, Soap.Sql("SELECT c.Fremdkundennummer, u.MobilePhone, a.Telefon FROM he_customer c, he_user u, he_customeraddress a WHERE c.Kunde = '"
            + kunde + "' AND u.Kunde = c.Kunde AND a.Kunde = c.Kunde"));
        // an unbound number moves as well; a number that is taken or not active can't be the target or source
        var unbound = ActivationTests.NewMsisdn();
        var moved = NewNumber();
        // The moved row keeps its count and state, and its Customer stays '-'.
        Assert.Equal("Done", Call("ChangeMsisdn", ("msisdn", moved), ("old_msisdn", unbound)));
        Assert.Equal("2,0,3,-", Row(moved));
        // msisdn already has a row, so it cannot be a target.
        Assert.Contains("MSISDN already existing", Assert.Throws<SoapFault>(() => Call("ChangeMsisdn", ("msisdn", msisdn), ("old_msisdn", moved))).Message);
        var cancelled = ActivationTests.NewMsisdn(technicalState: 4);
        // A source in TechnicalState 4 faults even though the target is free.
        Assert.Contains("Old MSISDN is not active", Assert.Throws<SoapFault>(() => Call("ChangeMsisdn", ("msisdn", NewNumber()), ("old_msisdn", cancelled))).Message);
    }

    [Fact]
    public void RefreshInsertsNewNumbersAndAdjustsOrReleasesBoundOnes()
    {
        var msisdn = NewNumber();
        // On an unknown number Refresh inserts a row like Activate. With status "n/a" the
        // TechnicalState is 0, and the access SMS is still sent.
        Assert.Equal("Done", Call("Refresh", ("msisdn", msisdn), ("cos", 1), ("status", "n/a"), ("provider", "Galrotro")));
        Assert.Equal("1,0,0,-", Row(msisdn));
        Assert.NotEqual("", SmsPassword(msisdn));

        var (_, kunde) = Soap.NewCustomer(", MAX_USER_MAILBOXES", ", 5");
        var first = Bound(kunde, 2);
        var second = Bound(kunde, 3);
        // For a bound number Refresh acts like UpdateCoS: going from cos 2 to 4 lifts the quota
        // from 5 to 7.
        Assert.Equal("Done", Call("Refresh", ("msisdn", first), ("cos", 4), ("status", "active"), ("provider", "Galrotro")));
        Assert.Equal("7", Mailboxes(kunde));
        // cancelled: the number is unbound and its mailboxes no longer count
        Assert.Equal("Done", Call("Refresh", ("msisdn", second), ("cos", 3), ("status", "cancelled"), ("provider", "Galrotro")));
        // Cancelling the second number unbinds it and takes its 3 mailboxes off the quota: 7 - 3 =
        // 4.
        Assert.Equal("3,0,4,-", Row(second));
        Assert.Equal("4", Mailboxes(kunde));
    }

    [Fact]
    public void AFailureAfterTheCommitIsReportedAsTheCallsOwnError()
    {
        // without the SMS text the access SMS fails after the new number is stored
        var activated = NewNumber();
        var refreshed = NewNumber();
        // Renaming the message row hides the SMS text without deleting it. The finally block
        // renames it back even when an assertion fails, so later tests get their SMS again.
        Soap.Exec("UPDATE he_message SET MessageID = 'AF_MSISDN_PWD_BODY_' WHERE MessageID = 'AF_MSISDN_PWD_BODY'");
        try
        {
            // Both calls fault with the method named in the message, yet the rows read after the
            // finally show that the numbers were stored.
            Assert.Contains("Error calling Activate", Assert.Throws<SoapFault>(() => Call("Activate", ("msisdn", activated), ("cos", 2), ("status", "active"), ("provider", "Galrotro"))).Message);
            Assert.Contains("Error calling Refresh", Assert.Throws<SoapFault>(() => Call("Refresh", ("msisdn", refreshed), ("cos", 1), ("status", "active"), ("provider", "Galrotro"))).Message);
        }
        finally
        {
            Soap.Exec("UPDATE he_message SET MessageID = 'AF_MSISDN_PWD_BODY' WHERE MessageID = 'AF_MSISDN_PWD_BODY_'");
        }
        // With status active, Activate and Refresh both stored TechnicalState 3 with their cos and
        // no customer.
        Assert.Equal("2,0,3,-", Row(activated));
        Assert.Equal("1,0,3,-", Row(refreshed));
    }

    [Fact]
    public void ACallNeedsATimestampInTheHeader()
    {
        var msisdn = NewNumber();
        // Without any header the call faults and no row is stored, so the same number can be
        // activated next.
        Assert.Contains("timestamp field in SOAP-header not found", Assert.Throws<SoapFault>(() => Call(null, "Activate", ("msisdn", msisdn), ("cos", 1), ("status", "active"), ("provider", "Galrotro"))).Message);
        Assert.Equal("", Row(msisdn));
        // the declared header serves as well
        Assert.Equal("Done", Call("<GalrotroSoapHeader xmlns=\"urn:UPS\"><timestamp>" + DateTime.Now.ToString("s") + "</timestamp></GalrotroSoapHeader>",
            "Activate", ("msisdn", msisdn), ("cos", 1), ("status", "active"), ("provider", "Galrotro")));
    }
}
