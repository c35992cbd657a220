/*
 * Exercises the order web service end to end over SOAP. Each test makes a fresh ID and submits an
 * order built on the empty DataSet that getHSPBestellung returns for an unknown ID. It then checks
 * the stored row with direct SQL and checks the mails the service sent. Order and Stored are
 * shared by all tests. The status update and the confirmation each need an order that
 * addHSPBestellung has already stored under the same ID.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class SharepointBestellungTests
{
    const string Asmx = "SharepointBestellung.asmx";

    /// An order as the order form sends it; Kommentar (and without fax, Fax) left out.
    static object[] Order(string id, bool fax = true) => Soap.DataSet(Soap.Call(Asmx, "getHSPBestellung", ("ID", "none")).Element(Soap.Ns + "getHSPBestellungResult"),
        ("hsp_bestellung", new (string, object)[] { ("ID", id), ("SLA", "Gold"), ("Anrede", "Frau"), ("Vorname", "Eva"), ("Nachname", "Schmidt"),
            ("Firma", "Schmidt GmbH"), ("Position", "IT"), ("EMail", id + "@kunde.example"), ("Telefonnummer", "030 123"), ("Fax", "030 124"), ("Strasse", "Hauptstr. 1"),
            ("PLZ", "10115"), ("Ort", "Berlin"), ("Bundesland", "Berlin"), ("Staat", "DE"), ("TR_Name", "schmidt.example"), ("TR_InhaberName", "Eva Schmidt"),
            ("TR_InhaberEMail", "eva@schmidt.example") }.Where(c => fax || c.Item1 != "Fax").ToArray()));

    /// <summary>
    /// The ID is pasted into the query text. The four columns come back comma-joined, so an empty
    /// Kommentar leaves a trailing comma, as in 0,Schmidt,030 124,.
    /// </summary>
    static string Stored(string id) => Soap.Sql("SELECT Status, Nachname, Fax, Kommentar FROM hsp_bestellung WHERE ID = '" + id + "'");

    [Fact]
    public void AddStoresTheOrderAndMailsTheConfirmationLink()
    {
        var id = Soap.NewName("hsp");
        // A new order is stored with Status 0, the sent Fax, and no Kommentar, since Order never
        // sends one.
        Assert.Equal("true", Soap.Result(Asmx, "addHSPBestellung", ("HSPBestellung", Order(id))));
        Assert.Equal("0,Schmidt,030 124,", Stored(id));
        // Waits for one mail holding both the applicant's recipient line and the confirmation link
        // that carries this same ID.
        var mail = Soap.WaitForText("To: " + id + "@kunde.example", "bestaetigen.aspx?id=" + id);
        Assert.Contains("From: sharepoint@hosting.example", mail);
        Assert.Contains("Schmidt GmbH", mail);

        // Reading the order back must give exactly one hsp_bestellung row; Single fails on none or
        // on duplicates.
        var order = Soap.Rows(Soap.Call(Asmx, "getHSPBestellung", ("ID", id)).Element(Soap.Ns + "getHSPBestellungResult"), "hsp_bestellung").Single();
        Assert.Equal("Gold", order.Elements().First(e => e.Name.LocalName == "SLA").Value);
    }

    [Fact]
    public void UpdateStatusSetsTheStatus()
    {
        var id = Soap.NewName("hsp");
        Soap.Result(Asmx, "addHSPBestellung", ("HSPBestellung", Order(id)));
        // The update takes the whole order plus the new status, and only Status changes in the
        // stored row (0 becomes 5).
        Assert.Equal("true", Soap.Result(Asmx, "updateStatusHSPBestellung", ("HSPBestellung", Order(id)), ("newStatus", 5)));
        Assert.Equal("5,Schmidt,030 124,", Stored(id));
    }

    [Fact]
    public void AnOrderWithoutFaxIsConfirmedAndMailedToTheApplicantAndTheAdmin()
    {
        var id = Soap.NewName("hsp");
        // Here the Fax element is left out of the row entirely, not sent empty.
        Assert.Equal("true", Soap.Result(Asmx, "addHSPBestellung", ("HSPBestellung", Order(id, fax: false))));
        Assert.NotNull(Soap.WaitForText("To: " + id + "@kunde.example", "bestaetigen.aspx?id=" + id));
        // Confirming with a login name and password moves the stored status from 0 to 1.
        Assert.Equal("true", Soap.Result(Asmx, "process_HSP_confirmation", ("HSPBestellung", Order(id, fax: false)), ("loginname", "login" + id), ("passwort", "Geheim1")));
        Assert.StartsWith("1,", Stored(id));
        Assert.NotNull(Soap.WaitForText("To: " + id + "@kunde.example", "Benutzer: login" + id, "Passwort: Geheim1"));
        // The admin mail names the login, the password and the applicant's mail address, in the
        // service's own wording.
        Assert.NotNull(Soap.WaitForText("To: admin@hosting.example", "Benutzer login" + id + " Passwort Geheim1", "E-Mail: " + id + "@kunde.example"));
    }
}
