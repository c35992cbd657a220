/*
 * Tests the registrar calls of DV_Dopoly.asmx: AddDomain, GetDomainStatus, DeleteDomain and
 * ModifyDomainOwner. Contact builds the owner's contact DataSet from the schema in Schema.
 * Register and NewDomain are public because CreatePdfTests uses them to get a registered .de
 * domain whose registrant appears in the generated form. An empty e-mail in the contact is the
 * input used to make the registrar refuse.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class DopolyTests
{
    const string Asmx = "DV_Dopoly.asmx";

    // no web method returns a DS_DV_Dopoly: the request takes its schema from the .xsd
    static readonly XElement Schema = new XElement("like", XElement.Load(Path.Combine(Soap.Root, "src", "WebServices", "DS_DV_Dopoly.xsd")));

    /// <summary>
    /// "r" plus 10 hex digits plus ".de" gives a fresh name each time.
    /// </summary>
    public static string NewDomain() => "r" + Guid.NewGuid().ToString("N").Substring(0, 10) + ".de";

    /// <summary>
    /// The contact values are fixed except the last name and e-mail; the tests change these two to
    /// make a new owner or a refused contact.
    /// </summary>
    static object[] Contact(string lastName = "Musterfrau", string email = "erika@example.org") => Soap.DataSet(Schema, ("ContactTable", new (string, object)[] {
        ("Firstname", "Erika"), ("Lastname", lastName), ("Street", "Hauptstr. 1"), ("City", "Berlin"), ("Zip", "10115"),
        ("Phone", "+49.301234"), ("Email", email), ("Title", "Dr.") }));

    /// <summary>
    /// Returns the result text "true" or "false" of AddDomain under the default login.
    /// </summary>
    public static string Register(string domain, string lastName = "Musterfrau", string email = "erika@example.org") =>
        Soap.Result(Asmx, "AddDomain", ("auth", Soap.Auth()), ("domainname", domain), ("dopolydata", Contact(lastName, email)));

    static string Status(string domain, object[] auth = null) => Soap.Result(Asmx, "GetDomainStatus", ("auth", auth ?? Soap.Auth()), ("domainname", domain));

    static string Delete(string domain, object[] auth = null) => Soap.Result(Asmx, "DeleteDomain", ("auth", auth ?? Soap.Auth()), ("domainname", domain));

    static string ModifyOwner(string domain, string lastName, string email = "erika@example.org") =>
        Soap.Result(Asmx, "ModifyDomainOwner", ("auth", Soap.Auth()), ("domainname", domain), ("dopolydata", Contact(lastName, email)));

    [Fact]
    public void AddDomainRegistersTheDomainAndStoresItsContactHandles()
    {
        var name = NewDomain();
        // A customer-domain row is inserted first, so AddDomain has a row in which to store the
        // contact handles.
        Soap.Exec("INSERT INTO he_customerdomain (Mandant, Kunde, DomainName, DomainType, Status, DomainOrigin) VALUES ('belvovex', 'BEL1000', '" + name + "', '2nd', 'ordered', 2)");
        Assert.Equal("true", Register(name));
        Assert.Equal("active", Status(name));
        var handles = Soap.Sql("SELECT handle1, handle2, handle3, handle4 FROM he_customerdomain WHERE DomainName = '" + name + "'").Split(',');
        // The owner handle must look like "P-" followed by digits.
        Assert.Matches("^P-[0-9]+$", handles[0]);
        // the admin contact is the owner (dopolyAdminCHandle "{0}"), tech and billing are the provider's
        Assert.Equal(new[] { handles[0], "P-HOSTMASTER", "P-BILLING" }, handles.Skip(1));
    }

    [Fact]
    public void AddDomainFailsWhenTheRegistrarRefusesTheDomainOrTheContact()
    {
        var name = NewDomain();
        Assert.Equal("true", Register(name));
        // Registering the same name again answers "false", and so does a new name whose contact
        // has an empty e-mail.
        Assert.Equal("false", Register(name));
        Assert.Equal("false", Register(NewDomain(), email: ""));
    }

    [Fact]
    public void DeleteDomainRemovesTheRegistration()
    {
        var name = NewDomain();
        Register(name);
        Assert.Equal("true", Delete(name));
        // After a delete the status is "unknown", and a second delete of the same name answers
        // "false".
        Assert.Equal("unknown", Status(name));
        Assert.Equal("false", Delete(name));
    }

    [Fact]
    public void ModifyDomainOwnerChangesTheOwnerContactOnlyWhereTheRegistrarAccepts()
    {
        var name = NewDomain();
        Register(name);
        Assert.Equal("true", ModifyOwner(name, "Neumann"));
        // The form is built from whois data, so the new last name in it shows that the owner
        // change reached the registrar.
        Assert.Contains("Erika Neumann", CreatePdfTests.Formular(name, "MX"));
        // A contact with an empty e-mail is refused, and so is a domain that was never registered.
        Assert.Equal("false", ModifyOwner(name, "Altmann", email: ""));
        Assert.Equal("false", ModifyOwner(NewDomain(), "Neumann"));
    }

    [Fact]
    public void AForgedContextReachesNoRegistrar()
    {
        var forged = Soap.ForgedAuth();
        var name = NewDomain();
        Register(name);
        // Under the forged context the status read is empty, delete and add answer "false", and
        // the real login still sees the domain as active.
        Assert.Equal("", Status(name, forged));
        Assert.Equal("false", Delete(name, forged));
        Assert.Equal("false", Soap.Result(Asmx, "AddDomain", ("auth", forged), ("domainname", NewDomain()), ("dopolydata", Contact())));
        Assert.Equal("active", Status(name));
    }
}
