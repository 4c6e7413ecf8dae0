/*
 * Declares a model class with no properties, only an empty constructor.
 */
namespace Trace.Integration.Lib.Api.Models
{
    public class CustomField
    {
        public CustomField()
        {
        }
    }
}
