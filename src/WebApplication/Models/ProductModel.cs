namespace WebApplication.Models
{
    /// <summary>
    /// Product shape that GetProducts returns, with price nullable.
    /// </summary>
    public class ProductModel
    {
        public int id;
        public string title;
        public string fullDescription;
        public int? price;
        public string picture;
    }
}
