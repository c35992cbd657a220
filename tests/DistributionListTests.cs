/*
 * Tests he_DistributionList.asmx. AddToDirectory writes lists straight into the customer's OU with
 * ldapadd, to set up what find, findById, change, remove and the limit read. List builds the
 * DataSet that add, change and remove expect. add and change only queue an he_task row, holding
 * the new members and for change the old directory members, while remove deletes the directory
 * entry at once. NewCustomerWithLimits is called here with its default OU option, which these
 * tests need because they write under that OU.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class DistributionListTests
{
    const string Asmx = "he_DistributionList.asmx";
    /// <summary>
    /// Namespace of the nested row elements (User displayName, eMails eMail) inside the list
    /// DataSet.
    /// </summary>
    static readonly XNamespace Ns = "http://tempuri.org/DS_DistributionList.xsd";

    /// <summary>
    /// The customer's OU distinguished name, under which lists and members are written.
    /// </summary>
    static string Ou(string kunde) => $"OU={kunde},OU=belvovex,DC=hosting,DC=example";

    /// <summary>
    /// Writes one LDIF record: the group under the customer OU, its description "Liste
    /// &lt;name&gt;", mail and SMTP proxy address, and one member line per name. Names go into the
    /// DN unchanged, so a comma in a name must already be escaped; "Eck\\, Emma" in C# is Eck\,
    /// Emma in the LDIF.
    /// </summary>
    static void AddToDirectory(string kunde, string name, params string[] memberNames) => Soap.Ldap("ldapadd",
        $"dn: CN={name},{Ou(kunde)}\nobjectClass: top\nobjectClass: group\ncn: {name}\ndescription: Liste {name}\n" +
        $"mail: {name}@hosting.example\nproxyAddresses: SMTP:{name}@hosting.example\n" + string.Concat(memberNames.Select(m => $"member: CN={m},{Ou(kunde)}\n")));

    static XElement Find(string pattern, string kunde) =>
        Soap.Call(Asmx, "find", ("pattern", pattern), ("ds_user", Soap.Auth(kunde))).Element(Soap.Ns + "findResult");

    /// A list with its members (User rows) and addresses (eMails rows), nested as the DataSet's relations want them,
    /// with the hidden key that joins them (as the service's own diffgram has it).
    static object[] List(string kunde, string name, string description, params string[] memberNames)
    {
        // The find answer for "*" gives the DataSet's shape. One he_DistributionList row holds a
        // nested User element for each member and one eMails element with the SMTP address.
        var list = Soap.DataSet(Find("*", kunde), ("he_DistributionList", new (string, object)[] {
            ("Name", name), ("Description", description), ("Notes", ""), ("eMail", name + "@hosting.example") }
            .Concat(memberNames.Select(m => ("User", (object)new XElement(Ns + "displayName", m))))
            .Append(("eMails", new XElement(Ns + "eMail", "SMTP:" + name + "@hosting.example"))).ToArray()));
        XNamespace msdata = "urn:schemas-microsoft-com:xml-msdata";
        // The second item of the array is the row data. Every list, User and eMails element gets
        // hidden id 0, so all members and addresses join to the one list.
        foreach (var row in ((XElement)list[1]).Descendants().Where(e => e.Name.LocalName is "he_DistributionList" or "User" or "eMails"))
            row.Add(new XAttribute(msdata + "hiddenhe_DistributionList_Id", 0));
        return list;
    }

    /// <summary>
    /// The answer is "true" or "false", as text.
    /// </summary>
    static string LimitReached(string kunde) => Soap.Result(Asmx, "IsDistributionListLimitReached", ("auth", Soap.Auth(kunde)));

    [Fact]
    public void AddQueuesACreateTaskWithMembersAndAddresses()
    {
        var kunde = Soap.NewCustomerWithLimits();
        // The customer starts with no lists, so a single he_task row is expected.
        Assert.Equal("true", Soap.Result(Asmx, "add", ("ds_dl", List(kunde, "Team", "Alle im Team", "Max Muster")), ("ds_user", Soap.Auth(kunde))));
        var task = Soap.Sql($"SELECT Action, ObjectTyp, CompanyId, Data FROM he_task WHERE racf = '{kunde}'");
        // The row starts with Action, ObjectTyp and CompanyId, here 1. In Data the member appears
        // as a quoted CN with ", " separators, together with the list's SMTP address and the
        // address-book group.
        Assert.StartsWith("Create,Distribution List,1,", task);
        Assert.Contains($"CN=\"Max Muster\", OU={kunde}, OU=belvovex", task);
        Assert.Contains("SMTP:Team@hosting.example", task);
        Assert.Contains($"CN=GRP_{kunde}_ADRESSBUCH", task);
    }

    [Fact]
    public void ChangeQueuesAModifyTaskWithTheOldList()
    {
        var kunde = Soap.NewCustomerWithLimits();
        AddToDirectory(kunde, "Team", "Max Muster");
        // The directory holds the list with its old member; the change replaces it with a new
        // member and a new description.
        Assert.Equal("true", Soap.Result(Asmx, "change", ("ds_dl", List(kunde, "Team", "Neu", "Erika Beispiel")), ("ds_user", Soap.Auth(kunde))));
        var task = Soap.Sql($"SELECT Action, Data FROM he_task WHERE racf = '{kunde}'");
        Assert.StartsWith("Modify,", task);
        // The new member is written in the task's quoted form, while the old member keeps its
        // directory form, which shows that the task carries the old list next to the new one.
        Assert.Contains($"CN=\"Erika Beispiel\", OU={kunde}", task);
        Assert.Contains($"CN=Max Muster,{Ou(kunde)}", task);
        Assert.Contains("<description>Neu</description>", task);
    }

    [Fact]
    public void FindHidesTheAddressBookAndFindByIdGivesMembersAndAddresses()
    {
        var kunde = Soap.NewCustomerWithLimits();
        AddToDirectory(kunde, $"GRP_{kunde}_ADRESSBUCH");
        AddToDirectory(kunde, $"GRP_{kunde}_ALL");
        AddToDirectory(kunde, "Team", "Max Muster", "Erika Beispiel", "Eck\\, Emma");
        var found = Find("*", kunde);
        // Each he_DL_List row becomes its field values joined by commas. The address-book group
        // must be missing, and the other two rows are sorted because their order is not fixed.
        Assert.Equal(new[] { $"GRP_{kunde}_ALL,true", "Team,false" },
            Soap.Rows(found, "he_DL_List").Select(r => string.Join(",", r.Elements().Select(e => e.Value))).OrderBy(r => r));
        var list = Soap.Call(Asmx, "findById", ("s_displayname", "Team"), ("ds_user", Soap.Auth(kunde))).Element(Soap.Ns + "findByIdResult");
        Assert.Equal(new[] { "Liste Team" }, Soap.Values(list, "he_DistributionList", "Description"));
        // The member written as Eck\, Emma comes back unescaped as "Eck, Emma".
        Assert.Equal(new[] { "Eck, Emma", "Erika Beispiel", "Max Muster" }, Soap.Values(list, "User", "displayName").OrderBy(n => n));
        Assert.Equal(new[] { "SMTP:Team@hosting.example" }, Soap.Values(list, "eMails", "eMail"));
    }

    [Fact]
    public void RemoveDeletesTheListAtOnce()
    {
        var kunde = Soap.NewCustomerWithLimits();
        AddToDirectory(kunde, "Team");
        Assert.Equal("true", Soap.Result(Asmx, "remove", ("ds_dl", List(kunde, "Team", "")), ("ds_user", Soap.Auth(kunde))));
        // remove takes effect in the directory at once: the search for the entry returns nothing.
        Assert.Equal("", Soap.LdapSearch($"CN=Team,{Ou(kunde)}"));
    }

    [Fact]
    public void FindByIdAndRemoveTakeANameWithQuotes()
    {
        var kunde = Soap.NewCustomerWithLimits();
        // In the DN the quotes are escaped as \" (the C# text \\\" becomes \"), while the cn
        // attribute holds them raw.
        Soap.Ldap("ldapadd", $"dn: CN=Team \\\"Nord\\\",{Ou(kunde)}\nobjectClass: top\nobjectClass: group\ncn: Team \"Nord\"\ndescription: Liste Nord\n");
        var list = Soap.Call(Asmx, "findById", ("s_displayname", "Team \"Nord\""), ("ds_user", Soap.Auth(kunde))).Element(Soap.Ns + "findByIdResult");
        Assert.Equal(new[] { "Liste Nord" }, Soap.Values(list, "he_DistributionList", "Description"));
        // findById takes the raw name with quotes, and so does remove through the list row, which
        // then deletes the escaped DN.
        Assert.Equal("true", Soap.Result(Asmx, "remove", ("ds_dl", List(kunde, "Team \"Nord\"", "")), ("ds_user", Soap.Auth(kunde))));
        Assert.Equal("", Soap.LdapSearch($"CN=Team \\\"Nord\\\",{Ou(kunde)}"));
    }

    [Fact]
    public void TheListLimitCountsOnlyTheCustomersOwnListsAndMinusOneIsUnlimited()
    {
        // With a limit of 1, the group GRP_<kunde>_ALL does not count, so the limit is not
        // reached. The own list "Team" makes 1 of 1, so it is reached. -1 lifts the limit.
        var kunde = Soap.NewCustomerWithLimits(maxLists: 1);
        AddToDirectory(kunde, $"GRP_{kunde}_ALL");
        Assert.Equal("false", LimitReached(kunde));
        AddToDirectory(kunde, "Team");
        Assert.Equal("true", LimitReached(kunde));
        Soap.Exec($"UPDATE he_customer SET MAX_DISTRIBUTION_LISTS = -1 WHERE Kunde = '{kunde}'");
        Assert.Equal("false", LimitReached(kunde));
        // An auth cut down to its first element answers "true", so an incomplete login is treated
        // as limit reached.
        Assert.Equal("true", Soap.Result(Asmx, "IsDistributionListLimitReached", ("auth", Soap.Auth(kunde).Take(1).ToArray())));
    }
}
