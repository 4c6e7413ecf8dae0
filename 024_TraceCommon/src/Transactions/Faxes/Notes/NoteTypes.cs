/*
 * Note kinds; the fax coversheet note, value 1, is the only one.
 */
namespace Trace.Common.Transactions.Faxes.Notes
{
    public enum NoteTypes
    {
        FaxCoversheetNote = 1
    }

    
}
