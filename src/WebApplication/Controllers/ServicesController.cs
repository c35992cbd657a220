/*
 * Exposes a CORS-enabled HTTP API over the products database context for user sign-up and login
 * and for listing, adding and deleting products. Subscription stores a salted password hash, and
 * Login later checks a typed password against that hash. AddProduct reads a multipart form and
 * stores any uploaded image inline as a data URI. GetProducts returns that stored value unchanged
 * as each product's picture.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using System.Net.Http;
using System.Collections.Generic;
using WebApplication.Models;
using WebApplication.Models.DataBase;
using System.Net;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Identity;

namespace WebApplication.Controllers
{
    [Route("api/Services/")]
    [EnableCors("AllowOrigin")]
    public class ServicesController : Controller
    {
        ProductsDataBaseContext _context;

        public ServicesController(ProductsDataBaseContext context)
        {
            _context = context;
        }

        [HttpGet]
        [Route("Hello")]
        public string Hello()
        {
            return "Hello";
        }

        [HttpPost]
        [Route("Login")]
        public HttpResponseMessage Login([FromBody] UserModel model)
        {
            // Filtering by email runs in the database, and AsEnumerable moves the hash check into
            // memory. Among duplicate emails, the first row whose hash verifies wins, and
            // SuccessRehashNeeded still counts as a match.
            PUsers user = _context.PUsers.Where(p => p.Email == model.login).AsEnumerable().FirstOrDefault(p => new PasswordHasher<PUsers>().VerifyHashedPassword(p, p.Pwd, model.pwd) != PasswordVerificationResult.Failed);

            if(user != null)
            {
                return new HttpResponseMessage(HttpStatusCode.OK);
            }
            else
            {
                return new HttpResponseMessage(HttpStatusCode.InternalServerError);
            }
        }

        [HttpPost]
        [Route("Subscription")]
        public HttpResponseMessage Subscription([FromBody]UserModel model)
        {
            // The hash embeds its own salt, so Login can verify it without a user instance.
            PUsers user = new PUsers() { Email = model.login, Pwd = new PasswordHasher<PUsers>().HashPassword(null, model.pwd) };
            _context.PUsers.Add(user);
            _context.SaveChanges();

            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        [HttpGet]
        [Route("GetProducts")]
        public IEnumerable<ProductModel> GetProducts()
        {
            // Projecting inside the query selects only these columns, and ToList materializes the
            // result while the context is alive.
            return _context.PProduct.Select(p => new ProductModel()
            {
                id = p.Id,
                title = p.Title,
                fullDescription = p.Fulldescription,
                price = p.Price,
                picture = p.Picture
            }).ToList();
        }

        [HttpPost]
        [Route("AddProduct")]
        public HttpResponseMessage AddProduct()
        {
            string image = "";

            // Without an upload, Picture stays an empty string.
            if(Request.Form.Files.Count > 0)
            {
                var file = Request.Form.Files[0];

                System.IO.Stream fs= file.OpenReadStream();

                byte [] bytes = new byte[fs.Length];

                fs.Read(bytes, 0, bytes.Length);

                string base_64 = Convert.ToBase64String(bytes);
                
                // The prefix makes a data URI that clients can use directly as an image source.
                image = "data:image/jpg;base64," + base_64;

            }

            PProduct product = new PProduct()
            {
                Title = Request.Form["title"],
                Fulldescription = Request.Form["fullDescription"],
                Price = Convert.ToInt32(Request.Form["price"]),
                Picture = image
            };

            _context.PProduct.Add(product);
            _context.SaveChanges();

            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        [HttpDelete]
        [Route("DeleteProduct")]
        public void DeleteProduct(int id)
        {
            // A key-only stub marked Deleted deletes the row without loading it first.
            PProduct product = new PProduct() { Id = id };
            _context.Attach(product);
            _context.Entry(product).State = Microsoft.EntityFrameworkCore.EntityState.Deleted;
            _context.SaveChanges();
        }
    }
}
