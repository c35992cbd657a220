// Stand-in for the outside web servers that the back end calls and that can't be had here.
// It listens on 127.0.0.1:8090; Web.config sends the back end's outside HTTP requests to it as its proxy
// (system.net/defaultProxy, and dopolyProxy for the registrar), so a request keeps its own host name and path.
// It stands in for:
// - the download server (downloads.example): a placeholder in place of each uploaded archive;
// - the Dopoly registrar's HTTP API (api.dopoly.example/api/call, Registrar.cs): contacts and domains kept in memory;
// - the WhoIs web service (whois.registry.example/WhoisWebService.asmx, Registrar.cs): SOAP DoWhoisQuery,
//   answered from the registrar's domains and their owner contacts.
using System.Text;

var app = WebApplication.Create(args);
var registrar = new Registrar();

// download server (downloads.example): a placeholder in place of each uploaded archive
app.MapGet("/uploadfiles/{name}", (string name) =>
    Results.File(Encoding.UTF8.GetBytes("placeholder for " + name + "\n"), "application/octet-stream", name));

// Dopoly registrar (api.dopoly.example): one command per GET, the answer as plain text
app.MapGet("/api/call", (HttpRequest request) =>
    Results.Text(registrar.Execute(request.Query.ToDictionary(q => q.Key.Trim().ToLowerInvariant(), q => q.Value.ToString().Trim())), "text/plain"));

// WhoIs web service (whois.registry.example): SOAP 1.1 DoWhoisQuery
app.MapPost("/WhoisWebService.asmx", async (HttpRequest request) =>
    Results.Text(registrar.Whois(await new StreamReader(request.Body).ReadToEndAsync()), "text/xml; charset=utf-8"));

app.Run("http://127.0.0.1:8090");
