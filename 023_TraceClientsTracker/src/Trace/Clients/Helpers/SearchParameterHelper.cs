using System.Collections.Generic;

namespace Trace.Clients.Helpers
{
    /// <summary>
    /// Collects the SQL parameters of a search statement. Filter values get generated names
    /// (@Filter0, @Filter1, ...) as the statement is built; global parameters such as @BeginDate
    /// are added by name. Names are kept without the leading '@'.
    /// </summary>
    public class SearchParameterHelper
    {
        private const string FilterParameterPrefix = "Filter";

        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private int _filterParameterCount;

        /// <summary>
        /// Adds a value under a new generated name and returns that name with its '@', ready to
        /// be written into the statement.
        /// </summary>
        public string AddFilterParameter(object value)
        {
            var name = FilterParameterPrefix + _filterParameterCount++;
            _parameters[name] = value;
            return "@" + name;
        }

        /// <summary>
        /// Adds or replaces a parameter by name; "@BeginDate" and "BeginDate" are the same name.
        /// </summary>
        public void AddGlobalParameter(string name, object value)
        {
            _parameters[name.TrimStart('@')] = value;
        }

        /// <summary>
        /// The parameters in the order they were first added.
        /// </summary>
        public Dictionary<string, object> GetParameterDictionary()
        {
            return new Dictionary<string, object>(_parameters);
        }
    }
}
