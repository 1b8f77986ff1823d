/*
 * Declares a chained request builder: the header, configuration and content methods return the
 * builder, and PleaseBuildIt sends the request for a URL, optionally filled from a data context.
 * The response can be read as JSON of T, as text, or as headers.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace DorraRo.WelnelorCore.Web.Interfaces.WebRequestBuilding
{
	public interface IWebRequestBuilder<T>
	{
		Task<IWebResponse<T>> PleaseBuildIt(string url, IDataContext dataContext = null);
		IWebRequestBuilder<T> RequestIncludesHeader(string headerKey, object headerValue);
		IWebRequestBuilder<T> IgnoreDefaultConfiguration();
		IWebRequestBuilder<T> ApplicationJsonContent(object content);
		IWebRequestBuilder<T> AndContentIsWwwFormUrlEncoded(object content);
	}

	public interface IWebResponse<T>
	{
		Task<T> ReadJSONResponseAs();
		Task<string> ReadStringResponseAs();
		WebHeaderCollection GetResponseHeaders();
	}

	public interface IEitherSuccessOrFailure<T>
	{
		bool IsSuccess { get; }
		IEnumerable<string> Errors { get; }
	}
}
