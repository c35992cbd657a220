/*
 * Tests CustDomainWebService.asmx against the database. Most tests make their own customer with
 * NewCustomerWithLimits(ou: false) and build domain rows with Domain. Domain takes its DataSet
 * shape from that customer's GetAllDomains answer, so that call must succeed for the login before
 * any row can be built. The services answer only "true", "false", counts or DataSets, so results
 * are checked by reading he_customerdomain and he_task through Soap.Sql. The tests cover adding,
 * finding, changing and deleting a domain, the rule that a name may exist only once across all
 * customers, the counters, the queued gateway task, and what a stale login or another customer can
 * reach.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class CustDomainTests
{
    const string Asmx = "CustDomainWebService.asmx";

    /// <summary>
    /// Returns only the GetAllDomainsResult child of the response. It is the schema source for
    /// Domain and the list counted in the count test.
    /// </summary>
    static XElement AllDomains(string kunde) =>
        Soap.Call(Asmx, "GetAllDomains", ("auth", Soap.Auth(kunde))).Element(Soap.Ns + "GetAllDomainsResult");

    /// <summary>
    /// Builds one CustDomainTable row. An id of -1 marks a new row, and updates pass the stored id.
    /// origin sorts the counters: in the count test one origin-1 domain counts as adopted (1) and
    /// two origin-2 domains as new (2).
    /// </summary>
    static object[] Domain(string kunde, string name, int origin, int id = -1) => Soap.DataSet(AllDomains(kunde), ("CustDomainTable", new (string, object)[] {
        ("CustDomainID", id), ("Mandant", "belvovex"), ("Kunde", kunde), ("DomainName", name), ("DomainType", "2nd"), ("Anrede", "Herr"),
        ("Vorname", "Max"), ("Nachname", "Muster"), ("Strasse", "Hauptstr. 1"), ("PLZ", "10115"), ("Ort", "Berlin"), ("Telefon", "030 1234"),
        ("EMail", "max@" + name), ("RegistrierungsDatum", "2026-01-02T00:00:00"), ("AuftragsDatum", "2026-01-03T00:00:00"), ("Status", "active"),
        ("DomainOrigin", origin) }));

    /// <summary>
    /// "d" plus the first 10 hex digits of a new GUID plus ".example" gives a fresh name each call.
    /// This keeps the tests apart, since a name may exist only once across all customers.
    /// </summary>
    static string NewName() => "d" + Guid.NewGuid().ToString("N").Substring(0, 10) + ".example";

    /// <summary>
    /// Returns the raw result text, "true" or "false"; a refused duplicate surfaces as a SoapFault
    /// from the call instead.
    /// </summary>
    static string Add(string kunde, string name, int origin) =>
        Soap.Result(Asmx, "addCustDomain", ("custDomain", Domain(kunde, name, origin)), ("auth", Soap.Auth(kunde)));

    [Fact]
    public void AddFindUpdateAndDeleteADomain()
    {
        var kunde = Soap.NewCustomerWithLimits(ou: false);
        var name = NewName();
        Assert.Equal("true", Add(kunde, name, 1));
        // addCustDomain returns only "true", so the new row's id is read back from the table by
        // its unique name.
        var id = int.Parse(Soap.Sql($"SELECT CustDomainID FROM he_customerdomain WHERE DomainName = '{name}'"));
        var found = Soap.Call(Asmx, "findByID", ("custDomainID", id), ("auth", Soap.Auth(kunde))).Element(Soap.Ns + "findByIDResult");
        Assert.Equal(new[] { kunde }, Soap.Values(found, "CustDomainTable", "Kunde"));
        Assert.Equal(new[] { "Berlin" }, Soap.Values(found, "CustDomainTable", "Ort"));
        var renamed = NewName();
        Assert.Equal("true", Soap.Result(Asmx, "updCustDomain", ("custDomain", Domain(kunde, renamed, 2, id)), ("auth", Soap.Auth(kunde))));
        // The two columns come back joined by a comma, so the renamed row with origin 2 must read
        // as "<name>,2".
        Assert.Equal(renamed + ",2", Soap.Sql($"SELECT DomainName, DomainOrigin FROM he_customerdomain WHERE CustDomainID = {id}"));
        Assert.Equal("true", Soap.Result(Asmx, "delCustDomain", ("custDomainID", id), ("auth", Soap.Auth(kunde))));
        // An empty string means the query found no row, so the delete removed the row for good.
        Assert.Equal("", Soap.Sql($"SELECT DomainName FROM he_customerdomain WHERE CustDomainID = {id}"));
    }

    [Fact]
    public void ADomainThatExistsAnywhereIsRefused()
    {
        var name = NewName();
        Assert.Equal("true", Add(Soap.NewCustomerWithLimits(ou: false), name, 1));
        // The second add comes from a different customer, which shows that the name check covers
        // every customer, not only the caller's own domains.
        var fault = Assert.Throws<SoapFault>(() => Add(Soap.NewCustomerWithLimits(ou: false), name, 1));
        Assert.Contains("already exists", fault.Message);
    }

    [Fact]
    public void CountsAndListOfTheCustomersDomains()
    {
        var kunde = Soap.NewCustomerWithLimits(ou: false);
        Add(kunde, NewName(), 1);
        Add(kunde, NewName(), 2);
        Add(kunde, NewName(), 2);
        // One domain was added with origin 1 and two with origin 2, so the adopted counter must be
        // 1, the new counter 2, and the full list 3 rows.
        Assert.Equal("1", Soap.Result(Asmx, "GetAdopted2ndLevelDomainCount", ("auth", Soap.Auth(kunde))));
        Assert.Equal("2", Soap.Result(Asmx, "GetNew2ndLevelDomainCount", ("auth", Soap.Auth(kunde))));
        Assert.Equal(3, Soap.Rows(AllDomains(kunde), "CustDomainTable").Length);
    }

    [Fact]
    public void AddDomainToGatewayProxiesQueuesADomainsTask()
    {
        var kunde = Soap.NewCustomerWithLimits(ou: false);
        var name = NewName();
        Assert.Equal("true", Soap.Result(Asmx, "AddDomainToGatewayProxies", ("custDomain", Domain(kunde, name, 1)), ("auth", Soap.Auth(kunde))));
        // Each test customer is new, so every he_task row with its racf belongs to this call; the
        // row starts with its Action and ObjectTyp columns.
        var task = Soap.Sql($"SELECT Action, ObjectTyp, Data FROM he_task WHERE racf = '{kunde}'");
        Assert.StartsWith("Modify,Domains,", task);
        Assert.Contains("<Action>ADD_DOMAIN</Action>", task);
        Assert.Contains($"<Domain>{name}</Domain>", task);
        Assert.Contains("<Cn>Default Policy</Cn>", task);
    }

    [Fact]
    public void WithoutValidLoginNothingIsChanged()
    {
        var kunde = Soap.NewCustomerWithLimits(ou: false);
        var name = NewName();
        var domain = Domain(kunde, name, 1);
        var auth = Soap.Auth(kunde);
        // The auth array was built before the password changed, so every call below carries a
        // login that no longer matches the stored password.
        Soap.Exec($"UPDATE he_user SET Password = 'changed' WHERE Name = '{kunde}'");
        // With the stale login, add answers "false" and stores nothing, reads return no result
        // element, and the counter answers -1.
        Assert.Equal("false", Soap.Result(Asmx, "addCustDomain", ("custDomain", domain), ("auth", auth)));
        Assert.Equal("", Soap.Sql($"SELECT DomainName FROM he_customerdomain WHERE DomainName = '{name}'"));
        Assert.Null(Soap.Call(Asmx, "findByID", ("custDomainID", 1), ("auth", auth)).Element(Soap.Ns + "findByIDResult"));
        Assert.Null(Soap.Call(Asmx, "GetAllDomains", ("auth", auth)).Element(Soap.Ns + "GetAllDomainsResult"));
        Assert.Equal("-1", Soap.Result(Asmx, "GetNew2ndLevelDomainCount", ("auth", auth)));
    }

    [Fact]
    public void AnotherCustomersDomainIsNeitherReadNorChanged()
    {
        var (owner, other) = (Soap.NewCustomerWithLimits(ou: false), Soap.NewCustomerWithLimits(ou: false));
        var name = NewName();
        Add(owner, name, 1);
        var id = int.Parse(Soap.Sql($"SELECT CustDomainID FROM he_customerdomain WHERE DomainName = '{name}'"));
        // Reading a foreign id faults. The update and delete below are not asserted on their own;
        // the row check after them shows that owner, name and origin are unchanged.
        Assert.Throws<SoapFault>(() => Soap.Call(Asmx, "findByID", ("custDomainID", id), ("auth", Soap.Auth(other))));
        Soap.Call(Asmx, "updCustDomain", ("custDomain", Domain(other, NewName(), 2, id)), ("auth", Soap.Auth(other)));
        Soap.Call(Asmx, "delCustDomain", ("custDomainID", id), ("auth", Soap.Auth(other)));
        Assert.Equal($"{owner},{name},1", Soap.Sql($"SELECT Kunde, DomainName, DomainOrigin FROM he_customerdomain WHERE CustDomainID = {id}"));
    }
}
