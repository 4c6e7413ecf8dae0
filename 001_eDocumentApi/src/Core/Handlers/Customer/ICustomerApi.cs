using System.Threading.Tasks;
using eDocument.Api.Core.Handlers.Category;

namespace eDocument.Api.Core.Handlers.Customer
{
    /// <summary>What the API tells about a customer: its categories and its texts.</summary>
    public interface ICustomerApi
    {
        Task<GetCategoriesHandler.Result> GetCategories(string customerUsername, GetCategoriesHandler.Options options);
        Task<JsonResult> GetCustomer(GetCustomerAsJsonHandler.GetCustomerAsJsonRequest request);
    }
}
