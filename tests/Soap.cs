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

    /// A login context in which the client changed the password: it no longer authenticates.
    public static object[] ForgedAuth()
    {
        var auth = Auth();
        auth.OfType<XElement>().Descendants().First(e => e.Name.LocalName == "he_User").Elements().First(e => e.Name.LocalName == "Password").Value = "forged";
        return auth;
    }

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

    /// SQL on the program's database through WebService1: the rows of a query (columns joined by ",", rows by ";").
    public static string Sql(string sql) =>
        string.Join(";", Call("WebService1.asmx", "GetStu", ("sql", sql), ("type", "Text")).Descendants("Stu").Select(r => string.Join(",", r.Elements().Select(e => e.Value))));

    /// SQL that changes the program's database, through WebService1.
    public static void Exec(string sql) => Result("WebService1.asmx", "InsertStu", ("sql", sql), ("type", "Text"));

    /// A customer of mandator belvovex of the test's own, with the given limits and an admin user whose name is the
    /// customer number (password "secret"); with ou also its OU in the directory. Gives the customer number.
    public static string NewCustomerWithLimits(int maxContacts = -1, int maxLists = -1, bool ou = true)
    {
        var kunde = "T" + Guid.NewGuid().ToString("N").Substring(0, 9).ToUpper();
        Exec($"INSERT INTO he_customer (Mandant, Kunde, Beschreibung, MAX_CONTACTS, MAX_DISTRIBUTION_LISTS) VALUES ('belvovex', '{kunde}', 'Kunde {kunde}', {maxContacts}, {maxLists})");
        Exec($"INSERT INTO he_user (Mandant, Kunde, Name, Password) VALUES ('belvovex', '{kunde}', '{kunde}', 'secret')");
        if (ou)
            Ldap("ldapadd", $"dn: OU={kunde},OU=belvovex,DC=hosting,DC=example\nobjectClass: top\nobjectClass: organizationalUnit\nou: {kunde}\n");
        return kunde;
    }

    /// The login context (DS_User) of a user of mandator belvovex, as a web method takes it back (auth).
    public static object[] Auth(string name, string password = "secret") => Auth(Logon(name, password));

    /// The values of a column in the rows of a table in a DataSet that the service returned.
    public static string[] Values(XElement dataSet, string table, string column) =>
        Rows(dataSet, table).Select(r => r.Elements().FirstOrDefault(e => e.Name.LocalName == column)?.Value).ToArray();

    /// The entries of the directory stand-in under the DN (ldapsearch with scope base, one or sub) as LDIF; "" if there is none.
    public static string LdapSearch(string dn, string scope = "base")
    {
        var info = new System.Diagnostics.ProcessStartInfo("ldapsearch") { RedirectStandardOutput = true };
        foreach (var arg in new[] { "-x", "-LLL", "-o", "ldif-wrap=no", "-H", "ldap://127.0.0.1:3389/", "-s", scope, "-b", dn })
            info.ArgumentList.Add(arg);
        using var process = System.Diagnostics.Process.Start(info);
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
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

    /// he_logon of a customer admin (default: the operator login of data.sql), the DataSet that the calls take as auth.
    public static XElement Logon(string name = "admin", string password = "admin") =>
        Call("he_login.asmx", "he_logon", ("s_Mandant", "belvovex"), ("s_Name", name), ("s_Password", password)).Element(Ns + "he_logonResult");

    /// The login context (DS_User) as a web method takes it back (auth).
    public static object[] Auth(XElement logon = null) => (logon ?? Logon()).Nodes().ToArray();

    /// Like WaitForMail, but the texts are looked for in the headers and the decoded body
    /// (Mono sends a body with other than ASCII characters in base64).
    public static string WaitForText(params string[] texts)
    {
        var dir = Path.Combine(Root, "run", "mail", "new");
        for (var i = 0; i < 100; i++, Thread.Sleep(200))
            foreach (var file in Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0])
            {
                var mail = File.ReadAllText(file);
                var split = mail.IndexOf("\n\n");
                if (split > 0 && mail.Substring(0, split).Contains("Content-Transfer-Encoding: base64"))
                    mail = mail.Substring(0, split + 2) + Encoding.UTF8.GetString(Convert.FromBase64String(string.Concat(mail.Substring(split).Where(c => !char.IsWhiteSpace(c)))));
                if (texts.All(mail.Contains))
                    return mail;
            }
        return null;
    }

    /// Sets a column of the first row of a table in a DataSet that the service returned (e.g. a wrong password).
    public static void Set(XElement dataSet, string table, string column, string value) =>
        Rows(dataSet, table)[0].Elements().First(e => e.Name.LocalName == column).Value = value;

    /// A new unique name with the prefix.
    public static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

    /// A new customer of the mandator belvovex (SQL, with the given he_customer columns) and its admin user
    /// (password "secret"), logged on. Its number ends in a letter: he_login numbers new customers by the digits at the end.
    public static (XElement logon, string kunde) NewCustomer(string columns = "", string values = "")
    {
        var kunde = NewName("T").ToUpper() + "K";
        Exec("INSERT INTO he_customer (Mandant, Kunde, Beschreibung" + columns + ") VALUES ('belvovex', '" + kunde + "', 'Testkunde'" + values + ")");
        Exec("INSERT INTO he_user (Mandant, Kunde, Name, Password, Role) VALUES ('belvovex', '" + kunde + "', '" + kunde.ToLower() + "', 'secret', 0)");
        return (Logon(kunde.ToLower(), "secret"), kunde);
    }
}

class SoapFault : Exception
{
    public string Code { get; }
    public SoapFault(string code, string message) : base(message) { Code = code; }
}
