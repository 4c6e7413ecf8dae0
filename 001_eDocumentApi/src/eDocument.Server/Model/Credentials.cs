namespace eDocument.Server.Model
{
    /// <summary>Who a request to the server is made for: the customer's username.</summary>
    public class Credentials
    {
        public string Username { get; set; }
    }
}
