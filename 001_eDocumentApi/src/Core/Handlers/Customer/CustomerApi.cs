using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Category;

namespace eDocument.Api.Core.Handlers.Customer
{
    public class CustomerApi : ICustomerApi, IApiService
    {
        private readonly GetCategoriesHandler _getCategoriesHandler;
        private readonly GetCustomerAsJsonHandler _getCustomerAsJsonHandler;

        public CustomerApi(GetCategoriesHandler getCategoriesHandler, GetCustomerAsJsonHandler getCustomerAsJsonHandler)
        {
            _getCategoriesHandler = getCategoriesHandler;
            _getCustomerAsJsonHandler = getCustomerAsJsonHandler;
        }

        public Task<GetCategoriesHandler.Result> GetCategories(string customerUsername, GetCategoriesHandler.Options options)
        {
            return Task.FromResult(_getCategoriesHandler.Get(customerUsername, options));
        }

        public Task<JsonResult> GetCustomer(GetCustomerAsJsonHandler.GetCustomerAsJsonRequest request)
        {
            return Task.FromResult(_getCustomerAsJsonHandler.Get(request));
        }
    }
}
