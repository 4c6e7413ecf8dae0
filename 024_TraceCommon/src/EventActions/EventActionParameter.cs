/*
 * Pairs a parameter type and template variable with its value.
 */
namespace Trace.Common.EventActions
{
    public class EventActionParameter
    {
        public EventActionParameterType ParameterType { get; set; }
        public string TemplateVariable { get; set; }
        public string Value { get; set; }
    }
}
