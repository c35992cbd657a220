// Stand-in for the outside web servers that the back end calls and that can't be had here: the download server, and the
// Exchange servers' WMI (mailbox sizes; Common.WMI asks it over HTTP instead of DCOM).
// It listens on 127.0.0.1:8090; Web.config sends the back end's outside HTTP requests to it as its proxy
// (system.net/defaultProxy), so a request keeps its own host name and path.
using System.Text;

var app = WebApplication.Create(args);
// the repository root (dotnet run starts in the project's folder): the stores live in its run/
var root = Directory.GetCurrentDirectory();
while (!File.Exists(Path.Combine(root, "Backend.slnx")))
    root = Path.GetDirectoryName(root);

// download server (downloads.example): a placeholder in place of each uploaded archive
app.MapGet("/uploadfiles/{name}", (string name) =>
    Results.File(Encoding.UTF8.GetBytes("placeholder for " + name + "\n"), "application/octet-stream", name));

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
