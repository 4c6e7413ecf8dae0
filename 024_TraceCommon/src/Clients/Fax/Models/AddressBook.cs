/*
 * Flat row shapes for fax address book data: destinations with a dial ID, and single fax-number
 * entries.
 */
namespace Trace.Common.Clients.Fax.Models
{
    public class AddressBookItem
    {
        public int DialID { get; set; }
        public string FaxDestination { get; set; }
    }
    public class AddressBookItemEntry
    {
        public string FaxNumber { get; set; }
        public string FaxDestination { get; set; }
    }
}
