/*
 * Holds one catalog entry's name, description, enabled flag, size and source, exposes them through
 * getter methods, and copies them field by field in Clone.
 */
namespace CertificateSelector
{
    internal sealed class CatalogItem : CloneableBase
    {
        //***** Protected fields from here *****
        protected internal string Name, Description;
        protected internal bool Enabled;
        protected internal long Size;
        protected internal string Source;

        /// <summary>
        /// Stores each argument as given, with no null or range check.
        /// </summary>
        public CatalogItem(string name, string description, bool enabled, long size, string source) : base()
        {
            Name = name;
            Description = description;
            Enabled = enabled;
            Size = size;
            Source = source;
        }
        /// <summary>
        /// Strings start empty rather than null, so a default item's getters return empty strings
        /// until code in the assembly assigns the fields.
        /// </summary>
        public CatalogItem() : base()
        {
            Name = "";
            Description = "";
            Enabled = false;
            Size = 0;
            Source = "";
        }
        public string GetName()
        {
            return Name;
        }
        public string GetDescription()
        {
            return Description;
        }
        public bool IsEnabled()
        {
            return Enabled;
        }
        public long GetSize()
        {
            return Size;
        }
        public string GetSource()
        {
            return Source;
        }
        /// <summary>
        /// The copy is shallow, but every field is a string or a value type, so assigning a field
        /// on the copy leaves the original unchanged.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
