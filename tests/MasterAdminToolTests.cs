/*
 * Tests the master admin tool web service, whose calls take an authenticated data set.
 * Authenticate logs an operator on, Ads turns its result into the nodes sent back as the ads
 * argument, and Call does this afresh as admin before every request. Fixtures are written straight
 * into the database with Soap.Exec and into the directory with Soap.Ldap. Effects are checked in
 * tables, in queued he_task rows and in delivered mails. Lock and password changes are queued
 * rather than applied, so TaskData reads every task that names a customer, in task order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel with each other, which matters because
/// ClearAll empties he_settings_control as a whole.
/// </summary>
[Collection("he_settings_control")]
public class MasterAdminToolTests
{
    const string Asmx = "MasterAdminToolWebService.asmx";
    const string Mandator = "OU=belvovex,DC=hosting,DC=example";
    const string Store = "CN=Mailbox Store (EXCH01),CN=First Storage Group,CN=InformationStore,CN=EXCH01,CN=Servers,CN=Configuration,DC=hosting,DC=example";

    /// A name of letters only (customer numbers must not end in digits: he_login counts new customers on from them).
    static string NewName(string prefix) => prefix + new string(Guid.NewGuid().ToString("N").Substring(0, 8).Select(c => (char)('A' + Convert.ToInt32(c.ToString(), 16))).ToArray());

    /// <summary>
    /// Returns the AuthenticateResult element, or null when the service answers without one, as it
    /// does for a locked-out operator.
    /// </summary>
    static XElement Authenticate(string user = "admin", string password = "admin", string language = "de") =>
        Soap.Call(Asmx, "Authenticate", ("mandator", "belvovex"), ("userid", user), ("password", password), ("language", language)).Element(Soap.Ns + "AuthenticateResult");

    static object[] Ads(string user = "admin", string password = "admin") => Authenticate(user, password).Nodes().ToArray();

    /// <summary>
    /// Prepends a fresh admin ads to the given arguments, so every call authenticates anew, and
    /// returns the element named after the method plus Result.
    /// </summary>
    static XElement Call(string method, params (string, object)[] args) =>
        Soap.Call(Asmx, method, new (string, object)[] { ("ads", Ads()) }.Concat(args).ToArray()).Element(Soap.Ns + method + "Result");

    /// <summary>
    /// Columns are matched by local name only, so the data set namespace does not matter, and a
    /// missing column gives null.
    /// </summary>
    static string Value(XElement row, string column) => row.Elements().FirstOrDefault(e => e.Name.LocalName == column)?.Value;

    /// <summary>
    /// Role is stored as given. The tests use 1, which may read users but not create them.
    /// </summary>
    static void NewOperator(string name, int role) =>
        Soap.Exec($"INSERT INTO he_user (Mandant, Kunde, Name, Password, Nachname, EMail, Role) VALUES ('belvovex', 'BEL1000', '{name}', 'secret', 'Operator', '{name}@hosting.example', {role})");

    /// A customer of belvovex with the given users (name, e-mail, mobile) and, when mailboxes are given, its OU with them.
    static string NewCustomer(int maxUser = 5, (string name, string email, string mobile)[] users = null, params (string cn, string ldif)[] mailboxes)
    {
        // Each of eight hex digits becomes the letter at that offset from A, so 0 gives A and f
        // gives P. For example, MT with 3a9f0c1b gives MTDKJPAMBL, a number that ends in no digit.
        var kunde = NewName("MT");
        Soap.Exec($"INSERT INTO he_customer (Mandant, Kunde, Beschreibung, Fremdkundennummer, MAX_USER_MAILBOXES) VALUES ('belvovex', '{kunde}', 'Firma {kunde}', 'F{kunde}', {maxUser})");
        foreach (var u in users ?? new (string, string, string)[0])
            Soap.Exec($"INSERT INTO he_user (Mandant, Kunde, Name, Password, EMail, MobilePhone) VALUES ('belvovex', '{kunde}', '{u.name}', 'secret', '{u.email}', '{u.mobile}')");
        // Without mailboxes no OU is created. Otherwise the LDIF holds the customer OU and then
        // one user entry per mailbox, each placed in the store and given the caller's extra
        // attribute lines, with entries separated by blank lines.
        if (mailboxes.Length > 0)
            Soap.Ldap("ldapadd", $"dn: OU={kunde},{Mandator}\nobjectClass: organizationalUnit\nou: {kunde}\n\n" + string.Concat(mailboxes.Select(m =>
                $"dn: CN={m.cn},OU={kunde},{Mandator}\nobjectClass: user\ncn: {m.cn}\nhomeMDB: {Store}\n{m.ldif}\n\n")));
        return kunde;
    }

    /// <summary>
    /// The data set is built from the schema file in the source tree, so it follows the service's
    /// own schema; only the name and last name vary.
    /// </summary>
    static object[] AdminUser(string name, string lastName) =>
        Soap.DataSet(new XElement("like", XElement.Load(Path.Combine(Soap.Root, "src", "WebServices", "AdminUserDataSet.xsd"))),
            ("AdminUserTable", new (string, object)[] { ("Mandant", "belvovex"), ("Name", name), ("Password", "secret"), ("Nachname", lastName),
                ("Vorname", "Max"), ("MobilePhone", ""), ("EMail", name + "@hosting.example"), ("Role", 1) }));

    /// <summary>
    /// Soap.Sql gives empty text when no row matches, which the tests use to show that nothing was
    /// queued.
    /// </summary>
    static string TaskData(string kunde) => Soap.Sql($"SELECT Data FROM he_task WHERE Data LIKE '%<Customer>{kunde}</Customer>%' ORDER BY TaskID");

    [Fact]
    public void AuthenticateLocksTheOperatorOutAfterTooManyFailedLogins()
    {
        var name = NewName("op");
        NewOperator(name, 1);
        var ads = Authenticate(name, "secret", "en");
        Assert.Equal("1", Value(Soap.Rows(ads, "he_User").Single(), "Role"));
        Assert.Equal("belvovex", Value(Soap.Rows(ads, "he_mandant").Single(), "MANDANT"));
        Assert.Equal("en", Value(Soap.Rows(ads, "Language").First(), "Language"));
        // Four wrong passwords still return a data set, only without a user row. The fifth returns
        // nothing at all, and from then on even the right password yields no user row.
        for (var i = 1; i < 5; i++)
            Assert.Empty(Soap.Rows(Authenticate(name, "wrong"), "he_User"));
        Assert.Null(Authenticate(name, "wrong"));
        Assert.Empty(Soap.Rows(Authenticate(name, "secret"), "he_User"));
    }

    [Fact]
    public void AReadingOperatorMayReadButNotManageUsers()
    {
        var name = NewName("op");
        NewOperator(name, 1);
        var ads = Ads(name, "secret");
        Assert.Contains(Soap.Rows(Soap.Call(Asmx, "GetAllAdministrativeUsers", ("ads", ads)), "he_User"), r => Value(r, "Name") == name);
        // A reading operator sees the user list, but CreateUser answers false for them.
        Assert.Equal("false", Soap.Result(Asmx, "CreateUser", ("ads", ads), ("user", AdminUser(NewName("u"), "Muster"))));
    }

    [Fact]
    public void AnotherMandatorIsOutOfReach()
    {
        var ads = Authenticate();
        // Rewriting the mandator in the ads makes the service refuse. The user list comes back
        // null, a lock for that mandator fails and no task is queued.
        Soap.Set(ads, "he_mandant", "MANDANT", "other");
        Assert.Null(Soap.Call(Asmx, "GetAllAdministrativeUsers", ("ads", ads.Nodes().ToArray())).Element(Soap.Ns + "GetAllAdministrativeUsersResult"));
        var kunde = NewName("MT");
        Assert.Equal("false", Call("SetLockLevelForCustomer", ("mandator", "other"), ("customer", kunde), ("lockLevel", 10000), ("calledByBatch", false)).Value);
        Assert.Equal("", TaskData(kunde));
    }

    [Fact]
    public void OperatorsCreateFindUpdateAndDeleteUsers()
    {
        var name = NewName("u");
        Assert.Equal("true", Call("CreateUser", ("user", AdminUser(name, "Muster"))).Value);
        // The hit carries the description of its customer joined in, not only he_user columns.
        var found = Soap.Rows(Call("SearchUserByCompany", ("company", "BEL1000"), ("pattern", name)), "he_User").Single();
        Assert.Equal("Muster,Belvovex Betrieb", Value(found, "Nachname") + "," + Value(found, "CustomerDescription"));
        Assert.Equal("true", Call("UpdateUser", ("user", AdminUser(name, "Neumann"))).Value);
        // UpdateUser changes the last name but keeps the user under the same customer.
        Assert.Equal("BEL1000,Neumann", Soap.Sql($"SELECT Kunde, Nachname FROM he_user WHERE Name = '{name}'"));
        Assert.Equal("true", Call("DeleteUser", ("user", AdminUser(name, "Neumann"))).Value);
        Assert.Equal("", Soap.Sql($"SELECT Name FROM he_user WHERE Name = '{name}'"));
    }

    [Fact]
    public void ChangePasswordStoresAndMailsTheNewPassword()
    {
        var name = NewName("op");
        NewOperator(name, 1);
        var password = NewName("pw");
        Assert.Equal("true", Call("ChangePassword", ("userId", name), ("pwd", password), ("reason", 3)).Value);
        Assert.Equal(password, Soap.Sql($"SELECT Password FROM he_user WHERE Name = '{name}'"));
        // The subject arrives Q-encoded and the body as base64 after the first blank line.
        // Convert.FromBase64String skips the leading line breaks, so the password is searched for
        // in the decoded text.
        var mail = Soap.WaitForMail("To: " + name + "@hosting.example", "Subject: =?utf-8?Q?Ihr=20neues=20Passwort");
        Assert.Contains(password, Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\n\n")))));
    }

    [Fact]
    public void SearchUserFindsTheUsersOfTheOwnMandatorByMobileNumber()
    {
        // A random eight-digit tail makes the number unique, for example 017012345678.
        var mobile = "0170" + new Random().Next(10000000, 99999999);
        var kunde = NewCustomer(users: new[] { (NewName("u"), "u@hosting.example", mobile) });
        var other = NewName("md");
        // A second mandator holds a user with the same number, and that user must not appear among
        // the hits.
        Soap.Exec($"INSERT INTO he_mandant (Mandant, LDAP_PFAD, LDAP_PREFIX, DefaultDomain, Store, ResourceStore) VALUES ('{other}', 'OU={other},DC=hosting,DC=example', 'OTH', 'other.example', 's', 'r')");
        Soap.Exec($"INSERT INTO he_customer (Mandant, Kunde, Beschreibung) VALUES ('{other}', 'OTH1', 'Fremd')");
        Soap.Exec($"INSERT INTO he_user (Mandant, Kunde, Name, Password, MobilePhone) VALUES ('{other}', 'OTH1', 'fremd', 'secret', '{mobile}')");
        var found = Soap.Rows(Call("SearchUser", ("pattern", mobile)), "he_User");
        Assert.Equal(new[] { "belvovex:" + kunde }, found.Select(r => Value(r, "Mandant") + ":" + Value(r, "Kunde")));
    }

    [Fact]
    public void SearchCompanyFindsCustomersByTheirExternalNumber()
    {
        var kunde = NewCustomer();
        var found = Soap.Rows(Call("SearchCompany", ("pattern", kunde)), "he_customer").Single();
        Assert.Equal(kunde, Value(found, "Kunde"));
    }

    [Fact]
    public void LockChangesAreQueuedAsTasks()
    {
        var kunde = NewCustomer();
        // Action 3 and a user lock level each queue a task, while action 5 raises a SOAP fault.
        // The checked parts may sit in different tasks, since TaskData joins all of them.
        Assert.Equal("true", Call("ChangeLockState", ("company", kunde), ("mtaLockAction", 3)).Value);
        Assert.Equal("true", Call("SetLockLevelForUser", ("mandator", "belvovex"), ("customer", kunde), ("user", "mmuster"), ("lockLevel", 10000), ("calledByBatch", true)).Value);
        Assert.Throws<SoapFault>(() => Call("ChangeLockState", ("company", kunde), ("mtaLockAction", 5)));
        var data = TaskData(kunde);
        foreach (var part in new[] { "<MatLockState>2147483647</MatLockState>", "<ChangeAllowBatchFlag>true</ChangeAllowBatchFlag><NewAllowBatchFlag>false</NewAllowBatchFlag>",
            "<User>mmuster</User><MatLockState>10000</MatLockState><CalledByBatch>true</CalledByBatch>" })
            Assert.Contains(part, data);
    }

    [Fact]
    public void LockLevelsAreReadFromTheCustomers()
    {
        var kunde = NewCustomer();
        // GetLockLevel reads LockState, and GetLockedCustomersByLevel lists a customer only under
        // its own level.
        Soap.Exec($"UPDATE he_customer SET LockState = 10000, LockDate = '2024-03-01' WHERE Kunde = '{kunde}'");
        Assert.Equal("10000", Call("GetLockLevel", ("company", kunde)).Value);
        Assert.Contains(Soap.Rows(Call("GetLockedCustomersByLevel", ("lockLevel", 10000)), "LockedCustomers"), r => Value(r, "Customer") == kunde);
        Assert.DoesNotContain(Soap.Rows(Call("GetLockedCustomersByLevel", ("lockLevel", 0)), "LockedCustomers"), r => Value(r, "Customer") == kunde);
    }

    [Fact]
    public void LockMailsGoToEveryUserOfTheCustomerAndAsSmsToTheirMobiles()
    {
        var mobile = "0170" + new Random().Next(10000000, 99999999);
        // The second user has no mobile, so only the first one gets an SMS.
        var kunde = NewCustomer(users: new[] { (NewName("u"), "a@" + NewName("d") + ".example", mobile), (NewName("u"), "b@" + NewName("d") + ".example", "") });
        // Rows come back joined by semicolons, and ordering by address keeps addresses[0] stable.
        var addresses = Soap.Sql($"SELECT EMail FROM he_user WHERE Kunde = '{kunde}' ORDER BY EMail").Split(';');
        Assert.Equal("true", Call("SendLockMails", ("mandator", "belvovex"), ("customer", kunde), ("locklevel", 10000), ("language", "en")).Value);
        // The gateway recipient is 49 plus the number without its leading 0, so 017012345678 gives
        // 4917012345678.
        foreach (var to in addresses.Append("49" + mobile.Substring(1) + "@sms.hosting.example"))
            Assert.NotNull(Soap.WaitForMail("To: " + to, "Subject: Your hosted Exchange account has been locked"));
        // Level 0 sends the unlock notice instead, here in German.
        Assert.Equal("true", Call("SendLockMail", ("toAddress", addresses[0]), ("locklevel", 0), ("language", "de")).Value);
        Assert.NotNull(Soap.WaitForMail("To: " + addresses[0], "Subject: Ihr Hosted-Exchange-Zugang ist wieder freigeschaltet"));
    }

    [Fact]
    public void StatisticsAndLimitsCountTheCustomersMailboxes()
    {
        // The limit is 5 and the directory holds two mailboxes, so 3 remain, the current count is
        // 2 and the exceeding is 2 minus 5, that is -3.
        var kunde = NewCustomer(5, null, ("m1", ""), ("m2", ""));
        Soap.Exec($"INSERT INTO he_customer_history (Mandant, Kunde, Remark) VALUES ('belvovex', '{kunde}', 'angelegt')");
        var statistics = Call("GetStatistics", ("company", kunde));
        Assert.Equal("5,3", string.Join(",", new[] { "MailboxLimit", "RemainingMailboxes" }.Select(c => Value(Soap.Rows(statistics, "Statistics").Single(), c))));
        Assert.Single(Soap.Rows(statistics, "CustomerHistory"));
        Assert.Equal("2", Call("GetCurrentMailboxCount", ("customer", kunde), ("service", "compro24")).Value);
        Assert.Equal("-3", Call("GetLimitExceeding", ("customer", kunde), ("service", "compro24")).Value);
    }

    [Fact]
    public void SearchMsisdnsFiltersByBindingState()
    {
        var prefix = "4917" + new Random().Next(1000000, 9999999);
        var kunde = NewCustomer();
        // The first number has no mandator or customer and ComPro24State 0; the second is bound,
        // with state 1.
        Soap.Exec($"INSERT INTO he_msisdn (MSISDN, MailboxCount, ComPro24State, TechnicalState) VALUES ('{prefix}1', 2, 0, 3)");
        Soap.Exec($"INSERT INTO he_msisdn (MSISDN, MailboxCount, ComPro24State, TechnicalState, Mandator, Customer) VALUES ('{prefix}2', 2, 1, 3, 'belvovex', '{kunde}')");
        // The MSISDNs are sorted so the comparison does not depend on result order.
        string Found(int state) => string.Join(",", Soap.Rows(Call("SearchMsisdns", ("pattern", prefix), ("compro24State", state)), "he_msisdn").Select(r => Value(r, "MSISDN")).OrderBy(m => m));
        // State 0 yields only the unbound number, while -1 yields both.
        Assert.Equal(prefix + "1", Found(0));
        Assert.Equal(prefix + "1," + prefix + "2", Found(-1));
    }

    [Fact]
    public void SearchMailboxUserFindsMailboxesByCustomerAndQueuesTheirPasswords()
    {
        // zz1 is created before aa1, so the expected order shows that the service sorts by user
        // id.
        var kunde = NewCustomer(5, null, ("zz1", "givenName: Zora\nsn: Zeta"), ("aa1", "givenName: Anna\nsn: Alpha"));
        var rows = Soap.Rows(Call("SearchMailboxUser", ("pattern", "*")), "MailboxUser").Where(r => Value(r, "CompanyId") == kunde);
        Assert.Equal(new[] { "aa1", "zz1" }, rows.Select(r => Value(r, "UserId")));
        // The password change is queued as a modify task that carries the new password.
        Assert.Equal("true", Call("ChangeMailboxUserPassword", ("companyId", kunde), ("userId", "aa1"), ("password", "Neu123")).Value);
        var data = TaskData(kunde);
        Assert.Contains("<Action>modify</Action>", data);
        Assert.Contains("<UserId>aa1</UserId>", data);
        Assert.Contains("<password>Neu123</password>", data);
    }

    [Fact]
    public void CustomerStatesCompareTheDirectoryWithTheCustomers()
    {
        var kunde = NewCustomer(5, null, ("m1", ""));
        var orphan = NewName("OR");
        // An OU in the directory without a customer row must be reported with ExtFound false.
        Soap.Ldap("ldapadd", $"dn: OU={orphan},{Mandator}\nobjectClass: organizationalUnit\nou: {orphan}\n");
        var states = Soap.Rows(Call("GetCustomerStates", ("baseLdap", Mandator)), "he_customer");
        Assert.Contains(states, r => Value(r, "Kunde") == kunde && Value(r, "ExtFound") == "true" && Value(r, "ExtCurrentMailbox") == "1");
        Assert.Contains(states, r => Value(r, "ExtOU") == "OU=" + orphan && Value(r, "ExtFound") == "false");
        var state = Soap.Rows(Call("GetCustomerState", ("fullLdap", $"OU={kunde},{Mandator}")), "he_customer").Single();
        Assert.Equal("true,1", Value(state, "ExtFound") + "," + Value(state, "ExtCurrentMailbox"));
    }

    [Fact]
    public void CreateCustomerMakesTheCustomerWithItsAdmin()
    {
        var name = NewName("adm");
        // Kunde is left empty so the service assigns the number, which must be BEL followed by
        // digits.
        var customer = Soap.DataSet(Soap.Logon(), ("he_customer", new (string, object)[] { ("Mandant", "belvovex"), ("Kunde", ""),
            ("Beschreibung", "Neukunde"), ("Fremdkundennummer", "78"), ("MAX_SHAREPOINT", 1), ("MAX_USER_MAILBOXES", 10), ("MAX_RESOURCE_MAILBOXES", 2),
            ("MAX_DISTRIBUTION_LISTS", 3), ("MAX_CONTACTS", 4), ("MAX_DOMAINS_NEW", 1), ("MAX_DOMAINS_ADOPT", 1), ("MAX_SHAREPOINT_USER", 5) }));
        // CreateCustomer takes its ads as mads and the new admin as auds, and returns the customer
        // and user rows it stored.
        var result = Soap.Call(Asmx, "CreateCustomer", ("mads", Ads()), ("customerData", customer), ("auds", AdminUser(name, "Neu")))
            .Element(Soap.Ns + "CreateCustomerResult");
        var kunde = Value(Soap.Rows(result, "he_customer").Single(), "Kunde");
        Assert.Matches("^BEL[0-9]+$", kunde);
        Assert.Equal(name, Value(Soap.Rows(result, "he_User").Single(), "Name"));
        Assert.Equal("Neukunde", Soap.Sql($"SELECT Beschreibung FROM he_customer WHERE Kunde = '{kunde}'"));
    }

    [Fact]
    public void ClearAllDeletesEveryUiText()
    {
        Soap.Exec("INSERT INTO he_settings_control (Sprache, Page, Control, Property, Inhalt, Mandant) VALUES ('de', 'x.aspx', 'c', 'Text', 'x', '*')");
        // Counting all rows, not only the inserted one, shows that the whole table is emptied.
        Assert.Equal("true", Call("ClearAll").Value);
        Assert.Equal("0", Soap.Sql("SELECT COUNT(*) FROM he_settings_control"));
    }
}
