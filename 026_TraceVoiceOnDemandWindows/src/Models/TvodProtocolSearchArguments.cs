/*
 * Patient search inputs by last name, first name, MRN and account number, all held as strings.
 */
namespace Trace.VoiceOnDemand.Windows.Models
{
    public class TvodProtocolSearchArguments
    {
        public string LastName { get; set; }
        public string FirstName { get; set; }

        public string MRN { get; set; }

        public string AccountNumber { get; set; }
    }
}
