using System;

namespace eDocument.Model
{
    public class ResourceCategory
    {
        /// <summary>The category whose keys are the customers' category codes.</summary>
        public static readonly Guid CategoryId = new Guid("5c3e4d1a-8f7b-4c2e-9a61-0d2b7e9f3a10");

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
    }

    public class ResourceCulture
    {
        public Guid Id { get; set; }
        /// <summary>The culture name, e.g. "nb".</summary>
        public string Value { get; set; }
        /// <summary>The culture's name as shown, e.g. "Norsk bokmål".</summary>
        public string Caption { get; set; }
    }

    public class ResourceKey
    {
        public Guid Id { get; set; }
        /// <summary>Null for the base keys every customer shares.</summary>
        public Guid? CustomerId { get; set; }
        public Guid ResourceCategoryId { get; set; }
        public string Key { get; set; }
        public string Description { get; set; }
    }

    public class ResourceValue
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public Guid ResourceKeyId { get; set; }
        public Guid ResourceCultureId { get; set; }
        public string Value { get; set; }
        public bool IsBaseValue { get; set; }
    }
}
