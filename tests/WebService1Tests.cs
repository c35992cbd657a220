/*
 * Tests a web service that runs caller-supplied SQL, either as command text or as a stored
 * procedure with SOAP-serialized SqlParameter elements. Each data test creates its own randomly
 * named table through NewTable, so tests share no rows. Other tests check that an SQL error
 * becomes a SOAP fault while the service keeps answering, that an async method writes an archive
 * file, and that a failing request triggers the application's error mail.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class WebService1Tests
{
    const string Asmx = "WebService1.asmx";

    static string NewTable()
    {
        // Stu plus 8 hex characters. InsertStu runs any command text, so it can also create the
        // table.
        var table = "Stu" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Soap.Result(Asmx, "InsertStu", ("sql", "CREATE TABLE " + table + " (Id int, Name nvarchar(50))"), ("type", "Text"));
        return table;
    }

    /// <summary>
    /// Result rows are matched as unqualified Stu elements anywhere in the response.
    /// </summary>
    static XElement[] GetStu(string sql) =>
        Soap.Call(Asmx, "GetStu", ("sql", sql), ("type", "Text")).Descendants("Stu").ToArray();

    [Fact]
    public void HelloWorldAnswersOverSoap()
    {
        Assert.Equal("Hello World", Soap.Result(Asmx, "HelloWorld"));
    }

    [Fact]
    public void OpenDBAndCloseDBReachTheDatabase()
    {
        Soap.Call(Asmx, "OpenDB");
        Soap.Call(Asmx, "CloseDB");
    }

    [Fact]
    public void InsertStuWritesRowsThatGetStuReadsBack()
    {
        var table = NewTable();
        // InsertStu answers with the affected row count, here 2 for two inserted rows.
        Assert.Equal("2", Soap.Result(Asmx, "InsertStu", ("sql", "INSERT INTO " + table + " VALUES (1, 'Anna'), (2, 'Ben')"), ("type", "Text")));
        var rows = GetStu("SELECT Id, Name FROM " + table + " ORDER BY Id");
        Assert.Equal(new[] { "1:Anna", "2:Ben" }, rows.Select(r => r.Element("Id").Value + ":" + r.Element("Name").Value));
    }

    [Fact]
    public void GetBfRunsAStoredProcedureThatACallerCreated()
    {
        var table = NewTable();
        Soap.Result(Asmx, "InsertStu", ("sql", "INSERT INTO " + table + " VALUES (1, 'Anna'), (2, 'Ben'), (3, 'Anna')"), ("type", "Text"));
        // The procedure name includes the table name, so it is unique to this run as well.
        Soap.Result(Asmx, "InsertStu", ("sql", "CREATE PROCEDURE Rename" + table + " @Name nvarchar(50) AS UPDATE " + table + " SET Name = 'Carla' WHERE Name = @Name"), ("type", "Text"));
        XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
        // Value carries an explicit xsi:type of xsd:string, and the xsd prefix is declared on the
        // same element so that type name resolves.
        var parameter = new XElement(Soap.Ns + "SqlParameter",
            new XElement(Soap.Ns + "ParameterName", "@Name"),
            new XElement(Soap.Ns + "Value", new XAttribute(xsi + "type", "xsd:string"), new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"), "Anna"));
        // GetBf runs the named procedure and returns its affected rows: the two Anna rows (Ids 1
        // and 3) give 2.
        Assert.Equal("2", Soap.Result(Asmx, "GetBf", ("sql", "Rename" + table), ("pars", parameter)));
        Assert.Equal(2, GetStu("SELECT Id FROM " + table + " WHERE Name = 'Carla'").Length);
    }

    [Fact]
    public void SqlWithAnErrorComesBackAsASoapFault()
    {
        var fault = Assert.Throws<SoapFault>(() => GetStu("SELECT * FROM NoSuchTable"));
        Assert.Contains("NoSuchTable", fault.Message);
        // A later call still succeeds, so the failed query left the service usable.
        Assert.Equal("Hello World", Soap.Result(Asmx, "HelloWorld"));
    }

    [Fact]
    public void DonwLoadTbwjAsyncWritesTheArchive()
    {
        var file = Path.Combine(Soap.Root, "run", "C:", "archive2.rar");
        // Deleting first makes sure a file from an earlier run cannot pass the check.
        File.Delete(file);
        Assert.Equal("true", Soap.Result(Asmx, "DonwLoadTbwjAsync"));
        Assert.StartsWith("placeholder for 20094281036391511482.rar", File.ReadAllText(file));
    }

    [Fact]
    public void AnErrorInARequestIsMailedByGlobal()
    {
        var page = "missing-" + Guid.NewGuid().ToString("N") + ".aspx";
        // A page that does not exist gets a 404. The error mail must name that page, which ties
        // the mail to this request.
        var response = Soap.Client.GetAsync(page).Result;
        Assert.Equal(404, (int)response.StatusCode);
        var mail = Soap.WaitForMail("Subject: Belvovex Fehler", page);
        Assert.NotNull(mail);
        Assert.Contains("To: error-report@mail.example", mail);
    }
}
