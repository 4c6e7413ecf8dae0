/*
 * A user record: id, full, first and last name, and team id.
 */
namespace Trace.Clients.Tracker.Records.Models
{
    public class TransactionUserItem
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string TeamID { get; set; }
    }
}
