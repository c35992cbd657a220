/*
 * Calls a JSON product and subscription API over HTTP with one shared HttpClient, whose base
 * address comes from the API_URL environment variable with a local fallback. Post sends login and
 * pwd as a JSON body, AddProduct posts a multipart form, and Product looks a product up by title
 * in the full list. Every test therefore uses unique titles and logins, so that data left by
 * earlier runs cannot match.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

public class ProductsApiTests
{
    static readonly HttpClient Client = new HttpClient
    {
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("API_URL") ?? "http://127.0.0.1:5080/")
    };

    /// <summary>
    /// Appends 32 hex digits of a new GUID, so names never repeat across runs.
    /// </summary>
    static string Unique(string name) => name + Guid.NewGuid().ToString("N");

    static Task<HttpResponseMessage> Post(string action, string login, string pwd) =>
        Client.PostAsJsonAsync("api/Services/" + action, new { login, pwd });

    static async Task<JsonElement> Product(string title)
    {
        var list = await Client.GetFromJsonAsync<JsonElement>("api/Services/GetProducts");
        // A missing title yields the default JsonElement, whose ValueKind is Undefined; the delete
        // test relies on this.
        return list.EnumerateArray().FirstOrDefault(p => p.GetProperty("title").GetString() == title);
    }

    static async Task AddProduct(string title, byte[] image)
    {
        var form = new MultipartFormDataContent
        {
            { new StringContent(title), "title" },
            { new StringContent("A product for the test"), "fullDescription" },
            { new StringContent("42"), "price" }
        };
        // The file part is added only for a non-null image, so both the picture listing and the
        // empty-picture listing can be tested.
        if (image != null)
            form.Add(new ByteArrayContent(image), "file", "picture.jpg");
        var response = await Client.PostAsync("api/Services/AddProduct", form);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
    }

    [Fact]
    public async Task Hello_AnswersHello()
    {
        Assert.Equal("Hello", await Client.GetStringAsync("api/Services/Hello"));
    }

    [Fact]
    public async Task Subscription_ThenLoginWithThatPassword_Succeeds()
    {
        string login = Unique("user") + "@example.com";
        Assert.Equal(HttpStatusCode.OK, (await Post("Subscription", login, "secret")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await Post("Login", login, "secret")).StatusCode);
    }

    [Fact]
    public async Task Subscription_StoresNoPlainPassword()
    {
        string login = Unique("user") + "@example.com", pwd = Unique("pwd");
        Assert.Equal(HttpStatusCode.OK, (await Post("Subscription", login, pwd)).StatusCode);
        // Reads the database file and its write-ahead log while the server keeps them open, hence
        // the shared read, write and delete access. Latin1 maps every byte to one character, so
        // ASCII text stored in either file can be found.
        string db = string.Concat(new[] { "", "-wal" }.Select(x => Path.Combine(Soap.Root, "run", "products.db" + x)).Where(File.Exists)
            .Select(f => { using var s = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete); using var r = new StreamReader(s, Encoding.Latin1); return r.ReadToEnd(); }));
        Assert.Contains(login, db);
        // The login must be present, which shows the search really reads the stored data, while
        // the password must not appear as written.
        Assert.DoesNotContain(pwd, db);
    }

    [Fact]
    public async Task Login_WithWrongPasswordOrUnknownLogin_Fails()
    {
        string login = Unique("user") + "@example.com";
        await Post("Subscription", login, "secret");
        // Both a wrong password and an unknown login give status 500.
        Assert.Equal(HttpStatusCode.InternalServerError, (await Post("Login", login, "wrong")).StatusCode);
        Assert.Equal(HttpStatusCode.InternalServerError, (await Post("Login", Unique("nobody"), "secret")).StatusCode);
    }

    [Fact]
    public async Task AddProduct_WithImage_IsListedWithDataUri()
    {
        string title = Unique("product");
        // A few arbitrary bytes, which the listing must return unchanged as base64 inside a data
        // URI.
        byte[] image = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };
        await AddProduct(title, image);

        var product = await Product(title);
        Assert.Equal("A product for the test", product.GetProperty("fullDescription").GetString());
        Assert.Equal(42, product.GetProperty("price").GetInt32());
        Assert.Equal("data:image/jpg;base64," + Convert.ToBase64String(image), product.GetProperty("picture").GetString());
    }

    [Fact]
    public async Task AddProduct_WithoutImage_IsListedWithEmptyPicture()
    {
        string title = Unique("product");
        await AddProduct(title, null);

        Assert.Equal("", (await Product(title)).GetProperty("picture").GetString());
    }

    [Fact]
    public async Task DeleteProduct_RemovesItFromTheList()
    {
        string title = Unique("product");
        await AddProduct(title, null);
        int id = (await Product(title)).GetProperty("id").GetInt32();

        var response = await Client.DeleteAsync("api/Services/DeleteProduct?id=" + id);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(JsonValueKind.Undefined, (await Product(title)).ValueKind);
    }
}
