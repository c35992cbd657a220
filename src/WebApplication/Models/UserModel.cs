namespace WebApplication.Models
{
    /// <summary>
    /// Request body for Login and Subscription, where login is matched as Email.
    /// </summary>
    public class UserModel
    {
        public string login;
        public string pwd;
    }
}
