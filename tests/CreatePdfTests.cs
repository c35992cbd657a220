/*
 * Asks the createPDF service for a form for a fixed client address and a given domain and form
 * type, then turns the returned base64 PDF into searchable text by inflating every stream in it.
 * Formular is shared: the tests in DopolyTests also use it to see which registrant the form shows
 * after a change. A form shows a registrant only if the domain was first registered through
 * DopolyTests.Register. The tests here check which text each type puts into the form, and that an
 * unknown type ends in a SOAP fault rather than a form.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class CreatePdfTests
{
    /// The text of the form that createPDF makes for Max Muster and the domain: the content of all its streams.
    public static string Formular(string domain, string type)
    {
        var pdf = Convert.FromBase64String(Soap.Result("createPDF.asmx", "kk_StreamFormular", ("sVorname", "Max"), ("sName", "Muster"),
            ("sStrNr", "Hauptstr. 1"), ("sPLZ", "10115"), ("sOrt", "Berlin"), ("sDomain", domain), ("type", type)));
        // Latin1 maps every byte to exactly one char, so a regex match index in raw is also a byte
        // offset in pdf. The loop below relies on this when it slices the byte array with the
        // group's Index and Length.
        var raw = Encoding.Latin1.GetString(pdf);
        Assert.StartsWith("%PDF", raw);
        var text = new StringBuilder();
        // The lazy group with Singleline spans line breaks but stops at the first following
        // endstream, so each match is one stream body; \r?\n accepts both line-ending styles after
        // the stream keyword.
        foreach (Match m in Regex.Matches(raw, "stream\r?\n(.*?)endstream", RegexOptions.Singleline))
        {
            using var zlib = new ZLibStream(new MemoryStream(pdf, m.Groups[1].Index, m.Groups[1].Length), CompressionMode.Decompress);
            using var reader = new StreamReader(zlib, Encoding.Latin1);
            // A stream whose bytes are not zlib data throws while being read and adds nothing, so
            // only inflatable streams make up the returned text.
            try { text.Append(reader.ReadToEnd()); } catch (InvalidDataException) { }
        }
        return text.ToString();
    }

    [Fact]
    public void TheFormShowsTheOrderTheClientAndTheRegistrantFromWhois()
    {
        var name = DopolyTests.NewDomain();
        DopolyTests.Register(name);
        // The domain was registered just before, so the form is expected to hold the order
        // heading, the domain, the client's address line and the registrant's name.
        var text = Formular(name, "MoveDomain");
        Assert.Contains("Auftrag zum Providerwechsel der Domain", text);
        Assert.Contains("die Domain " + name + " zu Hosted Exchange", text);
        Assert.Contains("Max Muster - Hauptstr. 1 10115 Berlin", text);
        Assert.Contains("Erika Musterfrau", text);
    }

    [Fact]
    public void WhoisFindsOnlyTheSameDomainAndAnUnknownTypeGivesNoForm()
    {
        var name = DopolyTests.NewDomain();
        DopolyTests.Register(name);
        // ChangeExtension swaps only the last suffix: "rabc.de" becomes "rabc.com", a name that
        // was never registered. The form must then show neither the registrant of the .de domain
        // nor the whois failure text.
        var other = Formular(Path.ChangeExtension(name, "com"), "DeleteDomain");
        Assert.Contains("Auftrag zur L\xf6schung der Domain", other);
        Assert.DoesNotContain("Erika", other);
        Assert.DoesNotContain("Whois Anfrage ist fehlgeschlagen", other);
        // A fresh .de name that was never registered, asked for with type MX, is expected to give
        // the whois failure text in the form.
        Assert.Contains("Whois Anfrage ist fehlgeschlagen", Formular(DopolyTests.NewDomain(), "MX"));
        // The type "Letter" gives no form at all: the call raises a SoapFault whose message
        // carries the service's fixed text.
        var fault = Assert.Throws<SoapFault>(() => Formular(name, "Letter"));
        Assert.Contains("Hier komme ich ja nicht hin", fault.Message);
    }
}
