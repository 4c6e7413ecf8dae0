using System;
using System.Collections.Generic;
using System.Linq;
using Trace.Common.CustomFields;
using Trace.Common.Transactions.Models;
using Xunit;
using CoreCustomField = Trace.Common.Core.CustomField;

namespace Trace.Common.Tests
{
    public class EventRuleTests
    {
        [Fact]
        public void RulePropertySetGivesTypedValues()
        {
            // An inbound fax auto-forward set: the DNIS it applies to and the numbers to forward to.
            var property = new TransactionEventProperty
            {
                PropertyValue = @"[{""PropertyType"":""DNIS"",""PropertyValue"":""5550100""},{""PropertyType"":""FaxNumber"",""PropertyValue"":""5550199""}]"
            };

            var bag = property.GetPropertyBag();

            Assert.Equal(new[] { "DNIS", "FaxNumber" }, bag.Properties.Select(p => p.PropertyType));
            Assert.Equal("5550199", bag.Properties.Single(p => p.PropertyType != "DNIS").PropertyValue);
            Assert.Empty(new TransactionEventProperty().GetPropertyBag().Properties);
        }

        [Fact]
        public void CoreFieldValuesConvertByTheirTypeCode()
        {
            var entries = CustomFields.CustomFields.ConvertCoreCustomFields(new List<CoreCustomField>
            {
                new CoreCustomField { FieldID = 1, FieldType = "T", ActualValue = "note" },
                new CoreCustomField { FieldID = 2, FieldType = "N", ActualValue = "not a number" },
                new CoreCustomField { FieldID = 3, FieldType = "B", ActualValue = "True" },
                new CoreCustomField { FieldID = 4, FieldType = "S", ActualValue = "" },
            });

            Assert.Equal("note", entries[0].SavedTextValue);
            Assert.True(entries[1].IsFieldBlank);
            Assert.Null(entries[1].SavedNumberValue);
            Assert.True(entries[2].SavedBoolValue);
            Assert.Equal(FieldTypeEnum.Dropdown, entries[3].FieldType);
            Assert.True(entries[3].IsFieldBlank);
            Assert.Throws<ArgumentException>(() => CustomFields.CustomFields.ConvertCoreCustomFields(
                new List<CoreCustomField> { new CoreCustomField { FieldID = 5, FieldType = "X" } }));

            // Every field type is stored under a code that reads back as the same type.
            foreach (FieldTypeEnum type in Enum.GetValues(typeof(FieldTypeEnum)))
            {
                Assert.Equal(type, CustomFields.CustomFields.ConvertFieldType(CustomFields.CustomFields.ConvertFieldTypeToDb(type)));
            }
        }
    }
}
