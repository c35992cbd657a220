using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Xml.Linq;

/// Calls the started web services the way a front end does: a SOAP 1.1 request over HTTP.
static class Soap
{
    public static readonly XNamespace Ns = "http://tempuri.org/";
    public static readonly string Url = Environment.GetEnvironmentVariable("WS_URL") ?? "http://127.0.0.1:8080/";
    public static readonly HttpClient Client = new HttpClient { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromMinutes(2) };
    public static readonly string Root = FindRoot();

    static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Backend.slnx")))
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return dir;
    }

    /// The body of the response (the element <method>Response), or throws SoapFault.
    public static XElement Call(string asmx, string method, params (string name, object value)[] args)
    {
        var request = new XElement(Ns + method, args.Select(a => new XElement(Ns + a.name, a.value)));
        var envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
            + request + "</soap:Body></soap:Envelope>";
        var content = new StringContent(envelope, Encoding.UTF8, "text/xml");
        content.Headers.Add("SOAPAction", "\"http://tempuri.org/" + method + "\"");
        var response = Client.PostAsync(asmx, content).Result;
        var text = response.Content.ReadAsStringAsync().Result;
        var body = XDocument.Parse(text).Root.Elements().Last().Elements().First();
        if (body.Name.LocalName == "Fault")
            throw new SoapFault(body.Element("faultcode")?.Value, body.Element("faultstring")?.Value);
        return body;
    }

    /// The text of <method>Result.
    public static string Result(string asmx, string method, params (string, object)[] args) =>
        Call(asmx, method, args).Element(Ns + method + "Result")?.Value;

    /// A typed DataSet as a web method takes it: the schema of a DataSet that the service returned (like),
    /// and a diffgram with the given rows, each a table name and its columns.
    public static object[] DataSet(XElement like, params (string table, (string column, object value)[] columns)[] rows)
    {
        var schema = like.Elements().First();
        var name = schema.Attribute("id").Value;
        XNamespace ns = schema.Attribute("targetNamespace").Value;
        XNamespace diffgr = "urn:schemas-microsoft-com:xml-diffgram-v1";
        return new object[] { schema, new XElement(diffgr + "diffgram", new XElement(ns + name,
            rows.Select(r => new XElement(ns + r.table, r.columns.Select(c => new XElement(ns + c.column, c.value)))))) };
    }

    /// The rows of a table in a DataSet that the service returned (not the before-images of changed rows in the diffgram).
    public static XElement[] Rows(XElement dataSet, string table) =>
        dataSet.Descendants().Where(e => e.Name.LocalName == table && e.Parent.Name.LocalName != "before").ToArray();

    /// Runs SQL on the database through WebService1.GetStu: the rows joined by ";", their columns by ",".
    public static string Sql(string sql) =>
        string.Join(";", Call("WebService1.asmx", "GetStu", ("sql", sql), ("type", "Text")).Descendants("Stu").Select(r => string.Join(",", r.Elements().Select(e => e.Value))));

    /// Runs an SQL statement that changes the database through WebService1.InsertStu.
    public static void Exec(string sql) => Call("WebService1.asmx", "InsertStu", ("sql", sql), ("type", "Text"));

    /// Seeds the directory stand-in: runs ldapadd or ldapmodify with the LDIF as the manager.
    public static void Ldap(string tool, string ldif)
    {
        var info = new System.Diagnostics.ProcessStartInfo(tool, "-x -H ldap://127.0.0.1:3389/ -D CN=Administrator,DC=hosting,DC=example -w backend") { RedirectStandardInput = true };
        using var process = System.Diagnostics.Process.Start(info);
        process.StandardInput.Write(ldif);
        process.StandardInput.Close();
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new Exception(tool + " failed: " + process.ExitCode);
    }

    /// Waits until a file in the SMTP stand-in's folder contains all the given texts, and gives its content.
    public static string WaitForMail(params string[] texts)
    {
        var dir = Path.Combine(Root, "run", "mail", "new");
        for (var i = 0; i < 100; i++, Thread.Sleep(200))
            foreach (var file in Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0])
            {
                var mail = File.ReadAllText(file);
                if (texts.All(mail.Contains))
                    return mail;
            }
        return null;
    }
}

class SoapFault : Exception
{
    public string Code { get; }
    public SoapFault(string code, string message) : base(message) { Code = code; }
}
