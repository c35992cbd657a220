/*
 * Starts the web API: it resolves the SQLite file from the ProductsDataBase setting, registers the
 * context, an open CORS policy and the controllers, creates the schema if absent, then serves
 * requests.
 */
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using WebApplication.Models.DataBase;

var builder = Microsoft.AspNetCore.Builder.WebApplication.CreateBuilder(args);
// A relative setting is resolved against the content root, e.g. data/p.db under /app becomes
// /app/data/p.db; an absolute path stays as it is.
string db = Path.GetFullPath(builder.Configuration["ProductsDataBase"], builder.Environment.ContentRootPath);
Directory.CreateDirectory(Path.GetDirectoryName(db));

builder.Services.AddDbContext<ProductsDataBaseContext>(o => o.UseSqlite("Data Source=" + db));
builder.Services.AddCors(o => o.AddPolicy("AllowOrigin", p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
builder.Services.AddControllers()
    .AddJsonOptions(o => o.JsonSerializerOptions.IncludeFields = true)
    .AddWebApiConventions();

var app = builder.Build();
// EnsureCreated builds the tables only when the database does not exist yet; an existing
// database's schema is left unchanged.
using (var scope = app.Services.CreateScope())
    scope.ServiceProvider.GetRequiredService<ProductsDataBaseContext>().Database.EnsureCreated();

app.UseCors();
app.MapControllers();
app.Run();
