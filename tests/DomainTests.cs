/*
 * Tests DV_WebServices.asmx. Most tests use the default login Soap.Auth() and the default customer
 * in Domain and Add. Add stores a domain, checks "true" and returns the new CustDomainID. Status,
 * Tasks and Soap.Sql then check the stored row and the queued he_task rows. Switch drives
 * SwitchDomainStatus, so later calls depend on the status that earlier switches left. The tests
 * cover the status rules, reads, updates, deletes, limits, input checks, and calls made under
 * another customer or a forged context.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class DomainTests
{
    const string Asmx = "DV_WebServices.asmx";

    static string NewDomain() => "d" + Guid.NewGuid().ToString("N").Substring(0, 10) + ".example";

    /// <summary>
    /// Returns the "&lt;method&gt;Result" child of the response, or null when the service sends
    /// none.
    /// </summary>
    static XElement Call(string method, params (string, object)[] args) => Soap.Call(Asmx, method, args).Element(Soap.Ns + method + "Result");

    /// <summary>
    /// Defaults to a second-level domain with origin 2 (a new order). id -1 marks a new row;
    /// updates pass the stored id together with a changed last name.
    /// </summary>
    static object[] Domain(string name, string type = "2nd", int origin = 2, string kunde = "BEL1000", int id = -1, string lastName = "Musterfrau") =>
        Soap.DataSet(Call("GetAllDomains", ("auth", Soap.Auth())), ("DV_CustDomainTable", new (string, object)[] {
            ("CustDomainID", id), ("Mandant", "belvovex"), ("Kunde", kunde), ("DomainName", name), ("DomainType", type), ("Anrede", "Frau"),
            ("Vorname", "Erika"), ("Nachname", lastName), ("Strasse", "Hauptstr. 1"), ("PLZ", "10115"), ("Ort", "Berlin"), ("Telefon", "030 1234"),
            ("EMail", "erika@" + name), ("RegistrierungsDatum", "2026-01-15T00:00:00"), ("AuftragsDatum", "2026-01-15T00:00:00"), ("DomainOrigin", origin) }));

    /// <summary>
    /// Both auth and kunde must name the same customer when another login is used, as in the
    /// counter test.
    /// </summary>
    static int Add(string name, string type = "2nd", int origin = 2, object[] auth = null, string kunde = "BEL1000")
    {
        Assert.Equal("true", Call("AddDomain", ("auth", auth ?? Soap.Auth()), ("custDomain", Domain(name, type, origin, kunde))).Value);
        return int.Parse(Soap.Sql("SELECT CustDomainID FROM he_customerdomain WHERE DomainName = '" + name + "'"));
    }

    /// <summary>
    /// Returns an empty string when the row is gone or its status reads empty.
    /// </summary>
    static string Status(int id) => Soap.Sql("SELECT Status FROM he_customerdomain WHERE CustDomainID = " + id);

    static void Switch(int id, string action, object[] auth = null) =>
        Soap.Call(Asmx, "SwitchDomainStatus", ("auth", auth ?? Soap.Auth()), ("custDomainID", id), ("action", action));

    static string[] Names(XElement dataSet) => Soap.Rows(dataSet, "DV_CustDomainTable").Select(r => r.Element(r.Name.Namespace + "DomainName").Value).ToArray();

    /// <summary>
    /// Joins every child element of the response. The first value is the success flag and the three
    /// numbers follow, e.g. "true,1,1,2".
    /// </summary>
    static string Counters(string method, object[] auth) => string.Join(",", Soap.Call(Asmx, method, ("auth", auth)).Elements().Select(e => e.Value));

    /// <summary>
    /// Finds tasks of one ObjectTyp whose Data carries this domain's &lt;Custdomainid&gt;, in
    /// TaskID order; rows are separated by ";".
    /// </summary>
    static string Tasks(string objectTyp, int id) =>
        Soap.Sql("SELECT Status, Data FROM he_task WHERE ObjectTyp = '" + objectTyp + "' AND Data LIKE '%<Custdomainid>" + id + "</Custdomainid>%' ORDER BY TaskID");

    [Fact]
    public void AddDomainStoresTheDomainOnceAndQueuesTheOrder()
    {
        var name = NewDomain();
        var id = Add(name);
        // A second-level domain with origin 2 is stored as "ordered" for the caller's customer.
        Assert.Equal("belvovex,BEL1000,2nd,ordered,2", Soap.Sql("SELECT Mandant, Kunde, DomainType, Status, DomainOrigin FROM he_customerdomain WHERE CustDomainID = " + id));
        var task = Tasks("CreateDomain", id);
        Assert.Contains("<Action>CreateDomain</Action>", task);
        Assert.Contains("<DomainName>" + name + "</DomainName>", task);
        // A second AddDomain with the same name faults with "already exists".
        var fault = Assert.Throws<SoapFault>(() => Call("AddDomain", ("auth", Soap.Auth()), ("custDomain", Domain(name))));
        Assert.Contains("already exists", fault.Message);
    }

    [Fact]
    public void AddDomainTakesTheStatusFromTypeAndOrigin()
    {
        // Second level with origin 1 is "adopted" and queues AdoptDomain. Third level with origin
        // 1 stays "ordered". Origin 3 and type "4th" are refused with a fault.
        var adopted = Add(NewDomain(), "2nd", 1);
        Assert.Equal("adopted", Status(adopted));
        Assert.Contains("<Action>AdoptDomain</Action>", Tasks("CreateDomain", adopted));
        Assert.Equal("ordered", Status(Add(NewDomain(), "3rd", 1)));
        Assert.Throws<SoapFault>(() => Call("AddDomain", ("auth", Soap.Auth()), ("custDomain", Domain(NewDomain(), "2nd", 3))));
        Assert.Throws<SoapFault>(() => Call("AddDomain", ("auth", Soap.Auth()), ("custDomain", Domain(NewDomain(), "4th", 2))));
    }

    [Fact]
    public void SwitchDomainStatusFollowsTheStateMachine()
    {
        var id = Add(NewDomain());
        // Trace: kill_domain does nothing on an ordered domain, and activation gives active, with
        // a repeat staying active. From active, data then address changes go adr_changed and then
        // changed, and they are confirmed back in reverse. Address then data goes dom_changed and
        // then changed. kill, cancel and kill again, then confirm, ends inactive. An unknown
        // action leaves the status reading empty.
        foreach (var (action, status) in new[] {
            ("kill_domain", "ordered"), ("activate_domain", "active"), ("activate_domain", "active"),
            ("change_domain_data", "adr_changed"), ("change_domain_address", "changed"), ("confirm_domain_change", "adr_changed"),
            ("confirm_address_change", "active"), ("change_domain_address", "dom_changed"), ("change_domain_data", "changed"),
            ("confirm_address_change", "dom_changed"), ("confirm_domain_change", "active"), ("kill_domain", "killed"),
            ("cancel_kill_domain", "active"), ("kill_domain", "killed"), ("confirm_kill_domain", "inactive"), ("no_such_action", "") })
        {
            Switch(id, action);
            // Prefixing the action makes a failing step show which transition broke.
            Assert.Equal(action + " " + status, action + " " + Status(id));
        }
        var adopted = Add(NewDomain(), "2nd", 1);
        // Cancelling activation of an adopted domain makes it inactive.
        Switch(adopted, "cancel_activate_domain");
        Assert.Equal("inactive", Status(adopted));
    }

    [Fact]
    public void TheReadsGiveTheCustomersDomainsThatAreNotInactive()
    {
        var (created, adopted, gone) = (NewDomain(), NewDomain(), NewDomain());
        var createdId = Add(created);
        Add(adopted, "2nd", 1);
        Switch(Add(gone), "cancel_activate_domain");
        // GetAllDomains lists ordered and adopted domains but not the inactive one.
        var all = Names(Call("GetAllDomains", ("auth", Soap.Auth())));
        Assert.Contains(created, all);
        Assert.Contains(adopted, all);
        Assert.DoesNotContain(gone, all);
        // Under parent id 1 the adopted domain is listed but the ordered one is not.
        var sub = Names(Call("GetSubdomains", ("auth", Soap.Auth()), ("parentDomainID", 1)));
        Assert.Contains(adopted, sub);
        Assert.DoesNotContain(created, sub);
        var row = Soap.Rows(Call("GetDomainByID", ("auth", Soap.Auth()), ("custDomainID", createdId)), "DV_CustDomainTable").Single();
        // The single row must hold id, tenant, customer, name, status and origin in this column
        // order.
        Assert.Equal(new[] { createdId.ToString(), "belvovex", "BEL1000", created, "ordered", "2" },
            new[] { "CustDomainID", "Mandant", "Kunde", "DomainName", "Status", "DomainOrigin" }.Select(c => row.Element(row.Name.Namespace + c).Value));
        // A negative id faults instead of returning an empty set.
        Assert.Throws<SoapFault>(() => Call("GetDomainByID", ("auth", Soap.Auth()), ("custDomainID", -5)));
    }

    [Fact]
    public void UpdateDomainAndUpdateDomainAddressStoreTheChangesAndQueueThem()
    {
        var name = NewDomain();
        var id = Add(name);
        // The domain is made active first, because the changes below are checked against the
        // statuses that follow from active.
        Switch(id, "activate_domain");
        Assert.Equal("true", Call("UpdateDomain", ("auth", Soap.Auth()), ("custDomainID", id), ("aRecord", "192.0.2.10"), ("mxRecords", "mx.hosting.example")).Value);
        // From active, UpdateDomain stores A and MX records, sets dom_changed and queues
        // ModifyDomainDom.
        Assert.Equal("192.0.2.10,mx.hosting.example,dom_changed", Soap.Sql("SELECT ARecord, MXRecords, Status FROM he_customerdomain WHERE CustDomainID = " + id));
        Assert.Contains("<ARecord>192.0.2.10</ARecord>", Tasks("ModifyDomainDom", id));
        Assert.Equal("true", Call("UpdateDomainAddress", ("auth", Soap.Auth()), ("custDomain", Domain(name, id: id, lastName: "Neumann"))).Value);
        // UpdateDomainAddress after that gives "changed", matching the state-machine trace, and
        // queues ModifyDomainAdr with the new last name.
        Assert.Equal("Neumann,changed", Soap.Sql("SELECT Nachname, Status FROM he_customerdomain WHERE CustDomainID = " + id));
        Assert.Contains("<Nachname>Neumann</Nachname>", Tasks("ModifyDomainAdr", id));
    }

    [Fact]
    public void DeleteDomainKillsTheDomainOrRemovesAnMxOnlyDomain()
    {
        var id = Add(NewDomain());
        Switch(id, "activate_domain");
        Assert.Equal("true", Call("DeleteDomain", ("auth", Soap.Auth()), ("custDomainID", id)).Value);
        // Deleting an active domain only marks it killed. It queues two tasks: first a Prepared
        // DeleteDomain, then DeleteAddress.
        Assert.Equal("killed", Status(id));
        var tasks = Tasks("DeleteDomain", id).Split(';');
        Assert.StartsWith("Prepared,", tasks[0]);
        Assert.Contains("<Action>DeleteDomain</Action>", tasks[0]);
        Assert.Contains("<Action>DeleteAddress</Action>", tasks[1]);

        var mx = Add(NewDomain());
        // The status is set by hand because no switch action in these tests leads to mx_active.
        Soap.Exec("UPDATE he_customerdomain SET Status = 'mx_active' WHERE CustDomainID = " + mx);
        Assert.Equal("true", Call("DeleteDomain", ("auth", Soap.Auth()), ("custDomainID", mx)).Value);
        // A domain in mx_active is removed from the table outright, and no DeleteDomain task is
        // queued.
        Assert.Equal("", Soap.Sql("SELECT DomainName FROM he_customerdomain WHERE CustDomainID = " + mx));
        Assert.Equal("", Tasks("DeleteDomain", mx));
    }

    [Fact]
    public void AnotherCustomersDomainIsNeitherReadNorChanged()
    {
        var name = NewDomain();
        var id = Add(name);
        Switch(id, "activate_domain");
        var other = Soap.Auth(Soap.NewCustomerWithLimits(ou: false));
        // Reads, updates and deletes by another customer fault. Its status switch is not asserted
        // on its own; the final row check shows the status, the empty A record and the last name
        // unchanged.
        Assert.Throws<SoapFault>(() => Call("GetDomainByID", ("auth", other), ("custDomainID", id)));
        Assert.Throws<SoapFault>(() => Call("UpdateDomain", ("auth", other), ("custDomainID", id), ("aRecord", "192.0.2.66"), ("mxRecords", "mx.other.example")));
        Assert.Throws<SoapFault>(() => Call("DeleteDomain", ("auth", other), ("custDomainID", id)));
        Switch(id, "kill_domain", other);
        // Under another customer, UpdateDomainAddress answers "false" and queues no
        // ModifyDomainAdr task.
        Assert.Equal("false", Call("UpdateDomainAddress", ("auth", other), ("custDomain", Domain(name, id: id, lastName: "Neumann"))).Value);
        Assert.Equal("", Tasks("ModifyDomainAdr", id));
        Assert.Equal("active,,Musterfrau", Soap.Sql("SELECT Status, ARecord, Nachname FROM he_customerdomain WHERE CustDomainID = " + id));
    }

    [Fact]
    public void TheCountersCountSecondLevelDomainsAgainstTheLimits()
    {
        // A fresh customer "T" plus 8 hex digits gets unlimited new domains (-1) and 2 adopted
        // ones, plus a user with a password for a real logon.
        var kunde = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Soap.Exec("INSERT INTO he_customer (Mandant, Kunde, MAX_DOMAINS_NEW, MAX_DOMAINS_ADOPT) VALUES ('belvovex', '" + kunde + "', -1, 2)");
        Soap.Exec("INSERT INTO he_user (Mandant, Kunde, Name, Password) VALUES ('belvovex', '" + kunde + "', '" + kunde + "', 'secret')");
        var auth = Soap.Auth(Soap.Logon(kunde, "secret"));
        // Trace: one new and one adopted second-level domain count, the third-level one and the
        // cancelled (inactive) one do not, so existing is 1,1,2. With new unlimited, max is
        // -1,2,-1 and free is -1,1,-1. With limits 3 and 0, max is 3,0,3, and free is 2, then 0
        // rather than -1 adopted, and 2 in total.
        Add(NewDomain(), "2nd", 2, auth, kunde);
        Add(NewDomain(), "2nd", 1, auth, kunde);
        Add(NewDomain(), "3rd", 2, auth, kunde);
        Switch(Add(NewDomain(), "2nd", 2, auth, kunde), "cancel_activate_domain", auth);
        Assert.Equal("true,1,1,2", Counters("GetExistingDomainCounters", auth));
        Assert.Equal("true,-1,2,-1", Counters("GetMaxDomainCounters", auth));
        Assert.Equal("true,-1,1,-1", Counters("GetFreeDomainCounters", auth));
        Soap.Exec("UPDATE he_customer SET MAX_DOMAINS_NEW = 3, MAX_DOMAINS_ADOPT = 0 WHERE Kunde = '" + kunde + "'");
        Assert.Equal("true,3,0,3", Counters("GetMaxDomainCounters", auth));
        Assert.Equal("true,2,0,2", Counters("GetFreeDomainCounters", auth));
    }

    [Fact]
    public void ValidateIPV4AndValidateMXCheckThePatternsOfTheParameters()
    {
        // Local helper that sends one named parameter with the default login and returns the
        // result text.
        string Valid(string method, string name, string value) => Call(method, ("auth", Soap.Auth()), (name, value)).Value;
        Assert.Equal("true", Valid("ValidateIPV4", "ipV4", "192.0.2.10"));
        // 256 is above the octet range and three parts are too few, so both fail. An underscore in
        // an MX host name fails too.
        Assert.Equal("false", Valid("ValidateIPV4", "ipV4", "192.0.2.256"));
        Assert.Equal("false", Valid("ValidateIPV4", "ipV4", "192.0.2"));
        Assert.Equal("true", Valid("ValidateMX", "MX", "mx1.hosting.example"));
        Assert.Equal("false", Valid("ValidateMX", "MX", "mx_1.hosting.example"));
    }

    [Fact]
    public void AForgedContextChangesAndGetsNothing()
    {
        // A forged context must add nothing, read an empty list and zeroed counters with flag
        // false, leave a domain's status as it was, and fail validation even for a valid address.
        var forged = Soap.ForgedAuth();
        var name = NewDomain();
        Assert.Equal("false", Call("AddDomain", ("auth", forged), ("custDomain", Domain(name))).Value);
        Assert.Equal("", Soap.Sql("SELECT CustDomainID FROM he_customerdomain WHERE DomainName = '" + name + "'"));
        Assert.Null(Call("GetAllDomains", ("auth", forged))?.Elements().FirstOrDefault());
        Assert.Equal("false,0,0,0", Counters("GetFreeDomainCounters", forged));
        var id = Add(NewDomain());
        Switch(id, "activate_domain", forged);
        Assert.Equal("ordered", Status(id));
        Assert.Equal("false", Call("ValidateIPV4", ("auth", forged), ("ipV4", "192.0.2.10")).Value);
    }
}
