/*
 * Tests the mailbox service against a customer made fresh for each test. NewCustomer writes the
 * customer, its admin and two contract boxes to the tables, and builds an OU with user entries in
 * the directory; it returns the admin's logon context. Read methods such as find, findById,
 * statistik and the quota checks are compared with those directory entries. Write methods are
 * checked through the he_task rows they queue, which are found by the customer number inside the
 * task data. MailBox builds request DataSets from the empty result of find, and Call passes the
 * context last as autentification.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class MailBoxTests
{
    const string Asmx = "MailBoxWebService.asmx";
    const string Mandator = "OU=belvovex,DC=hosting,DC=example";
    const string Store = "CN=Mailbox Store (EXCH01),CN=First Storage Group,CN=InformationStore,CN=EXCH01,CN=Servers,CN=Configuration,DC=hosting,DC=example";
    const string Date = "2024-03-01T00:00:00";

    /// Letters only: he_login numbers new customers on from the digits that customer numbers end in.
    static string NewKunde() => "MB" + new string(Guid.NewGuid().ToString("N").Substring(0, 8).Select(c => (char)('A' + Convert.ToInt32(c.ToString(), 16))).ToArray());

    /// The customer's rows (he_customer, its admin, contract boxes Basic 1 and Premium 2), its OU with the given mailboxes
    /// (cn and further LDIF lines) in the directory, and the admin's logon context.
    static object[] NewCustomer(string kunde, int maxUser, params (string cn, string ldif)[] mailboxes)
    {
        // MAX_USER_MAILBOXES comes from maxUser and MAX_RESOURCE_MAILBOXES is always 1. The
        // admin's user name equals the customer number.
        Soap.Exec($"INSERT INTO he_customer (Mandant, Kunde, Beschreibung, MAX_USER_MAILBOXES, MAX_RESOURCE_MAILBOXES) VALUES ('belvovex', '{kunde}', 'Firma {kunde}', {maxUser}, 1)");
        Soap.Exec($"INSERT INTO he_user (Mandant, Kunde, Name, Password) VALUES ('belvovex', '{kunde}', '{kunde}', 'secret')");
        // The contracts allow 1 Basic and 2 Premium mailboxes, which the per-type quota checks
        // count against.
        Soap.Exec($"INSERT INTO he_contract_boxes (Mandant, Kunde, Mailbox_Type, Max_Number) VALUES ('belvovex', '{kunde}', 'Basic', 1), ('belvovex', '{kunde}', 'Premium', 2)");
        // Writes the OU entry first, then each mailbox as a user under it with homeMDB set to the
        // store plus its own LDIF lines. Blank lines separate the entries.
        Soap.Ldap("ldapadd", $"dn: OU={kunde},{Mandator}\nobjectClass: organizationalUnit\nou: {kunde}\n\n" + string.Concat(mailboxes.Select(m =>
            $"dn: CN={m.cn},OU={kunde},{Mandator}\nobjectClass: user\ncn: {m.cn}\nhomeMDB: {Store}\n{m.ldif}\n\n")));
        return Soap.Auth(kunde);
    }

    /// <summary>
    /// Distinguished name of a mailbox entry as NewCustomer writes it, used in publicDelegates
    /// values.
    /// </summary>
    static string Dn(string cn, string kunde) => $"CN={cn},OU={kunde},{Mandator}";

    /// Calls a method that takes the logon context last as "autentification" (most do).
    static XElement Call(string method, object[] auth, params (string, object)[] args) =>
        Soap.Call(Asmx, method, args.Append(("autentification", auth)).ToArray()).Element(Soap.Ns + method + "Result");

    /// <summary>
    /// Returns the result text. The caller passes the context itself, under the name each method
    /// expects, such as auth or authentification.
    /// </summary>
    static string Result(string method, params (string, object)[] args) => Soap.Result(Asmx, method, args);

    /// <summary>
    /// Gives null for a missing column, so the assertions report a mismatch rather than an
    /// exception.
    /// </summary>
    static string Value(XElement row, string column) => row.Elements().FirstOrDefault(e => e.Name.LocalName == column)?.Value;

    /// A MailBoxDataset with the given rows, its schema from a search that finds nothing.
    static object[] MailBox(object[] auth, params (string table, (string, object)[] columns)[] rows) =>
        Soap.DataSet(Call("find", auth, ("pattern", "-")), rows);

    /// <summary>
    /// A User row with a fixed first and last name; more appends further columns such as Title or
    /// ResourceTypeId.
    /// </summary>
    static (string, (string, object)[]) User(string userId, params (string, object)[] more) =>
        ("User", new (string, object)[] { ("UserId", userId), ("FirstName", "Max"), ("LastName", "Muster") }.Concat(more).ToArray());

    /// <summary>
    /// A Permissions row linking UserId and ForUserId.
    /// </summary>
    static (string, (string, object)[]) Permission(string userId, string forUserId) =>
        ("Permissions", new (string, object)[] { ("UserId", userId), ("ForUserId", forUserId) });

    /// <summary>
    /// The actions of this customer's tasks in TaskID order; the tests expect them joined with ';'.
    /// </summary>
    static string TaskActions(string kunde) => Soap.Sql($"SELECT Action FROM he_task WHERE Data LIKE '%<Customer>{kunde}</Customer>%' ORDER BY TaskID");

    /// <summary>
    /// The tasks' XML data in the same order, for Contains checks on fragments.
    /// </summary>
    static string TaskData(string kunde) => Soap.Sql($"SELECT Data FROM he_task WHERE Data LIKE '%<Customer>{kunde}</Customer>%' ORDER BY TaskID");

    [Fact]
    public void MailboxQuotasCountTheMailboxesOfEachTypeInTheDirectory()
    {
        var kunde = NewKunde();
        // A maximum of 3 with one Basic and one Premium mailbox leaves 3 - 2 = 1. By contract,
        // Basic has 1 - 1 = 0 left and Premium 2 - 1 = 1, so only Basic has reached its limit.
        var auth = NewCustomer(kunde, 3, ("b1", "extensionAttribute9: Basic"), ("p1", "extensionAttribute9: Premium"));
        Assert.Equal("1", Call("getRemainingMailboxCount", auth).Value);
        Assert.Equal("0", Result("getRemainingMailboxCountByType", ("authentification", auth), ("type", "Basic")));
        Assert.Equal("1", Result("getRemainingMailboxCountByType", ("authentification", auth), ("type", "Premium")));
        Assert.Equal("false", Result("IsUserMailboxLimitReached", ("auth", auth)));
        Assert.Equal("true", Result("IsUserMailboxLimitReachedForType", ("auth", auth), ("type", "Basic")));
    }

    [Fact]
    public void AnUnlimitedCustomerReachesNoLimitForATypeWithoutContract()
    {
        var kunde = NewKunde();
        // As these assertions expect, a maximum of -1 gives no overall limit and no limit for a
        // type that has no contract row.
        var auth = NewCustomer(kunde, -1);
        Assert.Equal("false", Result("IsUserMailboxLimitReached", ("auth", auth)));
        Assert.Equal("false", Result("IsUserMailboxLimitReachedForType", ("auth", auth), ("type", "Professional")));
    }

    [Fact]
    public void CheckEmailsTellsWhichAddressesAreTaken()
    {
        var kunde = NewKunde();
        var auth = NewCustomer(kunde, 5, ("mmuster", $"mail: max@{kunde}.example\nproxyAddresses: SMTP:max@{kunde}.example\nproxyAddresses: smtp:mm@{kunde}.example"));
        // The request schema comes from the service's UniqueEmailDataset.xsd, wrapped in an outer
        // element for Soap.DataSet.
        var schema = new XElement("like", XElement.Load(Path.Combine(Soap.Root, "src", "WebServices", "UniqueEmailDataset.xsd")));
        var emails = Soap.DataSet(schema, ("UniqueEmailTable", new (string, object)[] { ("Email", $"mm@{kunde}.example") }),
            ("UniqueEmailTable", new (string, object)[] { ("Email", $"new@{kunde}.example") }));
        // mm@ is a secondary proxy address of the existing mailbox and is reported as not unique;
        // the new address is unique.
        var rows = Soap.Rows(Soap.Call(Asmx, "checkEmails", ("emails", emails), ("autentification", auth)), "UniqueEmailTable");
        Assert.Equal(new[] { $"mm@{kunde}.example:false", $"new@{kunde}.example:true" }, rows.Select(r => Value(r, "Email") + ":" + Value(r, "Unique")));
    }

    [Fact]
    public void AddQueuesTheNewMailboxWithItsAddressesServicesAndLimits()
    {
        var kunde = NewKunde();
        var auth = NewCustomer(kunde, 5);
        // UserId is empty for a new mailbox. The Services rows switch Blackberry on, set a Pin and
        // give a PF_Grösse size.
        var mailbox = MailBox(auth, User("", ("Title", "Dr."), ("InitialPassword", "Start123"), ("CA9", "Premium")),
            ("Email", new (string, object)[] { ("UserId", ""), ("Name", "max.muster"), ("Domain", "muster.example"), ("Primary", true) }),
            ("Services", new (string, object)[] { ("Service", "Blackberry"), ("enable", true), ("Datum", Date) }),
            ("Services", new (string, object)[] { ("Service", "Pin"), ("Value", "4711"), ("Datum", Date) }),
            ("Services", new (string, object)[] { ("Service", "PF_Grösse"), ("Value", "102400"), ("Datum", Date) }));
        Assert.Equal("true", Call("add", auth, ("mailBox", mailbox)).Value);
        Assert.Equal("Create", TaskActions(kunde));
        var data = TaskData(kunde);
        // The company is taken from the customer's Beschreibung. Services are joined as
        // name=value|date with the date in compact form. A PF_Grösse of 102400 becomes the send
        // limit, with warn at 92160 (90 %) and hard at 112640 (110 %).
        foreach (var part in new[] { "<Action>Create</Action>", "<firstname>Max</firstname>", "<password>Start123</password>", "<CA9>Premium</CA9>",
            "<company>Firma " + kunde + "</company>", "<Attribute_c>DE</Attribute_c>", "<Attribute_countryCode>276</Attribute_countryCode>",
            "<CA13>Blackberry=True|20240301;Pin=4711|20240301</CA13>", "<mailsendlimit>102400</mailsendlimit>",
            "<mailwarnlimit>92160</mailwarnlimit>", "<mailhardlimit>112640</mailhardlimit>", "<maildefaultlimit>false</maildefaultlimit>",
            "<Name>max.muster</Name><Domain>muster.example</Domain><IsPrimary>true</IsPrimary>", "<DefaultStore>" + Store })
            Assert.Contains(part, data);
    }

    [Fact]
    public void ChangesPasswordsPermissionsAndRemovalAreQueued()
    {
        var kunde = NewKunde();
        var auth = NewCustomer(kunde, 5);
        // Three change calls and one remove give four Modify tasks and one Delete. The data holds
        // both Modify and ModifyCalendarPermissions actions.
        Assert.Equal("true", Call("changeComplete", auth, ("mailBox", MailBox(auth, User("mmuster"), Permission("mmuster", "mmuster")))).Value);
        Assert.Equal("true", Call("changePassword", auth, ("mailBox", MailBox(auth, User("mmuster"))), ("pwd", "Neu123")).Value);
        Assert.Equal("true", Call("ChangeColleagueAuthorizations", auth, ("collAuths", MailBox(auth, User("mmuster"), Permission("mmuster", "eeins")))).Value);
        Assert.Equal("true", Call("remove", auth, ("mailBox", MailBox(auth, User("mmuster")))).Value);
        Assert.Equal("Modify;Modify;Modify;Modify;Delete", TaskActions(kunde));
        var data = TaskData(kunde);
        foreach (var part in new[] { "<Action>Modify</Action>", "<Action>ModifyCalendarPermissions</Action>", "<UserId>mmuster</UserId><ForUserId>mmuster</ForUserId>",
            "<password>Neu123</password>", "<Action>ModifyColleagueAuthorizations</Action>", "<ForUserId>eeins</ForUserId>", "<Action>Delete</Action>" })
            Assert.Contains(part, data);
        // every command names the customer's own company
        Assert.DoesNotContain("musterfirma", data);
    }

    [Fact]
    public void FindFindByIdAndColleagueAuthorizationsReadTheDirectory()
    {
        var kunde = NewKunde();
        // mmuster carries the attributes the reads map: l to City, sAMAccountName to Alias_,
        // extensionAttribute9 to CA9, extensionAttribute13 to services, mDBOverQuotaLimit to
        // PF_Grösse, and publicDelegates to permissions.
        var auth = NewCustomer(kunde, 5,
            ("mmuster", $"givenName: Max\nsn: Muster\nl: Berlin\nsAMAccountName: mmuster\nextensionAttribute9: Premium\n" +
                "extensionAttribute13: Blackberry=True|20240301;Contract=Premium_2024-03-01|\nmDBOverQuotaLimit: 102400\n" +
                $"proxyAddresses: SMTP:max@{kunde}.example\nproxyAddresses: smtp:mm@{kunde}.example\n" +
                $"publicDelegates: CN=GRP_{kunde}_ALLUSERS,OU={kunde},{Mandator}\npublicDelegates: {Dn("eeins", kunde)}"),
            ("eeins", "givenName: Erika\nsn: Eins"));

        // Only mmuster is found for Mus*, with its city and alias.
        var found = Soap.Rows(Call("find", auth, ("pattern", "Mus*")), "User");
        Assert.Equal(new[] { "mmuster:Berlin:mmuster" }, found.Select(r => Value(r, "UserId") + ":" + Value(r, "City") + ":" + Value(r, "Alias_")));

        var mailbox = Call("findById", auth, ("id", "mmuster"));
        Assert.Equal("Premium", Value(Soap.Rows(mailbox, "User").Single(), "CA9"));
        // The upper-case SMTP: proxy address is the primary one; the lower-case smtp: address is
        // not.
        Assert.Equal(new[] { $"max@{kunde}.example:true", $"mm@{kunde}.example:false" },
            Soap.Rows(mailbox, "Email").Select(r => Value(r, "Name") + "@" + Value(r, "Domain") + ":" + Value(r, "Primary")));
        // Services are keyed by name. Blackberry=True in extensionAttribute13 gives enable true,
        // and mDBOverQuotaLimit gives the PF_Grösse value.
        var services = Soap.Rows(mailbox, "Services").ToDictionary(r => Value(r, "Service"));
        Assert.Equal("true", Value(services["Blackberry"], "enable"));
        Assert.Equal("Premium", Value(services["PF_Klasse"], "Value"));
        Assert.Equal("102400", Value(services["PF_Grösse"], "Value"));
        // findById gives exactly one Permissions row, whose ForUserId is the mailbox itself.
        Assert.Equal("mmuster", Value(Soap.Rows(mailbox, "Permissions").Single(), "ForUserId"));

        // GetColleagueAuthorizations lists eeins from its publicDelegates DN.
        var colleagues = Soap.Rows(Call("GetColleagueAuthorizations", auth, ("userId", "mmuster")), "Permissions");
        Assert.Contains(colleagues, r => Value(r, "ForUserId") == "eeins");
    }

    [Fact]
    public void StatistikGivesTheMailboxSizesFromTheExchangeServer()
    {
        var kunde = NewKunde();
        // The alias is lower case and also names the folder that the item file is written to
        // below.
        var alias = kunde.ToLower() + "stat";
        var auth = NewCustomer(kunde, 5, (alias, "displayName: Sandra Stat\nextensionAttribute13: Archive=True|\nmDBOverQuotaLimit: 51200\n" +
            $"legacyExchangeDN: /o=Hosting/ou=First Administrative Group/cn=Recipients/cn={alias}\n" +
            "msExchHomeServerName: /o=Hosting/ou=First Administrative Group/cn=Configuration/cn=Servers/cn=EXCH01"));
        // One 3000-byte item in the mailbox's folder, for which statistik must report a
        // MailBoxSize of 3.
        var items = Path.Combine(Soap.Root, "run", "exchange", "exch01", alias);
        Directory.CreateDirectory(items);
        File.WriteAllBytes(Path.Combine(items, "1.eml"), new byte[3000]);

        var row = Soap.Rows(Call("statistik", auth, ("pattern", "*")), "Statistik").Single();
        // Archiv comes from Archive=True in extensionAttribute13, Blackberry is false with no
        // entry, and MailboxMaxSize comes from mDBOverQuotaLimit.
        Assert.Equal("Sandra Stat,51200,true,false,3", string.Join(",", new[] { "Description", "MailboxMaxSize", "Archiv", "Blackberry", "MailBoxSize" }.Select(c => Value(row, c))));
    }

    [Fact]
    public void ResourcesAreFoundByTypeWithTheirPermissionsAndCountAgainstTheLimit()
    {
        var kunde = NewKunde();
        var auth = NewCustomer(kunde, 5, ("raum1", $"displayName: Raum 1\nextensionAttribute10: 7;Besprechungsraum\nproxyAddresses: SMTP:raum1@{kunde}.example\n" +
            $"publicDelegates: {Dn("mmuster", kunde)}"));
        // One resource against a MAX_RESOURCE_MAILBOXES of 1 already reaches the limit.
        Assert.Equal("true", Result("IsResourceMailboxLimitReached", ("auth", auth)));
        // extensionAttribute10 holds the type id and text separated by ';', read back as
        // ResourceTypeId 7 and ResourceTypeText.
        var found = Soap.Rows(Call("findResources", auth, ("pattern", "*"), ("typeId", "7")), "User");
        Assert.Equal(new[] { "raum1:7:Besprechungsraum" }, found.Select(r => Value(r, "UserId") + ":" + Value(r, "ResourceTypeId") + ":" + Value(r, "ResourceTypeText")));
        var resource = Call("findResourceById", auth, ("id", "raum1"));
        Assert.Equal("mmuster", Value(Soap.Rows(resource, "Permissions").Single(), "ForUserId"));
    }

    [Fact]
    public void UserMailboxLimitAndFindLeaveOutResourceMailboxes()
    {
        var kunde = NewKunde();
        // A maximum of 4 with three users and one resource is not reached, so the resource does
        // not count. find also lists only u1 to u3, sorted here because the order is not fixed.
        var auth = NewCustomer(kunde, 4, ("u1", "sn: Eins"), ("u2", "sn: Zwei"), ("u3", "sn: Drei"), ("raum1", "extensionAttribute10: 7;Besprechungsraum"));
        Assert.Equal("false", Result("IsUserMailboxLimitReached", ("auth", auth)));
        Assert.Equal(new[] { "u1", "u2", "u3" }, Soap.Rows(Call("find", auth, ("pattern", "*")), "User").Select(r => Value(r, "UserId")).OrderBy(u => u));
    }

    [Fact]
    public void ResourceChangesAreQueuedForTheResourceStore()
    {
        var kunde = NewKunde();
        var auth = NewCustomer(kunde, 5);
        // One DataSet serves all three calls: a User row with a resource type and a permission for
        // mmuster.
        var resource = MailBox(auth, User("raum1", ("ResourceTypeId", "7"), ("ResourceTypeText", "Raum")), Permission("raum1", "mmuster"));
        Assert.Equal("true", Call("addResource", auth, ("resource", resource)).Value);
        Assert.Equal("true", Call("changeResourceComplete", auth, ("resource", resource)).Value);
        Assert.Equal("true", Call("removeResource", auth, ("mailBox", resource)).Value);
        // Three calls give four tasks. The data holds ModifyResource and
        // ModifyResourcePermissions, RmbType joins the type id and text with ';', and the default
        // store is the resource store.
        Assert.Equal("Create;Modify;Modify;Delete", TaskActions(kunde));
        var data = TaskData(kunde);
        foreach (var part in new[] { "<Action>CreateResource</Action>", "<protocolIMAP4>false</protocolIMAP4>", "<RmbType>7;Raum</RmbType>",
            "<DefaultStore>CN=Resource Store (EXCH01)", "<Action>ModifyResource</Action>", "<Action>ModifyResourcePermissions</Action>",
            "<ForUserId>mmuster</ForUserId>", "<Action>DeleteResource</Action>" })
            Assert.Contains(part, data);
        // The resource tasks must not carry the musterfirma company either.
        Assert.DoesNotContain("musterfirma", data);
    }
}
