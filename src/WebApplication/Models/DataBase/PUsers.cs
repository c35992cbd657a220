/*
 * Entity for one user row with its email and Pwd value.
 */
namespace WebApplication.Models.DataBase
{
    public class PUsers
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Pwd { get; set; }
    }
}
