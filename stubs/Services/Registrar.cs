// Stand-in for the Dopoly registrar's HTTP API and for the WhoIs web service that reads its domains.
// Registrar: GET /api/call?s_login=..&s_pw=..&command=..&key=value..., answered as
//   [RESPONSE] / code = N / description = ... / property[name][0] = value / EOF
// with code 200 (done), 530 (wrong login), 504 (a required value is missing), 545 (no such contact or domain),
// 549 (the domain is registered already), 500 (unknown command). Contacts get the handle P-<n>; a domain added
// with AddDomain is ACTIVE at once. The store lives as long as the process.
// WhoIs: DoWhoisQuery(domain) gives a WhoIsDataSet with one Whois row per registered domain whose first label is
// the name asked for, with its owner contact as registrant.
using System.Data;
using System.Xml.Linq;

class Registrar
{
    // the back end's account (Web.config dopolyUser, dopolyPassword)
    const string Login = "belvovex", Password = "registrar";
    static readonly string[] ContactFields = { "firstname", "lastname", "street", "city", "zip", "country", "phone", "email", "title", "middlename", "organisation", "state", "fax" };
    static readonly string[] Required = { "firstname", "lastname", "street", "city", "zip", "country", "email" };

    readonly Dictionary<string, Dictionary<string, string>> contacts = new();
    readonly Dictionary<string, Dictionary<string, string>> domains = new(StringComparer.OrdinalIgnoreCase);
    int next;

    public string Execute(Dictionary<string, string> q)
    {
        lock (this)
        {
            if (Get(q, "s_login") != Login || Get(q, "s_pw") != Password)
                return Answer(530, "Authentication failed");
            var handle = Get(q, "contact").ToUpperInvariant();
            var domain = Get(q, "domain");
            switch (Get(q, "command").ToLowerInvariant())
            {
                case "addcontact":
                    if (Required.Any(f => Get(q, f) == ""))
                        return Answer(504, "Missing required attribute");
                    handle = "P-" + (++next).ToString("D5");
                    contacts[handle] = ContactFields.ToDictionary(f => f, f => Get(q, f));
                    return Answer(200, "Command completed successfully", ("contact", handle));
                case "modifycontact":
                    if (!contacts.ContainsKey(handle))
                        return Answer(545, "Entity reference not found");
                    if (Required.Any(f => Get(q, f) == ""))
                        return Answer(504, "Missing required attribute");
                    contacts[handle] = ContactFields.ToDictionary(f => f, f => Get(q, f));
                    return Answer(200, "Command completed successfully");
                case "deletecontact":
                    return contacts.Remove(handle) ? Answer(200, "Command completed successfully") : Answer(545, "Entity reference not found");
                case "adddomain":
                    if (domain == "" || Get(q, "ownercontact0") == "" || Get(q, "nameserver0") == "")
                        return Answer(504, "Missing required attribute");
                    if (domains.ContainsKey(domain))
                        return Answer(549, "Domain already registered");
                    if (!contacts.ContainsKey(Get(q, "ownercontact0").ToUpperInvariant()))
                        return Answer(545, "Entity reference not found");
                    domains[domain] = new[] { "ownercontact", "admincontact", "techcontact", "billingcontact" }
                        .ToDictionary(k => k, k => Get(q, k + "0").ToUpperInvariant());
                    domains[domain]["status"] = "ACTIVE";
                    return Answer(200, "Command completed successfully");
                case "statusdomain":
                    return domains.TryGetValue(domain, out var d)
                        ? Answer(200, "Command completed successfully", d.Select(p => (p.Key, p.Value)).ToArray())
                        : Answer(545, "Entity reference not found");
                case "deletedomain":
                    return domains.Remove(domain) ? Answer(200, "Command completed successfully") : Answer(545, "Entity reference not found");
                default:
                    return Answer(500, "Invalid command name");
            }
        }
    }

    public string Whois(string soapRequest)
    {
        XNamespace tempuri = "http://tempuri.org/", soap = "http://schemas.xmlsoap.org/soap/envelope/";
        var name = XDocument.Parse(soapRequest).Descendants(tempuri + "domain").FirstOrDefault()?.Value ?? "";
        var ds = new DataSet("WhoIsDataSet") { Namespace = "http://tempuri.org/WhoIsDataSet.xsd" };
        var table = ds.Tables.Add("Whois");
        foreach (var column in new[] { "Domain", "Name", "Street", "Zip", "City", "Country" })
            table.Columns.Add(column);
        lock (this)
            foreach (var (domain, d) in domains.Where(p => p.Key.Split('.')[0].Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                contacts.TryGetValue(d["ownercontact"], out var c);
                table.Rows.Add(domain, c == null ? null : (c["firstname"] + " " + c["lastname"]).Trim(), c?["street"], c?["zip"], c?["city"], c?["country"]);
            }
        ds.AcceptChanges();
        var schema = new StringWriter();
        ds.WriteXmlSchema(schema);
        var diffgram = new StringWriter();
        ds.WriteXml(diffgram, XmlWriteMode.DiffGram);
        return new XDocument(new XElement(soap + "Envelope", new XElement(soap + "Body",
            new XElement(tempuri + "DoWhoisQueryResponse", new XElement(tempuri + "DoWhoisQueryResult",
                XElement.Parse(schema.ToString()), XElement.Parse(diffgram.ToString())))))).ToString();
    }

    static string Get(Dictionary<string, string> q, string key) => q.TryGetValue(key, out var v) ? v : "";

    static string Answer(int code, string description, params (string name, string value)[] properties) =>
        "[RESPONSE]\ncode = " + code + "\ndescription = " + description + "\n"
        + string.Concat(properties.Select(p => "property[" + p.name + "][0] = " + p.value + "\n")) + "EOF\n";
}
