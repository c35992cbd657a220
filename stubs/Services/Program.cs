// Stand-in for the outside web servers that the back end calls and that can't be had here.
// It listens on 127.0.0.1:8090; Web.config sends the back end's outside HTTP requests to it as its proxy
// (system.net/defaultProxy), so a request keeps its own host name and path.
using System.Text;

var app = WebApplication.Create(args);

// download server (downloads.example): a placeholder in place of each uploaded archive
app.MapGet("/uploadfiles/{name}", (string name) =>
    Results.File(Encoding.UTF8.GetBytes("placeholder for " + name + "\n"), "application/octet-stream", name));

app.Run("http://127.0.0.1:8090");
