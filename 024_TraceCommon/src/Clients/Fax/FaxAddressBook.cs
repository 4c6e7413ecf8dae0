namespace Trace.Common.Clients.Fax {
    using System.Collections.Generic;
        
    using Trace.Common.Clients.DataAccess;
    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    /// <summary>
    /// One destination with its fax numbers, as shown to the user.
    /// </summary>
    public class FaxAddressBook {
        public FaxAddressBook(){
            this.FaxNumbers = new List<string>();
        }
        public string FaxDestination { get; set; }
        public List<string> FaxNumbers { get; set; }


        /// <summary>
        /// Returns a list of fax destinations and the associated fax numbers for each for that hospital.
        /// </summary>
        /// <param name="hospitalId">Hospital ID to look up</param>
        /// <returns>FaxAddressBook List</returns>
        public static List<FaxAddressBook> GetFaxDestinations(string hospitalId, string connectionString) {
            // Dial-table destinations come first, then single address book entries, each entry
            // becoming its own item. Duplicates are not merged.
            var faxDestinations = new List<FaxAddressBook>();

            foreach (var row in ClientDataAccess.GetFaxAddressBook(hospitalId, connectionString)) {
                // Looks up numbers for each dial row, so there is one extra query per destination.
                faxDestinations.Add(new FaxAddressBook { FaxDestination = row.FaxDestination, FaxNumbers = FaxAddressBook.GetFaxNumbersForDialId(row.DialID, hospitalId, connectionString) });
            }

            foreach (var row in ClientDataAccess.GetFaxAddressBookEntries(hospitalId, connectionString)) {
                faxDestinations.Add(new FaxAddressBook {
                                        FaxDestination = row.FaxDestination,
                                        FaxNumbers = new List<string> { string.IsNullOrWhiteSpace(row.FaxNumber) ? "BAD NUMBER" : row.FaxNumber }
                                    });
            }

            return faxDestinations;
        }


        /// <summary>
        /// Returns a list of fax numbers next to a fax destination
        /// </summary>
        /// <param name="dialId">ID of the Fax Dial Table</param>
        /// <returns>List of fax numbers</returns>
        private static List<string> GetFaxNumbersForDialId(int dialId, string hospitalId, string connectionString) {
            // Numbers are copied as returned, so they may include nulls or blanks.
            var phoneNumbers = new List<string>();
            foreach (var row in ClientDataAccess.GetFaxAddressBookEntries(dialId, hospitalId, connectionString)) {
                phoneNumbers.Add(row.FaxNumber);
            }
            return phoneNumbers;
        }
    }
}
