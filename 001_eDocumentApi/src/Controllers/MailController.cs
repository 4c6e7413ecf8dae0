/*
 * Two plain data classes holding only public string properties, with no validation or behaviour of
 * their own.
 */
namespace eDocument.Api.Controllers
{
    public class MailObject
    {
        public string toAddress { get; set; }
        public string urlToRestore { get; set; }
    }

    public class UserModel
    {
        public string username { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string repeatedPassword { get; set; }
    }
}
