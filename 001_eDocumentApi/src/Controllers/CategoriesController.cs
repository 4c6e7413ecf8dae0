/*
 * Serves a customer's categories through ICustomerApi and translates query options into the
 * handler's options.
 */
using System.Threading.Tasks;
using System.Web.Http;
using eDocument.Core.Web;
using eDocument.Api.Core.Handlers;
using eDocument.Api.Core.Handlers.Category;
using eDocument.Api.Core.Handlers.Customer;
using eDocument.Api.Filters;

namespace eDocument.Api.Controllers
{
    [ApiFilter]
    public class CategoriesController : ApiController
    {
        private readonly ICustomerApi _customerApi;

        public CategoriesController(ICustomerApi customerApi)
        {
            _customerApi = customerApi;
        }

        /// <summary>
        /// The action-level CacheControl(true) makes responses public with a max-age of 1200
        /// seconds, which is 20 minutes × 60.
        /// </summary>
        [HttpGet]
        [Route("{customerUsername}/categories")]
        [CacheControl(true)]
        public Task<GetCategoriesHandler.Result> GetByCustomerUsername(string customerUsername, bool fill = false, string culture = null)
        {
            // fill maps to FillCategoriesWithTemplates, and culture stays null when it is omitted.
            return _customerApi.GetCategories(customerUsername, new GetCategoriesHandler.Options
            {
                FillCategoriesWithTemplates = fill,
                Culture = culture
            });
        }
    }
}
