/*
 * Keeps one visible select-list item per field and physician, whose text is built from physician
 * properties named in the field's relational-select settings. UpsertCustomSelectRelationalItem
 * finds the current visible item and computes the text. It then either reuses that item, or hides
 * it and inserts a replacement, so old ids remain stored but drop out of relation searches. Item
 * storage goes through the custom-fields repository and physician data through the physicians
 * repository.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using Newtonsoft.Json;
using Trace.Integration.Lib.Api.CustomFields.CustomFieldsData;
using Trace.Integration.Lib.Api.Models;
using Trace.Integration.Lib.Api.Physicians.Data;

namespace Trace.Integration.Lib.Api.CustomFields
{
    public class CustomFieldsService
    {
        private ICustomFieldsDataRepository _customFieldsData { get; set; }
        private IPhysiciansDataRepository _physiciansData { get; set; }

        public CustomFieldsService(ICustomFieldsDataRepository customfieldsData, IPhysiciansDataRepository physiciansData)
        {
            _customFieldsData = customfieldsData;
            _physiciansData = physiciansData;
        }

        public async Task<int> UpsertCustomSelectRelationalItem(int customFieldId, int customSelectRelationId)
        {
            // Ids below 1 return 0 without touching storage.
            if (customFieldId < 1 || customSelectRelationId < 1)
                return 0;

            // Check to see if an item already exists with the same Field ID & relationId
            // If it does, update and return the custom select item id. If not, create and return the custom select item id
            CustomSelectItem existingItem = await SearchCustomSelectItemAsync(0, customFieldId, customSelectRelationId);
            // Computed before any change, so an invalid physician id throws while the existing
            // item is still untouched.
            string selectString = await CalculateCustomRelationalSelectValueAsync(customFieldId, customSelectRelationId);


            // Matching text is an exact, case-sensitive comparison; two null values also match and
            // reuse the item.
            if (existingItem != null && existingItem.SelectValue == selectString)
                return existingItem.SelectValueItemId;

            if (existingItem != null)
            {
                // hide the old one then continue to create the new item
                await DeleteCustomSelectItemAsync(existingItem.SelectValueItemId);
            }

            CustomSelectItem newItem = new CustomSelectItem()
            {
                FieldID = customFieldId,
                IsHidden = false,
                RelationId = customSelectRelationId,
                SelectValue = selectString
            };

            return await CreateCustomRelationalSelectItemAsync(newItem);
        }

        public async Task<int> CreateCustomRelationalSelectItemAsync(CustomSelectItem item)
        {
            return await _customFieldsData.CreateCustomSelectItemAsync(item);
        }

        public async Task<CustomSelectItem> SearchCustomSelectItemAsync(int selectItemId, int customFieldId, int customSelectRelationId)
        {
            // A positive item id wins and the field and relation are ignored, and that lookup can
            // return a hidden item.
            if(selectItemId > 0)
                return await GetCustomSelectItemAsync(selectItemId);

            return await _customFieldsData.SearchCustomSelectItemByRelationIdAsync(customFieldId, customSelectRelationId);
        }

        public async Task<CustomSelectItem> GetCustomSelectItemAsync(int selectValueItemId)
        {
            return await _customFieldsData.GetCustomSelectItemAsync(selectValueItemId);
        }

        public async Task<CustomRelationalSelect> GetCustomRelationalSelectAsync(int fieldId)
        {
            return await _customFieldsData.GetCustomRelationalSelectAsync(fieldId);
        }

        public async Task<bool> SearchDeleteCustomSelectItemAsync(int selectValueItemId, int fieldId, int relationId)
        {
            // A positive id is hidden directly, without checking that it exists, and the
            // repository's result is returned.
            if(selectValueItemId > 0)
                return await DeleteCustomSelectItemAsync(selectValueItemId);

            CustomSelectItem item = await SearchCustomSelectItemAsync(selectValueItemId, fieldId, relationId);

            if (item == null)
                return false;

            return await DeleteCustomSelectItemAsync(item.SelectValueItemId);
        }

        public async Task<bool> DeleteCustomSelectItemAsync(int selectValueItemId)
        {
            return await _customFieldsData.HideCustomSelectItemAsync(selectValueItemId);
        }

        private async Task<string> CalculateCustomRelationalSelectValueAsync(int customField, int customSelectRelationId)
        {
            CustomRelationalSelect relationalSelectInfo = await GetCustomRelationalSelectAsync(customField);

            // With no relational-select settings for the field, the text is null and Upsert stores
            // an item with a null SelectValue.
            if(relationalSelectInfo == null)
                return null;

            Physician physician = await _physiciansData.GetPhysicianAsync(customSelectRelationId);

            if (physician == null)
                throw new ArgumentException("The physician id given is not valid.");

            // DisplayColumns must hold a JSON array of property names, and their order sets the
            // order of the parts.
            string[] propsToGet = JsonConvert.DeserializeObject<string[]>(relationalSelectInfo.DisplayColumns);

            string calculatedValue = string.Empty;
            int counter = 0;
            int total = propsToGet.Count();
            foreach (string prop in propsToGet)
            {
                counter++;
                string val = GetPropertyValueAsString(physician, prop);
                calculatedValue += val;

                // Separators go only between parts: values "x" and "y" give "x, y", one column
                // gives just its value, and an empty array gives an empty string.
                if(counter < total)
                    calculatedValue += ", ";
            }

            return calculatedValue;
        }

        string GetPropertyValueAsString(object obj, string propName)
        {
            // Throws if the name is not a public property of Physician; a null value gives an empty string.
            return Convert.ToString(obj.GetType().GetProperty(propName).GetValue(obj, null));
        }

    }

    public class CustomRelationalSelect
    {
        public int FieldId { get; set; }
        public CustomRelationalSelectType RelationTable { get; set; }
        public string DisplayColumns { get; set; }
    }

    /// <summary>
    /// SelectValueItemId stays 0 on items built in code. The id from an insert comes back as the
    /// create method's return value, not on the item.
    /// </summary>
    public class CustomSelectItem
    {
        public int FieldID { get; set; }
        public string SelectValue { get; set; }
        public bool IsHidden { get; set; }
        public int SelectValueItemId { get; set; }
        public int RelationId { get; set; }
    }
}
