/*
 * Tests the client manager service, through which a contract manager creates, reads, lists,
 * updates and deletes customer contracts and sends access data. The manager is a he_User of
 * customer BEL1000 with a manager role. Setup goes mostly by direct SQL: NewManager inserts the
 * manager, Contract inserts a customer it owns with an address, mailbox contingents and optional
 * UM numbers, and AddUmNumbers fills the he_um pool. Every call passes the manager's Authenticate
 * dataset as its login context, and a forged context, whose password was changed on the client,
 * shows that the service checks it. Results are checked in the database, the directory by LDAP
 * search, the he_task queue and delivered mail.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class ClientManagerTests
{
    const string Asmx = "ClientManagerWebService.asmx";
    /// <summary>
    /// The three directory contacts that a contract gets as Custom Recipient tasks once it holds UM
    /// numbers, and loses when it drops them all.
    /// </summary>
    static readonly string[] UmContacts = { "Unified Messaging Fax", "Unified Messaging SMS", "Unified Messaging PDF" };

    /// <summary>
    /// Gives null for a wrong password or a role the service does not accept as manager.
    /// </summary>
    static XElement Authenticate(string name, string password) =>
        Soap.Call(Asmx, "Authenticate", ("mandator", "belvovex"), ("userid", name), ("password", password)).Element(Soap.Ns + "AuthenticateResult");

    /// A he_User of the operator customer with the role (password "secret"): a contract manager of the test's own.
    static string NewManager(int role = 4)
    {
        var name = Soap.NewName("cm");
        // Role 4 is the default, and the role test shows that what counts is bit 4: roles 4 and 12
        // log in, while 3 and 8 do not.
        Soap.Exec($"INSERT INTO he_user (Mandant, Kunde, Name, Password, Role) VALUES ('belvovex', 'BEL1000', '{name}', 'secret', {role})");
        return name;
    }

    /// The manager's login context (DS_CmUser) as the web methods take it; with forged, its password changed by the client.
    static object[] Manager(string name, bool forged = false)
    {
        // A fresh Authenticate on each call, so a successful login also resets FailedLogins.
        var ds = Authenticate(name, "secret");
        if (forged)
            Soap.Set(ds, "he_User", "Password", "forged");
        return ds.Nodes().ToArray();
    }

    static string Ou(string kunde) => $"OU={kunde},OU=belvovex,DC=hosting,DC=example";

    /// <summary>
    /// The admin dataset is shaped on the he_login findAll result; the admin's password is
    /// "secret".
    /// </summary>
    static object[] AdminUser(string admin) => Soap.DataSet(
        Soap.Call("he_login.asmx", "findAll", ("auth", Soap.Auth())).Element(Soap.Ns + "findAllResult"),
        ("AdminUserTable", new (string, object)[] { ("Mandant", "belvovex"), ("Name", admin), ("Password", "secret"), ("Nachname", "Muster"),
            ("Vorname", "Erika"), ("MobilePhone", ""), ("EMail", admin + "@kunde.example"), ("Role", 0) }));

    /// A contract of the manager, made with SQL: a customer with its admin user (name = the customer number in lower case,
    /// password "secret"), an address, the three mailbox contingents and umNumbers reserved UM numbers.
    static (string kunde, string admin) Contract(string manager, int umNumbers = 0)
    {
        // The two strings name extra columns and their values, each led by a comma: the owning
        // manager and 15 user mailboxes, which the data test reads back.
        var (_, kunde) = Soap.NewCustomer(", ContractOwner, MAX_USER_MAILBOXES", $", '{manager}', 15");
        // Company "Firma {kunde}" is what lets find match the pattern "firma " plus the customer
        // number in lower case.
        Soap.Exec($"INSERT INTO he_customeraddress (Mandant, Kunde, Strasse, Title, Company) VALUES ('belvovex', '{kunde}', 'Hauptstr. 1', 'Frau', 'Firma {kunde}')");
        // Three contingents of 5 each, which the update test expects to keep except for the one it
        // changes.
        foreach (var type in new[] { "Basic", "Premium", "Professional" })
            Soap.Exec($"INSERT INTO he_contract_boxes (Mandant, Kunde, Mailbox_Type, Max_Number) VALUES ('belvovex', '{kunde}', '{type}', 5)");
        AddUmNumbers(umNumbers, kunde);
        return (kunde, kunde.ToLower());
    }

    /// Puts count UM numbers of the test's own into the pool (company null) or reserves them for a customer.
    static void AddUmNumbers(int count, string company = null)
    {
        // NewName("49") gives each number a unique value, and a null company puts it in the free
        // pool for a reservation to take.
        for (var i = 0; i < count; i++)
            Soap.Exec($"INSERT INTO he_um (Number, Company) VALUES ('{Soap.NewName("49")}', {(company == null ? "NULL" : $"'{company}'")})");
    }

    static XElement ContractData(string manager, string admin, string kunde) =>
        Soap.Call(Asmx, "getContractData", ("manager", Manager(manager)), ("UserId", admin), ("Kunde", kunde)).Element(Soap.Ns + "getContractDataResult");

    /// UpdateCustomerContract with the contract data as getContractData gives it, changed by change.
    static XElement Update(string manager, string admin, string kunde, int umNumbers, Action<XElement> change = null)
    {
        // The current contract data is fetched, optionally changed in place and sent back whole.
        // UmNumbersNew is the total the contract should end up with: 0 to 2 reserves 2, and 2 to 1
        // keeps one.
        var data = ContractData(manager, admin, kunde);
        change?.Invoke(data);
        return Soap.Call(Asmx, "UpdateCustomerContract", ("manager", Manager(manager)), ("customerContractData", data.Nodes().ToArray()),
            ("auds", AdminUser(admin)), ("UmNumbersNew", umNumbers)).Element(Soap.Ns + "UpdateCustomerContractResult");
    }

    /// <summary>
    /// The result element is named after the method plus "Result", and the customer numbers are
    /// read from V_CONTRACTS.
    /// </summary>
    static string[] Find(string method, string pattern, string manager) =>
        Soap.Values(Soap.Call(Asmx, method, ("pattern", pattern), ("manager", Manager(manager))).Element(Soap.Ns + method + "Result"), "V_CONTRACTS", "Kunde");

    /// <summary>
    /// The tasks' messages come back in TaskID order, split at the ';' between rows.
    /// RemoveEmptyEntries turns an empty result into an empty array.
    /// </summary>
    static string[] UmContactTasks(string kunde) =>
        Soap.Sql($"SELECT Message FROM he_task WHERE ObjectTyp = 'Custom Recipient' AND racf = '{kunde}' ORDER BY TaskID").Split(';', StringSplitOptions.RemoveEmptyEntries);

    /// <summary>
    /// With test true, the service sends a test text instead of the access data.
    /// </summary>
    static string SendPwd(string user, string method, bool test) =>
        Soap.Result(Asmx, "sendPWD", ("mandator", "belvovex"), ("userid", user), ("language", "*"), ("preferredMethod", method), ("test", test));

    [Fact]
    public void AuthenticateGivesTheManagerOfTheReadme()
    {
        // The built-in manager account logs in with its name as password and role 4.
        var manager = Authenticate("manager", "manager");
        Assert.Equal(new[] { "manager" }, Soap.Values(manager, "he_User", "Name"));
        Assert.Equal(new[] { "4" }, Soap.Values(manager, "he_User", "Role"));
    }

    [Fact]
    public void OnlyAManagerRoleWithItsPasswordLogsInAndMissesAreCounted()
    {
        var manager = NewManager();
        Assert.Null(Authenticate(manager, "wrong"));
        // A wrong password raises FailedLogins to 1, and the successful login after it resets the
        // counter to 0.
        Assert.Equal("1", Soap.Sql($"SELECT FailedLogins FROM he_user WHERE Name = '{manager}'"));
        Assert.NotNull(Authenticate(manager, "secret"));
        Assert.Equal("0", Soap.Sql($"SELECT FailedLogins FROM he_user WHERE Name = '{manager}'"));

        // an operator (role 3, below Manager) is not found and counted; role 8 is above Manager without its bit, 12 with it
        var operatorUser = NewManager(3);
        var other = NewManager(8);
        Assert.Null(Authenticate(operatorUser, "secret"));
        Assert.Null(Authenticate(other, "secret"));
        // Ordered by role, "1;0" shows the role-3 user counted a miss while the role-8 user was
        // not.
        Assert.Equal("1;0", Soap.Sql($"SELECT FailedLogins FROM he_user WHERE Name IN ('{operatorUser}', '{other}') ORDER BY Role"));
        Assert.NotNull(Authenticate(NewManager(12), "secret"));
    }

    [Fact]
    public void CreateCustomerContractMakesCustomerAdminStructureAndUmContacts()
    {
        var manager = NewManager();
        var admin = Soap.NewName("a");
        // Two pool numbers, so a reservation of 2 can be met.
        AddUmNumbers(2);
        // Each contingent row has an empty Kunde, so the service can fill in the new customer
        // number.
        var boxes = new[] { "Basic", "Premium", "Professional" }.Select(type => ("he_contract_boxes", new (string, object)[] {
            ("Mandant", "belvovex"), ("Kunde", ""), ("Mailbox_Type", type), ("Max_Number", 5), ("Is_Archiving_Checked", false), ("Is_Blackberry_Checked", false) }));
        // CustAddressID -1 marks a new address row.
        var customer = Soap.DataSet(Soap.Logon(), new[] {
            ("he_customer", new (string, object)[] { ("Mandant", "belvovex"), ("Kunde", ""), ("Beschreibung", "Vertrag " + admin), ("Fremdkundennummer", admin),
                ("MAX_SHAREPOINT", 1), ("MAX_USER_MAILBOXES", 15), ("MAX_RESOURCE_MAILBOXES", 2), ("MAX_DISTRIBUTION_LISTS", 3), ("MAX_CONTACTS", 20),
                ("MAX_DOMAINS_NEW", 1), ("MAX_DOMAINS_ADOPT", 1), ("MAX_SHAREPOINT_USER", 5), ("ContractOwner", manager) }),
            ("CustAddressTable", new (string, object)[] { ("CustAddressID", -1), ("Strasse", "Hauptstr. 1"), ("PLZ", "10115"), ("Ort", "Berlin") }) }.Concat(boxes).ToArray());
        var result = Soap.Call(Asmx, "CreateCustomerContract", ("manager", Manager(manager)), ("customerContractData", customer),
            ("auds", AdminUser(admin)), ("UmNumbersReserved", 2)).Element(Soap.Ns + "CreateCustomerContractResult");
        Assert.Equal(new[] { admin }, Soap.Values(result, "he_User", "Name"));
        var kunde = Soap.Values(result, "he_customer", "Kunde").Single();
        var where = $" WHERE Mandant = 'belvovex' AND Kunde = '{kunde}'";
        Assert.Equal($"Vertrag {admin},{manager}", Soap.Sql("SELECT Beschreibung, ContractOwner FROM he_customer" + where));
        Assert.Equal("3", Soap.Sql("SELECT COUNT(*) FROM he_contract_boxes" + where));
        Assert.Equal("2", Soap.Sql($"SELECT COUNT(*) FROM he_um WHERE Company = '{kunde}'"));
        // The customer's OU was created in the directory.
        Assert.Contains("ou: " + kunde, Soap.LdapSearch(Ou(kunde)));
        // The contact tasks name each UM contact by a quoted CN under the customer's OU, in the
        // order of UmContacts.
        Assert.Equal(UmContacts.Select(c => $"CN=\"{c}\", OU={kunde}, OU=belvovex,DC=hosting,DC=example"), UmContactTasks(kunde));
    }

    [Fact]
    public void FindListsTheManagersOwnContractsByPattern()
    {
        var manager = NewManager();
        var (kunde, _) = Contract(manager);
        Assert.Equal(new[] { kunde }, Find("find", "*", manager));
        // The pattern matches the company name without regard to case.
        Assert.Equal(new[] { kunde }, Find("find", "firma " + kunde.ToLower(), manager));
        Assert.Empty(Find("find", "nothing like it", manager));
        // A different manager does not see the contract.
        Assert.DoesNotContain(kunde, Find("find", "*", NewManager()));
        // A forged context gets no result element at all.
        Assert.Null(Soap.Call(Asmx, "find", ("pattern", "*"), ("manager", Manager(manager, forged: true))).Element(Soap.Ns + "findResult"));
    }

    [Fact]
    public void GetContractDataGivesCustomerAdminAddressAndBoxes()
    {
        var manager = NewManager();
        var (kunde, admin) = Contract(manager);
        var data = ContractData(manager, admin, kunde);
        Assert.Equal(new[] { "belvovex" }, Soap.Values(data, "he_mandant", "MANDANT"));
        Assert.Equal(new[] { "15" }, Soap.Values(data, "he_customer", "MAX_USER_MAILBOXES"));
        // The admin's stored password comes back in the contract data.
        Assert.Equal(new[] { "secret" }, Soap.Values(data, "he_User", "Password"));
        Assert.Equal(new[] { "Hauptstr. 1" }, Soap.Values(data, "CustAddressTable", "Strasse"));
        Assert.Equal(3, Soap.Rows(data, "he_contract_boxes").Length);
    }

    [Fact]
    public void UpdateCustomerContractChangesQuotasAndBoxesAndAddsUmNumbersWithContacts()
    {
        var manager = NewManager();
        var (kunde, admin) = Contract(manager);
        AddUmNumbers(2);
        var result = Update(manager, admin, kunde, 2, data =>
        {
            Soap.Set(data, "he_customer", "MAX_USER_MAILBOXES", "25");
            // Only the Premium contingent is changed, from 5 to 7.
            Soap.Rows(data, "he_contract_boxes").Single(r => r.Elements().Any(e => e.Name.LocalName == "Mailbox_Type" && e.Value == "Premium"))
                .Elements().Single(e => e.Name.LocalName == "Max_Number").Value = "7";
        });
        Assert.Equal(new[] { "25" }, Soap.Values(result, "he_customer", "MAX_USER_MAILBOXES"));
        Assert.Equal("Basic,5;Premium,7;Professional,5", Soap.Sql($"SELECT Mailbox_Type, Max_Number FROM he_contract_boxes WHERE Kunde = '{kunde}' ORDER BY Mailbox_Type"));
        // Both pool numbers were reserved for the contract, and the contact tasks were queued with
        // them.
        Assert.Equal("2", Soap.Sql($"SELECT COUNT(*) FROM he_um WHERE Company = '{kunde}'"));
        Assert.Equal(3, UmContactTasks(kunde).Length);
    }

    [Fact]
    public void UmNumbersShrinkOnlyToThoseInUseAndGrowOnlyFromThePool()
    {
        var manager = NewManager();
        var (kunde, admin) = Contract(manager, 2);
        // the provisioning back end gave one of them to a mailbox
        Soap.Exec($"UPDATE he_um SET Mailbox = '{admin}' WHERE Number = (SELECT MIN(Number) FROM he_um WHERE Company = '{kunde}')");
        // Going down to 0 fails while one number is assigned to a mailbox.
        Assert.Contains("Too many numbers in use", Assert.Throws<SoapFault>(() => Update(manager, admin, kunde, 0)).Message);
        // The pool cannot supply 100000 numbers, so the reservation fails.
        Assert.Contains("Could not reserve", Assert.Throws<SoapFault>(() => Update(manager, admin, kunde, 100000)).Message);
        Update(manager, admin, kunde, 1);
        // Shrinking to 1 keeps the number that is in use.
        Assert.Equal(admin, Soap.Sql($"SELECT Mailbox FROM he_um WHERE Company = '{kunde}'"));
    }

    [Fact]
    public void DroppingAllUmNumbersRemovesTheUmContacts()
    {
        var manager = NewManager();
        var (kunde, admin) = Contract(manager, 1);
        // the customer's OU with the contacts that the provisioning back end made
        Soap.Ldap("ldapadd", $"dn: {Ou(kunde)}\nobjectClass: top\nobjectClass: organizationalUnit\nou: {kunde}\n" + string.Concat(UmContacts.Select(contact =>
            $"\ndn: CN={contact},{Ou(kunde)}\nobjectClass: top\nobjectClass: contact\ncn: {contact}\ndisplayName: {contact}\n")));
        Update(manager, admin, kunde, 0);
        Assert.Equal("0", Soap.Sql($"SELECT COUNT(*) FROM he_um WHERE Company = '{kunde}'"));
        // A one-level search below the OU finds nothing left.
        Assert.Equal("", Soap.LdapSearch(Ou(kunde), "one"));
    }

    [Fact]
    public void SendPwdMailsTheAccessDataOfANewContract()
    {
        var (_, admin) = Contract(NewManager());
        // Gives the admin an address the mail can go to.
        Soap.Exec($"UPDATE he_user SET EMail = '{admin}@kunde.example' WHERE Name = '{admin}'");
        Assert.Equal("true", SendPwd(admin, "email", false));
        Assert.NotNull(Soap.WaitForText("To: " + admin + "@kunde.example", "Benutzer: " + admin, "Passwort: secret"));
    }

    [Fact]
    public void SendPwdGoesBySmsOrLetterAndTestSendsTheTestText()
    {
        // Builds seven digits the same way the activation tests build a number, padding with '1'.
        var digits = string.Concat(Guid.NewGuid().ToString("N").Where(char.IsDigit)).PadRight(7, '1').Substring(0, 7);
        var user = Soap.NewName("s");
        Soap.Exec($"INSERT INTO he_user (Mandant, Kunde, Name, Password, MobilePhone, Role) VALUES ('belvovex', 'BEL1000', '{user}', 'pw{user}', '0170 {digits}', 0)");
        Assert.Equal("true", SendPwd(user, "SMS", true));
        // The stored "0170 " number is sent to the gateway as "49170" plus the digits: "0170
        // 1234567" goes to 491701234567.
        Assert.NotNull(Soap.WaitForText($"To: 49170{digits}@sms.hosting.example", $"Test: Benutzer {user} Passwort pw{user}"));
        // anything else than SMS and EMAIL: the customer service posts a letter
        Assert.Equal("true", SendPwd(user, "post", false));
        Assert.NotNull(Soap.WaitForText("To: kundenservice@hosting.example", "Benutzer: " + user, "Passwort: pw" + user));
        // An unknown user ends in a SoapFault.
        Assert.Contains("Could not send logon data", Assert.Throws<SoapFault>(() => SendPwd("nobody", "EMAIL", false)).Message);
    }

    [Fact]
    public void DeleteContractMarksItDeletedAndQueuesTheDataDeletion()
    {
        var manager = NewManager();
        var (kunde, admin) = Contract(manager);
        // A forged context gets -1, while the valid one gets 1.
        Assert.Equal("-1", Soap.Result(Asmx, "deleteContract", ("sMandant", "belvovex"), ("sKunde", kunde), ("manager", Manager(manager, forged: true))));
        Assert.Equal("1", Soap.Result(Asmx, "deleteContract", ("sMandant", "belvovex"), ("sKunde", kunde), ("manager", Manager(manager))));
        // The contract is only marked deleted; deleteContractDB removes the rows.
        Assert.Equal("true", Soap.Sql($"SELECT IsDeleted FROM he_customer WHERE Kunde = '{kunde}'"));
        var task = Soap.Sql($"SELECT Action, racf, Data FROM he_task WHERE ObjectTyp = 'Master Admin Tool' AND Data LIKE '%<Customer>{kunde}</Customer>%'");
        // The queued task is a Modify entered under the manager's name, and its data carries the
        // deleteContractData action.
        Assert.StartsWith($"Modify,{manager},", task);
        Assert.Contains("<Action>deleteContractData</Action>", task);
        // its admin can no longer log on; findDeleted finds it, find no longer
        Assert.Null(Soap.Logon(admin, "secret"));
        Assert.Equal(new[] { kunde }, Find("findDeleted", kunde, manager));
        Assert.Empty(Find("find", "*", manager));
    }

    [Fact]
    public void AnotherManagersContractIsOutOfReach()
    {
        var manager = NewManager();
        var other = NewManager();
        var (kunde, admin) = Contract(manager);
        // Changing Mandant in the data gives no result element.
        Assert.Null(Update(manager, admin, kunde, 0, data => Soap.Set(data, "he_customer", "Mandant", "other")));
        // The other manager's delete gives 0 and queues no task, as the next check shows.
        Assert.Equal("0", Soap.Result(Asmx, "deleteContract", ("sMandant", "belvovex"), ("sKunde", kunde), ("manager", Manager(other))));
        Assert.Equal("", Soap.Sql($"SELECT Data FROM he_task WHERE Data LIKE '%<Customer>{kunde}</Customer>%'"));
        Soap.Call(Asmx, "deleteContract", ("sMandant", "belvovex"), ("sKunde", kunde), ("manager", Manager(manager)));
        Assert.Empty(Find("findDeleted", kunde, other));
        // The other manager's deleteContractDB faults, and the customer row stays.
        Assert.Throws<SoapFault>(() => Soap.Call(Asmx, "deleteContractDB", ("sMandant", "belvovex"), ("sKunde", kunde), ("manager", Manager(other))));
        Assert.Equal("1", Soap.Sql($"SELECT COUNT(*) FROM he_customer WHERE Kunde = '{kunde}'"));
    }

    [Fact]
    public void DeleteContractDbRemovesTheRowsAndReturnsTheUmNumbers()
    {
        var manager = NewManager();
        // This customer has only a contract owner, with no admin made by Contract.
        var (_, kunde) = Soap.NewCustomer(", ContractOwner", $", '{manager}'");
        var numbers = new[] { Soap.NewName("49"), Soap.NewName("49") };
        Soap.Exec($"INSERT INTO he_customeraddress (Mandant, Kunde, Strasse) VALUES ('belvovex', '{kunde}', 'Hauptstr. 1')");
        Soap.Exec($"INSERT INTO he_contract_boxes (Mandant, Kunde, Mailbox_Type) VALUES ('belvovex', '{kunde}', 'Basic')");
        foreach (var number in numbers)
            Soap.Exec($"INSERT INTO he_um (Number, Company) VALUES ('{number}', '{kunde}')");
        // Removes the customer's rows from all four tables and puts its UM numbers back into the
        // pool.
        Soap.Call(Asmx, "deleteContractDB", ("sMandant", "belvovex"), ("sKunde", kunde), ("manager", Manager(manager)));
        Assert.All(new[] { "he_customer", "he_user", "he_customeraddress", "he_contract_boxes" },
            table => Assert.Equal("0", Soap.Sql($"SELECT COUNT(*) FROM {table} WHERE Kunde = '{kunde}'")));
        Assert.Equal("2", Soap.Sql($"SELECT COUNT(*) FROM he_um WHERE Company IS NULL AND Number IN ('{numbers[0]}', '{numbers[1]}')"));
    }
}
