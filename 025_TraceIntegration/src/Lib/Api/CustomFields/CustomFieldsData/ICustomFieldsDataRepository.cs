using System.Threading.Tasks;

namespace Trace.Integration.Lib.Api.CustomFields.CustomFieldsData
{
    public interface ICustomFieldsDataRepository
    {
        Task<int> CreateCustomSelectItemAsync(CustomSelectItem item);
        Task<CustomSelectItem> GetCustomSelectItemAsync(int customSelectItemId);
        Task<CustomSelectItem> SearchCustomSelectItemByRelationIdAsync(int fieldId, int relationId);
        Task<bool> HideCustomSelectItemAsync(int customSelectItemId);
        Task<CustomRelationalSelect> GetCustomRelationalSelectAsync(int fieldId);
    }
}
