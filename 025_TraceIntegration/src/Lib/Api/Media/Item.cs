/*
 * Holds a retrieved file's bytes and name; IsError marks that none was found.
 */
namespace Trace.Integration.Lib.Api.Media
{
    public class Item
    {
        public byte[] Data { get; set; }
        public string FileName { get; set; }
        public bool IsError { get; set; }
    }
}
