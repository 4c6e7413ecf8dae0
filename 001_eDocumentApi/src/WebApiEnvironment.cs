using System.Web;
using eDocument.Api.Common;
using eDocument.Core.Web.Filters;

namespace eDocument.Api;

public class WebApiEnvironment : IEnvironment, IApiService
{
	/// <summary>
	/// Requires a current request. Url.Authority keeps any non-default port.
	/// </summary>
	public string GetApiUrl(string customerUsername)
	{
		HttpContext current = HttpContext.Current;

		return current.Request.Url.Scheme + "://" + current.Request.Url.Authority + current.Request.ApplicationPath.TrimEnd('/') + "/" + customerUsername;
	}
}
