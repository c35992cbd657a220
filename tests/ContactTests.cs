/*
 * Tests the contact service for a customer made by Soap.NewCustomerWithLimits. Directory contacts
 * are put straight into the customer's OU with ldapadd and read back with find and findById. add
 * and change only queue he_task rows for later work, while remove deletes from the directory at
 * once. The contact dataset sent to these methods takes its schema from a find result. The contact
 * limit is read from MAX_CONTACTS, where -1 means no limit.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class ContactTests
{
    const string Asmx = "he_contact.asmx";

    static string Ou(string kunde) => $"OU={kunde},OU=belvovex,DC=hosting,DC=example";

    /// <summary>
    /// Writes one directory contact whose mail and SMTP proxy address are built from the last name.
    /// </summary>
    static void AddToDirectory(string kunde, string name, string lastName) => Soap.Ldap("ldapadd",
        $"dn: CN={name},{Ou(kunde)}\nobjectClass: top\nobjectClass: contact\ncn: {name}\ndisplayName: {name}\nsn: {lastName}\n" +
        $"mail: {lastName}@extern.example\nproxyAddresses: SMTP:{lastName}@extern.example\n");

    static XElement Find(string pattern, string kunde) =>
        Soap.Call(Asmx, "find", ("pattern", pattern), ("ds_user", Soap.Auth(kunde))).Element(Soap.Ns + "findResult");

    static XElement FindById(string name, string kunde) =>
        Soap.Call(Asmx, "findById", ("s_displayname", name), ("ds_user", Soap.Auth(kunde))).Element(Soap.Ns + "findByIdResult");

    /// <summary>
    /// Builds the contact row on the schema of a find("*") result.
    /// </summary>
    static object[] Contact(string kunde, string name, string lastName) => Soap.DataSet(Find("*", kunde), ("he_Contact", new (string, object)[] {
        ("Displayname", name), ("Firstname", "Max"), ("Lastname", lastName), ("eMail", lastName + "@extern.example") }));

    [Fact]
    public void AddQueuesACreateTaskForTheContactInTheAddressBook()
    {
        var kunde = Soap.NewCustomerWithLimits();
        Assert.Equal("true", Soap.Result(Asmx, "add", ("ds_s", Contact(kunde, "Max Muster", "Muster")), ("ds_user", Soap.Auth(kunde))));
        var task = Soap.Sql($"SELECT Action, ObjectTyp, CompanyId, Message, Data FROM he_task WHERE racf = '{kunde}'");
        // The task row is a Create of a Custom Recipient with CompanyId 1 and the contact's quoted
        // CN under the customer's OU as its message.
        Assert.StartsWith($"Create,Custom Recipient,1,CN=\"Max Muster\", OU={kunde}, OU=belvovex", task);
        Assert.Contains("SMTP:Muster@extern.example", task);
        // The task data also names the customer's address book group.
        Assert.Contains($"CN=GRP_{kunde}_ADRESSBUCH", task);
    }

    [Fact]
    public void ChangeQueuesAModifyTaskWithTheOldContact()
    {
        var kunde = Soap.NewCustomerWithLimits();
        AddToDirectory(kunde, "Max Muster", "Muster");
        Assert.Equal("true", Soap.Result(Asmx, "change", ("ds_s", Contact(kunde, "Max Muster", "Neumann")), ("ds_user", Soap.Auth(kunde))));
        var task = Soap.Sql($"SELECT Action, Data FROM he_task WHERE racf = '{kunde}'");
        Assert.StartsWith("Modify,", task);
        Assert.Contains("<lastname>Neumann</lastname>", task);
        // The task data carries the new last name and the old one read from the directory.
        Assert.Contains("<lastname>Muster</lastname>", task);
    }

    [Fact]
    public void FindAndFindByIdReadTheDirectory()
    {
        var kunde = Soap.NewCustomerWithLimits();
        AddToDirectory(kunde, "Max Muster", "Muster");
        AddToDirectory(kunde, "Erika Beispiel", "Beispiel");
        // The trailing "*" works as a wildcard.
        Assert.Equal(new[] { "Max Muster" }, Soap.Values(Find("Max*", kunde), "he_contact_list", "displayname"));
        Assert.Equal(2, Soap.Values(Find("*", kunde), "he_contact_list", "displayname").Length);
        var contact = FindById("Max Muster", kunde);
        Assert.Equal(new[] { "Muster" }, Soap.Values(contact, "he_Contact", "Lastname"));
        Assert.Equal(new[] { "Muster@extern.example" }, Soap.Values(contact, "he_Contact", "eMail"));
        // An unknown name gives an empty he_Contact table, not a null result.
        Assert.Empty(Soap.Rows(FindById("Nobody", kunde), "he_Contact"));
    }

    [Fact]
    public void RemoveDeletesTheContactAtOnce()
    {
        var kunde = Soap.NewCustomerWithLimits();
        AddToDirectory(kunde, "Max Muster", "Muster");
        Assert.Equal("true", Soap.Result(Asmx, "remove", ("ds_s", Contact(kunde, "Max Muster", "Muster")), ("ds_user", Soap.Auth(kunde))));
        // An empty search result shows the entry is gone from the directory.
        Assert.Equal("", Soap.LdapSearch($"CN=Max Muster,{Ou(kunde)}"));
    }

    [Fact]
    public void TheContactLimitIsReachedAtMaxContactsUnlessItIsMinusOne()
    {
        var kunde = Soap.NewCustomerWithLimits(maxContacts: 1);
        Assert.Equal("false", Soap.Result(Asmx, "IsContactLimitReached", ("auth", Soap.Auth(kunde))));
        AddToDirectory(kunde, "Max Muster", "Muster");
        // With MAX_CONTACTS 1, one contact in the OU already reaches the limit.
        Assert.Equal("true", Soap.Result(Asmx, "IsContactLimitReached", ("auth", Soap.Auth(kunde))));
        Soap.Exec($"UPDATE he_customer SET MAX_CONTACTS = -1 WHERE Kunde = '{kunde}'");
        Assert.Equal("false", Soap.Result(Asmx, "IsContactLimitReached", ("auth", Soap.Auth(kunde))));
        var auth = Soap.Auth(kunde);
        Soap.Exec($"UPDATE he_user SET Password = 'changed' WHERE Name = '{kunde}'");
        // The auth taken before the password change no longer matches, and the service then
        // answers true.
        Assert.Equal("true", Soap.Result(Asmx, "IsContactLimitReached", ("auth", auth)));
    }
}
