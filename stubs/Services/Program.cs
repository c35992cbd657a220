// Stand-in for the outside web servers that the back end calls and that can't be had here: the download server, and the
// Exchange servers' WMI (mailbox sizes; Common.WMI asks it over HTTP instead of DCOM).
// It listens on 127.0.0.1:8090; Web.config sends the back end's outside HTTP requests to it as its proxy
// (system.net/defaultProxy, and dopolyProxy for the registrar), so a request keeps its own host name and path.
// It stands in for:
// - the download server (downloads.example): a placeholder in place of each uploaded archive;
// - the Dopoly registrar's HTTP API (api.dopoly.example/api/call, Registrar.cs): contacts and domains kept in memory;
// - the WhoIs web service (whois.registry.example/WhoisWebService.asmx, Registrar.cs): SOAP DoWhoisQuery,
//   answered from the registrar's domains and their owner contacts;
// - the SharePoint server (sharepoint.hosting.example): the admin pages that SharePointUtil reads.
using System.Text;

var app = WebApplication.Create(args);
var registrar = new Registrar();
// the repository root (dotnet run starts in the project's folder): the stores live in its run/
var root = Directory.GetCurrentDirectory();
while (!File.Exists(Path.Combine(root, "Backend.slnx")))
    root = Path.GetDirectoryName(root);

// download server (downloads.example): a placeholder in place of each uploaded archive
app.MapGet("/uploadfiles/{name}", (string name) =>
    Results.File(Encoding.UTF8.GetBytes("placeholder for " + name + "\n"), "application/octet-stream", name));

// Dopoly registrar (api.dopoly.example): one command per GET, the answer as plain text
app.MapGet("/api/call", (HttpRequest request) =>
    Results.Text(registrar.Execute(request.Query.ToDictionary(q => q.Key.Trim().ToLowerInvariant(), q => q.Value.ToString().Trim())), "text/plain"));

// WhoIs web service (whois.registry.example): SOAP 1.1 DoWhoisQuery
app.MapPost("/WhoisWebService.asmx", async (HttpRequest request) =>
    Results.Text(registrar.Whois(await new StreamReader(request.Body).ReadToEndAsync()), "text/xml; charset=utf-8"));

// SharePoint server (SharePoint_Server of Web.config, sharepoint.hosting.example): the admin pages that
// Common.SharePoint.SharePointUtil reads, answered from this stand-in's own store: the server's quota templates
// and the site collections that a test puts there (PUT /_admin/site with a <Site Url="/sites/…"> element).
// It creates no site by itself (the provisioning back end would) and checks no login.
var quotas = new (string ID, string Name)[] { ("1", "500 MB"), ("2", "1 GB"), ("3", "5 GB") };
var sites = new System.Collections.Concurrent.ConcurrentDictionary<string, System.Xml.Linq.XElement>(StringComparer.OrdinalIgnoreCase);
var sharePoint = app.MapGroup("/_admin").RequireHost("sharepoint.hosting.example");
IResult Xml(System.Xml.Linq.XElement e) => Results.Content(e.ToString(), "text/xml", Encoding.UTF8);
sharePoint.MapGet("/quotas", () => Xml(new("Quotas", quotas.Select(q => new System.Xml.Linq.XElement("Quota", new System.Xml.Linq.XAttribute("ID", q.ID), new System.Xml.Linq.XAttribute("Name", q.Name))))));
sharePoint.MapGet("/sites", () => Xml(new("Sites", sites.Keys.Order().Select(url => new System.Xml.Linq.XElement("Site", new System.Xml.Linq.XAttribute("Url", url))))));
sharePoint.MapGet("/site", (string url, HttpRequest request) =>
{
    if (!sites.TryGetValue(url, out var site))
        return Results.NotFound();
    var answer = new System.Xml.Linq.XElement(site);
    answer.SetAttributeValue("Url", "http://" + request.Host + url);   // absolute URL, as the server names itself
    return Xml(answer);
});
sharePoint.MapPut("/site", async (HttpRequest request) =>
{
    var site = System.Xml.Linq.XElement.Parse(await new StreamReader(request.Body).ReadToEndAsync());
    sites[(string)site.Attribute("Url")] = site;
    return Results.NoContent();
});

// Exchange servers' WMI (Common.WMI, Web.config Exchange_WMI_Url): http://<server>.<domain>/wmi/Exchange_Mailbox?LegacyDN=..
// answers "<LegacyDN>\t<Size in KB>" for each asked mailbox that the server holds. The store: run/exchange/<server in lower case>/<alias>/,
// one folder per mailbox (alias = the last "cn=" of the LegacyDN) whose files are its items; the size is their sum.
app.MapGet("/wmi/Exchange_Mailbox", (HttpContext context) =>
{
    if (!context.Request.Headers.ContainsKey("Authorization"))
    {
        context.Response.Headers.WWWAuthenticate = "Basic realm=\"WMI\"";
        return Results.StatusCode(401);
    }
    var server = context.Request.Host.Host.Split('.')[0].ToLowerInvariant();
    var answer = new StringBuilder();
    foreach (var legacyDn in context.Request.Query["LegacyDN"])
    {
        var alias = legacyDn[(legacyDn.LastIndexOf("cn=", StringComparison.OrdinalIgnoreCase) + 3)..];
        var mailbox = new DirectoryInfo(Path.Combine(root, "run", "exchange", server, alias));
        if (alias.Length > 0 && !alias.Contains('/') && !alias.Contains("..") && mailbox.Exists)
            answer.Append(legacyDn).Append('\t').Append((mailbox.GetFiles().Sum(f => f.Length) + 1023) / 1024).Append('\n');
    }
    return Results.Text(answer.ToString());
});

app.Run("http://127.0.0.1:8090");
