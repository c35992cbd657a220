/*
 * Entity for one product row; Price is nullable, so a product may have no price.
 */
namespace WebApplication.Models.DataBase
{
    public class PProduct
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Fulldescription { get; set; }
        public int? Price { get; set; }
        public string Picture { get; set; }
    }
}
