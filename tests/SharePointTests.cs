/*
 * Tests the SharePoint web service against a site store reached through a local HTTP proxy. Site
 * writes site collections into that store, and the service's find calls read them back as
 * Reference and Permissions rows. Each test starts with Soap.NewCustomer, which returns a logon
 * and a customer number, and passes Soap.Auth(logon) as the auth argument. Site and user changes
 * are queued as he_task rows rather than applied, while aliases live in he_sharepointalias.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml.Linq;
using Xunit;

public class SharePointTests
{
    const string Asmx = "SharePointWebService.asmx";
    static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
    /// <summary>
    /// Every request of this client is sent to the proxy, which receives the full site URL.
    /// </summary>
    static readonly HttpClient SharePoint = new HttpClient(new HttpClientHandler { Proxy = new WebProxy("http://127.0.0.1:8090"), UseProxy = true });

    /// Puts a site collection into the store of the SharePoint stand-in (as the provisioning back end would create it).
    static string Site(string kunde, string name, string title, string quota = "1", params (string login, string role)[] users)
    {
        // The URL is /sites/ plus the customer and site names joined by an underscore. The find
        // tests show that the site of another customer number, such as the number plus X, stays
        // invisible.
        var url = "/sites/" + kunde + "_" + name;
        var site = new XElement("Site", new XAttribute("Url", url), new XAttribute("Title", title), new XAttribute("Language", "1031"),
            new XAttribute("Template", "STS#0"), new XAttribute("Quota", quota), new XAttribute("Owner", "admin"),
            users.Select(u => new XElement("User", new XAttribute("Login", u.login), new XAttribute("Role", u.role))));
        // .Result blocks until the PUT is done, and EnsureSuccessStatusCode throws if the store
        // rejects the site.
        SharePoint.PutAsync("http://sharepoint.hosting.example/_admin/site", new StringContent(site.ToString())).Result.EnsureSuccessStatusCode();
        return url;
    }

    static XElement Call(string method, params (string, object)[] args) => Soap.Call(Asmx, method, args).Element(Soap.Ns + method + "Result");

    /// An xsd:string for a parameter of type object.
    static object[] Text(string s) => new object[] { new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"), new XAttribute(Xsi + "type", "xsd:string"), s };

    static string Column(XElement row, string column) => row.Elements().FirstOrDefault(e => e.Name.LocalName == column)?.Value;

    /// The newest task of the customer.
    static string LastTask(string kunde) =>
        Soap.Sql("SELECT Action, ObjectTyp, Data FROM he_task WHERE TaskID = (SELECT MAX(TaskID) FROM he_task WHERE Data LIKE '%<Customer>" + kunde + "</Customer>%')");

    /// <summary>
    /// Builds one Reference row and one Permissions row in a data set shaped like the given find
    /// result, so it matches the service's schema; link serves as both ReferenceId and Link.
    /// </summary>
    static object[] Reference(XElement like, string link, string quota, string kunde) => Soap.DataSet(like,
        ("Reference", new (string, object)[] { ("ReferenceId", link), ("Title", "Team " + kunde), ("Link", link), ("LanguageId", "1031"), ("StorageSpaceId", quota),
            ("Template", "STS#0"), ("SiteAdminId", "admin") }),
        ("Permissions", new (string, object)[] { ("ForUserId", "mueller"), ("Type", "Reader") }));

    [Fact]
    public void FindAndCountSeeOnlyTheCustomersOwnSites()
    {
        var (logon, kunde) = Soap.NewCustomer();
        Site(kunde, "team", "Team", "2", ("mueller", "Reader"), ("meier", "Contributor"));
        Site(kunde, "projekt", "Projekt");
        Site(kunde + "X", "team", "Fremd");
        // An empty pattern lists all of the customer's own sites, and the site of the other
        // customer number must be missing.
        var found = Call("find", ("pattern", ""), ("auth", Soap.Auth(logon)));
        Assert.Equal(new[] { "Projekt", "Team" }, Soap.Rows(found, "Reference").Select(r => Column(r, "Title")).OrderBy(t => t));
        var team = Soap.Rows(found, "Reference").Single(r => Column(r, "Title") == "Team");
        // ReferenceId is the full URL, with the site host in front of the path.
        Assert.Equal("http://sharepoint.hosting.example/sites/" + kunde + "_team", Column(team, "ReferenceId"));
        Assert.Equal("2", Column(team, "StorageSpaceId"));
        Assert.Equal("1031", Column(team, "LanguageId"));
        // The users given to Site come back as Permissions rows.
        Assert.Equal(new[] { "Contributor meier", "Reader mueller" }, Soap.Rows(found, "Permissions").Select(r => Column(r, "Type") + " " + Column(r, "ForUserId")).OrderBy(p => p));
        // The pattern pro leaves only one of the two sites.
        Assert.Single(Soap.Rows(Call("find", ("pattern", "pro"), ("auth", Soap.Auth(logon))), "Reference"));
        // count gives the number of the customer's own sites, two here.
        Assert.Equal("2", Soap.Result(Asmx, "count", ("auth", Soap.Auth(logon))));
    }

    [Fact]
    public void FindByIdAndFindSubReadSitesByIdAndExpression()
    {
        var (logon, kunde) = Soap.NewCustomer();
        var url = Site(kunde, "wiki", "Wiki", "3");
        var foreign = Site(kunde + "X", "wiki", "Fremd");
        // findById takes the site path as an xsd:string and returns its quota and full link.
        var site = Soap.Rows(Call("findById", ("id", Text(url)), ("auth", Soap.Auth(logon))), "Reference").Single();
        Assert.Equal("Wiki,3,http://sharepoint.hosting.example" + url, Column(site, "Title") + "," + Column(site, "StorageSpaceId") + "," + Column(site, "Link"));
        // another customer's site is neither listed nor read
        Assert.Equal("Wiki", Column(Soap.Rows(Call("findSub", ("pattern", "^/sites/" + kunde + ".*_wiki"), ("auth", Soap.Auth(logon))), "Reference").Single(), "Title"));
        Assert.Empty(Soap.Rows(Call("findById", ("id", Text(foreign)), ("auth", Soap.Auth(logon))), "Reference"));
        // An unknown path of the customer's own raises a SOAP fault, while a foreign path returns
        // an empty result.
        Assert.Throws<SoapFault>(() => Call("findById", ("id", Text("/sites/" + kunde + "_none")), ("auth", Soap.Auth(logon))));
    }

    [Fact]
    public void GetParameterGivesTheServersQuotaTemplates()
    {
        var quotas = Soap.Rows(Call("getParameter", ("auth", Soap.Auth())), "StorageSpace");
        // Quota template ID 2 is named 1 GB, the name that the add and change tasks carry for
        // StorageSpaceId 2.
        Assert.Equal("1 GB", Column(quotas.Single(q => Column(q, "ID") == "2"), "Name"));
    }

    [Fact]
    public void AddQueuesTheSiteWithTheQuotaNameAndStoresItsAlias()
    {
        // The extra column sets MAX_SHAREPOINT to 3, which reappears as MaxSite in the queued
        // task.
        var (logon, kunde) = Soap.NewCustomer(", MAX_SHAREPOINT", ", 3");
        var domain = kunde.ToLower() + ".example";
        // An active domain of the customer, whose CustDomainID becomes the alias target.
        Soap.Exec("INSERT INTO he_customerdomain (Mandant, Kunde, DomainName, DomainType, Status) VALUES ('belvovex', '" + kunde + "', '" + domain + "', '3rd', 'active')");
        var domainId = Soap.Sql("SELECT CustDomainID FROM he_customerdomain WHERE DomainName = '" + domain + "'");
        var link = "http://sharepoint.hosting.example/sites/" + kunde + "_team";
        // another customer's alias of the same site name stays as it is
        Soap.Exec("INSERT INTO he_sharepointalias (Mandant, Kunde, SharepointSiteId, CustDomainId) VALUES ('belvovex', '" + kunde + "X', 'team', 4711)");
        // the front end names the alias of the new site in the login context
        var auth = Soap.Auth(logon);
        // The second element of the auth array holds the login context data set. Its first child
        // gets a SharepointAliasTable row that pairs the domain id with the new site's link.
        var context = (XElement)auth[1];
        XNamespace ns = "http://tempuri.org/DS_User.xsd";
        context.Elements().First().Add(new XElement(ns + "SharepointAliasTable", new XElement(ns + "CustDomainId", domainId), new XElement(ns + "SharepointSiteId", link)));
        // The find result serves only as the schema for the Reference data set.
        var like = Call("find", ("pattern", ""), ("auth", Soap.Auth(logon)));
        // The modified auth is passed to add, so the service reads the alias from it.
        Assert.Equal("true", Soap.Result(Asmx, "add", ("sharePointReference", Reference(like, link, "2", kunde)), ("auth", auth)));
        // The subquery picks the highest TaskID among the customer's tasks. As the assertions read
        // it, its Action, ObjectTyp and Data come back comma-joined, and empty text means no task.
        var task = LastTask(kunde);
        Assert.StartsWith("Create,Msg24Site,", task);
        Assert.Contains("<Action>CreateSite</Action>", task);
        Assert.Contains("<Quota>1 GB</Quota>", task);
        Assert.Contains("<User>Reader mueller</User>", task);
        Assert.Contains("<Customer>" + kunde + "</Customer>", task);
        Assert.Contains("<MaxSite>3</MaxSite>", task);

        // The alias is looked up by the site name after the customer prefix, team here, and an
        // unknown name gives -1.
        Assert.Equal(domainId, Soap.Result(Asmx, "GetSharepointAliasId", ("sUri", "team"), ("auth", Soap.Auth(logon))));
        Assert.Equal("-1", Soap.Result(Asmx, "GetSharepointAliasId", ("sUri", "other"), ("auth", Soap.Auth(logon))));
        Assert.Equal("4711", Soap.Sql("SELECT CustDomainId FROM he_sharepointalias WHERE Kunde = '" + kunde + "X'"));
        // findUrlByAlias maps the domain name back to the site link and is called without auth.
        Assert.Equal(link, Soap.Result(Asmx, "findUrlByAlias", ("sAlias", domain)));
        // the domain is used by the alias now: offered only for that alias itself
        Assert.Empty(Soap.Rows(Call("GetReducedDomainList", ("auth", Soap.Auth(logon)), ("DomainId", -1)), "CustomerDomain"));
        Assert.Single(Soap.Rows(Call("GetReducedDomainList", ("auth", Soap.Auth(logon)), ("DomainId", int.Parse(domainId))), "CustomerDomain"));
    }

    [Fact]
    public void ChangeAndRemoveQueueTheirTasksAndRemoveDropsTheAlias()
    {
        var (logon, kunde) = Soap.NewCustomer();
        var link = "http://sharepoint.hosting.example/sites/" + kunde + "_team";
        // The alias row for team lets remove show that it drops the customer's aliases.
        Soap.Exec("INSERT INTO he_sharepointalias (Mandant, Kunde, SharepointSiteId, CustDomainId) VALUES ('belvovex', '" + kunde + "', 'team', 4711)");
        var like = Call("find", ("pattern", ""), ("auth", Soap.Auth(logon)));
        Assert.Equal("true", Soap.Result(Asmx, "change", ("sharePointReference", Reference(like, link, "2", kunde)), ("auth", Soap.Auth(logon))));
        var task = LastTask(kunde);
        Assert.Contains("<Action>ChangeSite</Action>", task);
        Assert.Contains("<Quota>1 GB</Quota>", task);
        // remove queues a DeleteSite task with the link and leaves no alias row for the customer.
        Assert.Equal("true", Soap.Result(Asmx, "remove", ("sharePointReference", Reference(like, link, "2", kunde)), ("auth", Soap.Auth(logon))));
        Assert.Contains("<Action>DeleteSite</Action>", LastTask(kunde));
        Assert.Contains("<Link>" + link + "</Link>", LastTask(kunde));
        Assert.Equal("0", Soap.Sql("SELECT COUNT(*) FROM he_sharepointalias WHERE Kunde = '" + kunde + "'"));
    }

    [Fact]
    public void TheUserJobsQueueTheirTasks()
    {
        var (logon, kunde) = Soap.NewCustomer();
        // findUser with * is called only for its schema, to build the User data set.
        var like = Call("findUser", ("pattern", "*"), ("auth", Soap.Auth(logon)));
        object[] user = Soap.DataSet(like, ("User", new (string, object)[] { ("UserId", "mueller"), ("InitialPassword", "Start123"), ("FirstName", "Max"),
            ("LastName", "Müller"), ("eMail", "mueller@kunde.example"), ("userPrincipalName", "mueller@kunde.example") }));
        // Each user job must queue a task with the given action and ObjectTyp Msg24Site, the
        // matching site action, one field of the user and the customer.
        foreach (var (method, action, siteAction, text) in new[] { ("addUser", "Create", "CreateUser", "<Password>Start123</Password>"),
            ("changeUser", "Modify", "ChangeUser", "<LastName>Müller</LastName>"), ("removeUser", "Delete", "DeleteUser", "<UserId>mueller</UserId>") })
        {
            Assert.Equal("true", Soap.Result(Asmx, method, ("sharePointUser", user), ("auth", Soap.Auth(logon))));
            var task = LastTask(kunde);
            Assert.StartsWith(action + ",Msg24Site,", task);
            Assert.Contains("<Action>" + siteAction + "</Action>", task);
            Assert.Contains(text, task);
            Assert.Contains("<Customer>" + kunde + "</Customer>", task);
        }
        // changeUserPassword takes the new password as a separate argument and queues it in a
        // Modify task.
        Assert.Equal("true", Soap.Result(Asmx, "changeUserPassword", ("sharePointUser", user), ("pwd", "Neu456"), ("auth", Soap.Auth(logon))));
        Assert.StartsWith("Modify,Msg24Site,", LastTask(kunde));
        Assert.Contains("<Password>Neu456</Password>", LastTask(kunde));
    }

    [Fact]
    public void FindUserSearchesTheUsersInTheCustomersOu()
    {
        var (logon, kunde) = Soap.NewCustomer();
        var ou = "OU=" + kunde + ",OU=belvovex,DC=hosting,DC=example";
        // Only the first entry has adUserPrincipal and a userPrincipalName; the second has
        // neither.
        Soap.Ldap("ldapadd", "dn: " + ou + "\nobjectClass: organizationalUnit\nou: " + kunde + "\n\n"
            + "dn: CN=mueller," + ou + "\nobjectClass: user\nobjectClass: adUserPrincipal\ncn: mueller\ngivenName: Max\nsn: Mueller\nmail: mueller@kunde.example\nuserPrincipalName: mueller@" + kunde + ".example\n\n"
            + "dn: CN=schmidt," + ou + "\nobjectClass: user\ncn: schmidt\ngivenName: Eva\nsn: Schmidt\nmail: schmidt@kunde.example\n");
        // The pattern Mu* must match exactly one user, with its directory attributes mapped to the
        // User columns.
        var found = Soap.Rows(Call("findUser", ("pattern", "Mu*"), ("auth", Soap.Auth(logon))), "User").Single();
        Assert.Equal("mueller,Max,Mueller,mueller@kunde.example,mueller@" + kunde + ".example",
            string.Join(",", new[] { "UserId", "FirstName", "LastName", "eMail", "userPrincipalName" }.Select(c => Column(found, c))));
        // An empty pattern lists both users of the OU.
        Assert.Equal(2, Soap.Rows(Call("findUser", ("pattern", ""), ("auth", Soap.Auth(logon))), "User").Length);
        Assert.Equal("Schmidt", Column(Soap.Rows(Call("findUserById", ("id", Text("schmidt")), ("auth", Soap.Auth(logon))), "User").Single(), "LastName"));
        // An unknown id gives an empty table, not a fault.
        Assert.Empty(Soap.Rows(Call("findUserById", ("id", Text("nobody")), ("auth", Soap.Auth(logon))), "User"));
    }

    [Fact]
    public void GetMaxUserCountGivesTheCustomersLimitOrZero()
    {
        var (logon, _) = Soap.NewCustomer(", MAX_SHAREPOINT_USER", ", 7");
        Assert.Equal("7", Soap.Result(Asmx, "GetMaxUserCount", ("auth", Soap.Auth(logon))));
        var (unlimited, _) = Soap.NewCustomer(", MAX_SHAREPOINT_USER", ", NULL");
        // A NULL limit is reported as 0.
        Assert.Equal("0", Soap.Result(Asmx, "GetMaxUserCount", ("auth", Soap.Auth(unlimited))));
    }

    [Fact]
    public void WithoutValidLoginNothingIsQueuedOrFound()
    {
        var (logon, kunde) = Soap.NewCustomer();
        Site(kunde, "team", "Team");
        Soap.Exec("INSERT INTO he_sharepointalias (Mandant, Kunde, SharepointSiteId, CustDomainId) VALUES ('belvovex', '" + kunde + "', 'team', 4711)");
        var like = Call("find", ("pattern", ""), ("auth", Soap.Auth(logon)));
        // Once the stored password is spoiled, every call fails without a fault: -1, false, a null
        // result and 0, and no task is queued.
        Soap.Set(logon, "he_User", "Password", "wrong");
        Assert.Equal("-1", Soap.Result(Asmx, "GetSharepointAliasId", ("sUri", "team"), ("auth", Soap.Auth(logon))));
        Assert.Equal("false", Soap.Result(Asmx, "add", ("sharePointReference", Reference(like, "x", "1", kunde)), ("auth", Soap.Auth(logon))));
        Assert.Null(Call("find", ("pattern", ""), ("auth", Soap.Auth(logon))));
        Assert.Equal("0", Soap.Result(Asmx, "count", ("auth", Soap.Auth(logon))));
        Assert.Equal("", LastTask(kunde));
    }
}
