/*
 * Entity Framework Core context for the user and product tables; its provider and connection come
 * from the options injected at registration.
 */
using Microsoft.EntityFrameworkCore;

namespace WebApplication.Models.DataBase
{
    public class ProductsDataBaseContext : DbContext
    {
        public ProductsDataBaseContext(DbContextOptions<ProductsDataBaseContext> options) : base(options)
        {
        }

        public DbSet<PUsers> PUsers { get; set; }
        public DbSet<PProduct> PProduct { get; set; }
    }
}
