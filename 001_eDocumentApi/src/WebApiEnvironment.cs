using System.Web;
using eDocument.Api.Common;
using eDocument.Core.Web.Filters;

namespace eDocument.Api;

public class WebApiEnvironment : IEnvironment, IApiService
{
	/// <summary>
	/// Requires a current request. Url.Host omits the port, so any non-default port is lost.
	/// </summary>
	public string GetApiUrl(string customerUsername)
	{
		HttpContext current = HttpContext.Current;

		return current.Request.Url.Scheme + "://" + current.Request.Url.Host + current.Request.ApplicationPath + "/" + customerUsername;
	}
}
