/*
 * Tests two services over SOAP: one reads and writes per-page UI texts as DataSets, the other
 * resolves the links and menu items of a page. Rows are seeded straight into the database with
 * SQL. Each test uses a fresh random page or control name, so rows left by other runs never match
 * its filters. Texts narrows a returned DataSet to one page and flattens each row into a
 * comma-joined string for comparison. The Collection attribute keeps these tests from running in
 * parallel with other classes in the same collection.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

/// he_control (UI texts) and he_util (links and menu items of a page)
[Collection("he_settings_control")]
public class UiTextTests
{
    /// <summary>
    /// The GetResult element holds a DataSet with the he_control and he_settings_control tables.
    /// </summary>
    static XElement Get() => Soap.Call("he_control.asmx", "Get").Element(Soap.Ns + "GetResult");

    /// <summary>
    /// Column values are joined in element order (Sprache, Page, Control, Property, Inhalt,
    /// Mandant). They are sorted so comparisons do not depend on the row order the server returns.
    /// </summary>
    static string[] Texts(XElement controls, string page) => Soap.Rows(controls, "he_settings_control")
        .Where(r => r.Elements().Any(e => e.Name.LocalName == "Page" && e.Value == page))
        .Select(r => string.Join(",", r.Elements().Select(e => e.Value))).OrderBy(t => t).ToArray();

    /// <summary>
    /// Takes 10 hex characters of a new Guid, giving a page name that no earlier row shares.
    /// </summary>
    static string NewPage() => "p" + Guid.NewGuid().ToString("N").Substring(0, 10) + ".aspx";

    /// <summary>
    /// The page goes in as a full URL, while AddLink stores the bare page name in Pfad. The tests
    /// below show the service still matches the two.
    /// </summary>
    static XElement Navigation(string method, string language, string page) =>
        Soap.Call("he_util.asmx", method, ("language", language), ("mandator", "belvovex"), ("pageName", "https://admin.hosting.example/" + page))
            .Element(Soap.Ns + method + "Result");

    /// <summary>
    /// Values are spliced into the SQL text. Pos is always 1, Link is the text plus .html, and
    /// menuItem 1 marks the row as a menu item.
    /// </summary>
    static void AddLink(string mandant, string language, string page, string text, int menuItem) => Soap.Exec(
        "INSERT INTO he_links (Mandant, Sprache, Pfad, Pos, Text, Link, ImageUrl, Inhalt, IsMenuItem) " +
        $"VALUES ('{mandant}', '{language}', '{page}', 1, '{text}', '{text}.html', 'img.gif', 'Inhalt', {menuItem})");

    [Fact]
    public void GetGivesTheControlsAndTheirTexts()
    {
        var control = "c" + Guid.NewGuid().ToString("N").Substring(0, 10);
        Soap.Exec($"INSERT INTO he_control (Control, Property) VALUES ('{control}', 'Text')");
        // Mandant '*' gives a text that is not tied to one mandant.
        Soap.Exec($"INSERT INTO he_settings_control (Sprache, Page, Control, Property, Inhalt, Mandant) VALUES ('en', 'Login.aspx', '{control}', 'Text', 'Login', '*')");
        var controls = Get();
        Assert.Contains(control, Soap.Values(controls, "he_control", "Control"));
        Assert.Contains($"en,Login.aspx,{control},Text,Login,*", Texts(controls, "Login.aspx"));
    }

    [Fact]
    public void SetAddsAndChangesTexts()
    {
        var page = NewPage();
        var added = Soap.DataSet(Get(), ("he_settings_control", new (string, object)[] {
            ("Sprache", "de"), ("Page", page), ("Control", "lblTitle"), ("Property", "Text"), ("Inhalt", "Alt"), ("Mandant", "belvovex") }));
        // In a DataSet diffgram, hasChanges="inserted" marks the row as new, so Set inserts it.
        // diffgr:id names the row so a before image can refer to it.
        XNamespace diffgr = "urn:schemas-microsoft-com:xml-diffgram-v1";
        ((XElement)added[1]).Descendants().First(e => e.Name.LocalName == "he_settings_control")
            .Add(new XAttribute(diffgr + "id", "r1"), new XAttribute(diffgr + "hasChanges", "inserted"));
        // Set answers with the resulting DataSet, and for this fresh page it holds just the one
        // inserted row.
        Assert.Equal(new[] { $"de,{page},lblTitle,Text,Alt,belvovex" }, Texts(Soap.Call("he_control.asmx", "Set", ("ds", added)).Element(Soap.Ns + "SetResult"), page));

        // a changed row: the diffgram holds the new values and, under diffgr:before, the ones read before
        var changed = Soap.DataSet(Get(), ("he_settings_control", new (string, object)[] {
            ("Sprache", "de"), ("Page", page), ("Control", "lblTitle"), ("Property", "Text"), ("Inhalt", "Neu"), ("Mandant", "belvovex") }));
        var gram = (XElement)changed[1];
        var row = gram.Descendants().First(e => e.Name.LocalName == "he_settings_control");
        row.Add(new XAttribute(diffgr + "id", "r1"), new XAttribute(diffgr + "hasChanges", "modified"));
        // The before image copies the row with its diffgr:id but without hasChanges, and carries
        // the old Inhalt. The expected single row with Neu shows the stored row was changed, not
        // duplicated.
        var before = new XElement(row);
        before.Attribute(diffgr + "hasChanges").Remove();
        before.Elements().First(e => e.Name.LocalName == "Inhalt").Value = "Alt";
        gram.Add(new XElement(diffgr + "before", before));
        Assert.Equal(new[] { $"de,{page},lblTitle,Text,Neu,belvovex" }, Texts(Soap.Call("he_control.asmx", "Set", ("ds", changed)).Element(Soap.Ns + "SetResult"), page));
    }

    [Fact]
    public void LinksFallBackToTheNeutralLanguageThenToAll()
    {
        var page = NewPage();
        AddLink("*", "de", page, "Hilfe", 0);
        AddLink("*", "*", page, "Help", 0);
        AddLink("other", "fr", page, "Aide", 0);
        // de-DE finds the de row rather than the '*' one. Its relative Link comes back prefixed
        // with the public site address.
        Assert.Equal(new[] { "https://www.hosting.example/Hilfe.html" }, Soap.Values(Navigation("GetLinks", "de-DE", page), "he_links", "Link"));
        // The fr row belongs to another mandant, so fr-FR falls back to the row with '*' for both
        // language and mandant.
        Assert.Equal(new[] { "Help" }, Soap.Values(Navigation("GetLinks", "fr-FR", page), "he_links", "Text"));
    }

    [Fact]
    public void MenuItemsAreTheLinksMarkedAsSuch()
    {
        var page = NewPage();
        AddLink("*", "de", page, "Hilfe", 0);
        AddLink("belvovex", "de", page, "Postfaecher", 1);
        // Only the row with IsMenuItem 1 comes back, in a MenuItem table, and here its Link stays
        // relative.
        Assert.Equal(new[] { "Postfaecher.html" }, Soap.Values(Navigation("GetMenuItems", "de", page), "MenuItem", "Link"));
    }
}
