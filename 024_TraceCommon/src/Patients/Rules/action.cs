/*
 * One rule step: make the field whose ID text is id required, fill it with a value, or both.
 */
namespace Trace.Common.Patients.Rules
{
    public class action
    {
        public string id { get; set; }
        public bool required { get; set; }
        public string fill { get; set; }
    }
}
