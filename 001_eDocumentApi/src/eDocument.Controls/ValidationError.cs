namespace eDocument.Controls
{
    /// <summary>A broken rule: the key of its message in the validation messages, and the values the message shows.</summary>
    public class ValidationError
    {
        public ValidationError(string key, params object[] args)
        {
            Key = key;
            Args = args;
        }

        public string Key { get; }
        public object[] Args { get; }
    }
}
