using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace eDocument.Controls
{
    /// <summary>
    /// A container whose fields the user repeats: the model holds its item ids in order, and each field of an item
    /// under the key "{container key}/{item id}/{field name}". "minItems" and "maxItems" bound the count.
    /// </summary>
    public abstract class RepeatingContainer : Control
    {
        protected RepeatingContainer(JObject json) : base(json)
        {
        }

        public int MinItems => GetProperty("minItems", 0);
        public int? MaxItems => GetProperty<int?>("maxItems");

        public IList<ValidationError> Validate(int count)
        {
            var errors = new List<ValidationError>();
            if (count < MinItems) errors.Add(new ValidationError("minItems", MinItems));
            if (MaxItems.HasValue && count > MaxItems.Value) errors.Add(new ValidationError("maxItems", MaxItems.Value));
            return errors;
        }
    }

    /// <summary>A table: one row per item.</summary>
    public class RowContainer : RepeatingContainer
    {
        public RowContainer(JObject json) : base(json)
        {
        }
    }

    /// <summary>A section the user repeats as groups.</summary>
    public class SectionGroup : RepeatingContainer
    {
        public SectionGroup(JObject json) : base(json)
        {
        }
    }
}
