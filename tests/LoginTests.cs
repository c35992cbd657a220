/*
 * Tests the he_login service: logon, the logon context that the client must send back unchanged,
 * admin user management limited to the caller's customer, customer creation and the anti-spam
 * membership. Soap.Logon gives a DataSet element with tables such as he_mandant, he_customer and
 * he_User, or null when refused. Soap.Auth turns such a context, by default that of admin of
 * BEL1000, into the auth argument each call carries. FindAll supplies the DataSet that AdminUser
 * fills with a one-row AdminUserTable. Results are checked either through the call's return value
 * or directly in he_user with Soap.Sql.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class LoginTests
{
    const string Asmx = "he_login.asmx";

    /// <summary>
    /// Reads a column from the first row of a table. First throws when the table or column is
    /// missing, which fails the test.
    /// </summary>
    static string Value(XElement dataSet, string table, string column) =>
        Soap.Rows(dataSet, table).First().Elements().First(e => e.Name.LocalName == column).Value;

    /// <summary>
    /// findAll result for the default admin; AdminUser builds its rows on this element.
    /// </summary>
    static XElement FindAll() => Soap.Call(Asmx, "findAll", ("auth", Soap.Auth())).Element(Soap.Ns + "findAllResult");

    /// <summary>
    /// One AdminUserTable row for customer BEL1000 with password "secret" and Role 2. lastName lets
    /// an update be told apart by Nachname.
    /// </summary>
    static object[] AdminUser(string name, string lastName = "Muster") => Soap.DataSet(FindAll(), ("AdminUserTable", new (string, object)[] {
        ("Mandant", "belvovex"), ("Kunde", "BEL1000"), ("Name", name), ("Password", "secret"), ("Nachname", lastName),
        ("Vorname", "Max"), ("MobilePhone", ""), ("EMail", name + "@hosting.example"), ("Role", 2) }));

    [Fact]
    public void LogonGivesTheCustomerContext()
    {
        // The default logon is admin of customer BEL1000 under mandator belvovex.
        var logon = Soap.Logon();
        Assert.Equal("belvovex", Value(logon, "he_mandant", "MANDANT"));
        Assert.Equal("BEL1000", Value(logon, "he_customer", "Kunde"));
        Assert.Equal("admin", Value(logon, "he_User", "Name"));
    }

    [Fact]
    public void AWrongPasswordOrAnUnknownUserGetsNoContext()
    {
        // A wrong password and an unknown name both give null rather than a fault.
        Assert.Null(Soap.Logon("admin", "wrong"));
        Assert.Null(Soap.Logon("nobody", "admin"));
    }

    [Fact]
    public void ALockedOutUserGetsNoContext()
    {
        var name = Soap.NewName("u");
        Assert.Equal("true", Soap.Result(Asmx, "addAdminUser", ("adminUser", AdminUser(name)), ("auth", Soap.Auth())));
        // Sets FailedLogins to 5 directly through WebService1's InsertStu method, so the lockout
        // comes from the counter alone.
        Soap.Result("WebService1.asmx", "InsertStu", ("sql", "UPDATE he_user SET FailedLogins = 5 WHERE Name = '" + name + "'"), ("type", "Text"));
        // Once FailedLogins is 5, the correct password is refused.
        Assert.Null(Soap.Logon(name, "secret"));
        // five wrong passwords lock the user out as well
        var (_, kunde) = Soap.NewCustomer();
        // Five failed logons as the new customer's admin, named by the lower-cased customer
        // number, lock that user, so "secret" fails afterwards.
        for (var i = 0; i < 5; i++)
            Assert.Null(Soap.Logon(kunde.ToLower(), "wrong"));
        Assert.Null(Soap.Logon(kunde.ToLower(), "secret"));
    }

    [Fact]
    public void ACallWithAContextChangedByTheClientIsRefused()
    {
        var logon = Soap.Logon();
        // Changing any value in the returned context, here the mailbox quota, makes the next call
        // with it fault.
        Soap.Rows(logon, "he_customer").First().Elements().First(e => e.Name.LocalName == "MAX_USER_MAILBOXES").Value = "99999";
        var fault = Assert.Throws<SoapFault>(() => Soap.Call(Asmx, "findAll", ("auth", Soap.Auth(logon))));
        Assert.Contains("Usercontext fehlerhaft", fault.Message);
        // another customer's number in the context, for he_login and for the other services
        var (other, kunde) = Soap.NewCustomer();
        // Soap.Set edits the context in place; pointing he_customer.Kunde at BEL1000 claims
        // another customer.
        Soap.Set(other, "he_customer", "Kunde", "BEL1000");
        Assert.Contains("Usercontext fehlerhaft", Assert.Throws<SoapFault>(() => Soap.Call(Asmx, "findAll", ("auth", Soap.Auth(other)))).Message);
        // MailWebService's sendSMS reports the refused context as "false" rather than as a fault.
        Assert.Equal("false", Soap.Result("MailWebService.asmx", "sendSMS", ("betreff", "x"), ("Message", "x"), ("number", "0170"), ("strLanguage", "de"), ("auth", Soap.Auth(other))));
        Soap.Set(other, "he_customer", "Kunde", kunde);
        // With he_customer restored and only he_User.Kunde changed, the context is refused as
        // well.
        Soap.Set(other, "he_User", "Kunde", "BEL1000");
        Assert.Equal("false", Soap.Result("MailWebService.asmx", "sendSMS", ("betreff", "x"), ("Message", "x"), ("number", "0170"), ("strLanguage", "de"), ("auth", Soap.Auth(other))));
    }

    [Fact]
    public void AdminUsersOfAnotherCustomerAreOutOfReach()
    {
        var name = Soap.NewName("u");
        Soap.Result(Asmx, "addAdminUser", ("adminUser", AdminUser(name)), ("auth", Soap.Auth()));
        var (logon, kunde) = Soap.NewCustomer();
        var auth = Soap.Auth(logon);
        // The other customer's admin tries to change the password of a BEL1000 user, update it and
        // delete it. The results are ignored, and the row is checked instead.
        Soap.Result(Asmx, "changePassword", ("strName", name), ("strPWD", "changed"), ("auth", auth));
        Soap.Result(Asmx, "updAdminUser", ("name", name), ("adminUserNew", AdminUser(name, "Neumann")), ("auth", auth));
        Soap.Result(Asmx, "delAdminUser", ("adminUser", AdminUser(name)), ("auth", auth));
        // Customer, password and Nachname are unchanged, so none of the three calls took effect.
        Assert.Equal("BEL1000,secret,Muster", Soap.Sql("SELECT Kunde, Password, Nachname FROM he_user WHERE Name = '" + name + "'"));
        // a user that it adds is its own, whatever customer the row names
        var added = Soap.NewName("u");
        // The row says BEL1000, yet the stored Kunde is the caller's own customer.
        Assert.Equal("true", Soap.Result(Asmx, "addAdminUser", ("adminUser", AdminUser(added)), ("auth", auth)));
        Assert.Equal(kunde, Soap.Sql("SELECT Kunde FROM he_user WHERE Name = '" + added + "'"));
    }

    [Fact]
    public void AddAdminUserAddsOnceAndFindAllListsIt()
    {
        var name = Soap.NewName("u");
        Assert.Equal("true", Soap.Result(Asmx, "addAdminUser", ("adminUser", AdminUser(name)), ("auth", Soap.Auth())));
        // findAll lists the new user among its AdminUserTable rows.
        Assert.Contains(Soap.Rows(FindAll(), "AdminUserTable"), r => r.Elements().Any(e => e.Name.LocalName == "Name" && e.Value == name));
        // Adding the same name again faults with USER_ALREADY_EXISTS instead of returning "false".
        var fault = Assert.Throws<SoapFault>(() => Soap.Call(Asmx, "addAdminUser", ("adminUser", AdminUser(name)), ("auth", Soap.Auth())));
        Assert.Contains("USER_ALREADY_EXISTS", fault.Message);
    }

    [Fact]
    public void SafeAddAdminUserTakesTheNextFreeId()
    {
        var name = Soap.NewName("u");
        // SafeAddAdminUser returns the name it stored: the given one while it is free, and name +
        // "1" on the second call.
        Assert.Equal(name, Soap.Result(Asmx, "SafeAddAdminUser", ("adminUser", AdminUser(name)), ("auth", Soap.Auth())));
        Assert.Equal(name + "1", Soap.Result(Asmx, "SafeAddAdminUser", ("adminUser", AdminUser(name)), ("auth", Soap.Auth())));
    }

    [Fact]
    public void UpdAdminUserAndChangePasswordChangeTheUser()
    {
        var name = Soap.NewName("u");
        Soap.Result(Asmx, "addAdminUser", ("adminUser", AdminUser(name)), ("auth", Soap.Auth()));
        // updAdminUser finds the row by name and stores the new Nachname. The password change is
        // then proved by logging on with "changed".
        Assert.Equal("true", Soap.Result(Asmx, "updAdminUser", ("name", name), ("adminUserNew", AdminUser(name, "Neumann")), ("auth", Soap.Auth())));
        Assert.Equal("Neumann", Soap.Sql("SELECT Nachname FROM he_user WHERE Name = '" + name + "'"));
        Assert.Equal("true", Soap.Result(Asmx, "changePassword", ("strName", name), ("strPWD", "changed"), ("auth", Soap.Auth())));
        Assert.Equal(name, Value(Soap.Logon(name, "changed"), "he_User", "Name"));
    }

    [Fact]
    public void DelAdminUserDeletesOthersButNotOneself()
    {
        var name = Soap.NewName("u");
        Soap.Result(Asmx, "addAdminUser", ("adminUser", AdminUser(name)), ("auth", Soap.Auth()));
        // Deleting another user returns "true" and removes the row. Deleting the caller's own
        // "admin" returns "false" and leaves the row in place.
        Assert.Equal("true", Soap.Result(Asmx, "delAdminUser", ("adminUser", AdminUser(name)), ("auth", Soap.Auth())));
        Assert.Equal("", Soap.Sql("SELECT Name FROM he_user WHERE Name = '" + name + "'"));
        Assert.Equal("false", Soap.Result(Asmx, "delAdminUser", ("adminUser", AdminUser("admin")), ("auth", Soap.Auth())));
        Assert.Equal("admin", Soap.Sql("SELECT Name FROM he_user WHERE Name = 'admin'"));
    }

    [Fact]
    public void CreateCustomerStoresTheNewCustomerWithItsRows()
    {
        // The request reuses the logon context's DataSet. Kunde is empty in he_customer and names
        // another customer in he_contract_boxes, and the checks below look only under the number
        // the service returns.
        var customer = Soap.DataSet(Soap.Logon(),
            ("he_customer", new (string, object)[] { ("Mandant", "belvovex"), ("Kunde", ""), ("Beschreibung", "Neukunde"), ("Fremdkundennummer", "77"),
                ("MAX_SHAREPOINT", 1), ("MAX_USER_MAILBOXES", 10), ("MAX_RESOURCE_MAILBOXES", 2), ("MAX_DISTRIBUTION_LISTS", 3), ("MAX_CONTACTS", 4),
                ("MAX_DOMAINS_NEW", 1), ("MAX_DOMAINS_ADOPT", 1), ("MAX_SHAREPOINT_USER", 5) }),
            ("CustAddressTable", new (string, object)[] { ("CustAddressID", -1), ("Strasse", "Hauptstr. 1"), ("PLZ", "10115"), ("Ort", "Berlin") }),
            ("he_contract_boxes", new (string, object)[] { ("Mandant", "belvovex"), ("Kunde", "sent-by-client"), ("Mailbox_Type", "Standard"),
                ("Max_Number", 10), ("Is_Archiving_Checked", true), ("Is_Blackberry_Checked", false) }),
            ("CustDomainTable", new (string, object)[] { ("CustDomainID", -1), ("DomainName", "neukunde.example"), ("DomainType", "2nd") }),
            ("ResourceTypeTable", new (string, object)[] { ("ResTypeID", -1), ("ResourceType", "Raum"), ("Description", "Besprechungsraum") }));
        var result = Soap.Call(Asmx, "createCustomer", ("customerData", customer), ("auth", Soap.Auth())).Element(Soap.Ns + "createCustomerResult");
        var kunde = Value(result, "he_customer", "Kunde");
        // The new customer number is BEL followed by digits.
        Assert.Matches("^BEL[0-9]+$", kunde);
        var where = " WHERE Mandant = 'belvovex' AND Kunde = '" + kunde + "'";
        // A new customer starts with LockState 0.
        Assert.Equal("Neukunde,0", Soap.Sql("SELECT Beschreibung, LockState FROM he_customer" + where));
        Assert.Equal("Hauptstr. 1,Berlin", Soap.Sql("SELECT Strasse, Ort FROM he_customeraddress" + where));
        Assert.Equal("Standard,10", Soap.Sql("SELECT Mailbox_Type, Max_Number FROM he_contract_boxes" + where));
        // The domain row is stored with status active.
        Assert.Equal("neukunde.example,active", Soap.Sql("SELECT DomainName, Status FROM he_customerdomain" + where));
        Assert.Equal("Raum", Soap.Sql("SELECT ResourceType FROM he_resourcetype" + where));
    }

    [Fact]
    public void SetHasLoggedInSetsTheFlag()
    {
        var name = Soap.NewName("u");
        Soap.Result(Asmx, "addAdminUser", ("adminUser", AdminUser(name)), ("auth", Soap.Auth()));
        // SetHasLoggedIn acts on the user in the auth context, here the new user's own logon.
        Soap.Call(Asmx, "SetHasLoggedIn", ("auth", Soap.Auth(Soap.Logon(name, "secret"))), ("hasLoggedIn", true));
        Assert.Equal("true", Soap.Sql("SELECT HasLoggedIn FROM he_user WHERE Name = '" + name + "'"));
    }

    [Fact]
    public void IsAntiSpamMemberAsksTheDirectory()
    {
        Assert.Equal("false", Soap.Result(Asmx, "IsAntiSpamMember", ("auth", Soap.Auth())));
        // Adds BEL1000's all-users group to GRP_AntiSpam in the directory. The finally block
        // deletes the member attribute with all its values again.
        Soap.Ldap("ldapmodify", "dn: CN=GRP_AntiSpam,DC=hosting,DC=example\nchangetype: modify\nadd: member\nmember: CN=GRP_BEL1000_ALLUSERS,OU=BEL1000,OU=belvovex,DC=hosting,DC=example\n");
        try
        {
            Assert.Equal("true", Soap.Result(Asmx, "IsAntiSpamMember", ("auth", Soap.Auth())));
        }
        finally
        {
            Soap.Ldap("ldapmodify", "dn: CN=GRP_AntiSpam,DC=hosting,DC=example\nchangetype: modify\ndelete: member\n");
        }
    }

    [Fact]
    public void ChangeAntiSpamMembershipQueuesATask()
    {
        Soap.Call(Asmx, "ChangeAntiSpamMembership", ("auth", Soap.Auth()), ("enableMembership", true));
        // The call's result is not read. Instead, the newest Modify task must be a Msg24Mailbox
        // task whose data names addMSG24Membership and BEL1000.
        var task = Soap.Sql("SELECT ObjectTyp, Data FROM he_task WHERE Action = 'Modify' ORDER BY TaskID DESC");
        Assert.StartsWith("Msg24Mailbox,", task);
        Assert.Contains("addMSG24Membership", task);
        Assert.Contains("BEL1000", task);
    }
}
