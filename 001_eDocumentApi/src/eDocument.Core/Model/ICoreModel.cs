using System;
using System.Collections.Generic;
using System.Xml;

namespace eDocument.Core.Model
{
    /// <summary>The values of a form instance, by key (see <see cref="eDocument.Controls.FieldSearcher.GetKey"/>).</summary>
    public interface ICoreModel
    {
        Guid eDocumentInstanceID { get; }

        /// <summary>The values, by field key.</summary>
        IReadOnlyDictionary<string, string> Values { get; }

        /// <summary>The item ids of the repeating containers, in order, by container key.</summary>
        IReadOnlyDictionary<string, IList<string>> Items { get; }

        /// <summary>The value of a field key, or null.</summary>
        string GetValue(string key);

        /// <summary>The item ids of a repeating container key; empty when it has none.</summary>
        IList<string> GetItems(string key);

        /// <summary>Takes over the values and item lists of another model (a task's changes).</summary>
        void ApplyChanges(ICoreModel changes);

        XmlDocument ExtractXml();
    }
}
