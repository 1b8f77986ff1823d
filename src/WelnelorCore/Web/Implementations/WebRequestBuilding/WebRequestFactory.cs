/*
 * Entry point for request building. IExpectResponseToBeOfType fixes the response type T,
 * AndHttpVerbIs returns the builder for a verb, and WebResponseFactory wraps a received reply as a
 * success with an empty error list.
 */
using System;
using System.Linq;
using System.Net;
using DorraRo.WelnelorCore.Web.Interfaces.WebRequestBuilding;

namespace DorraRo.WelnelorCore.Web.Implementations.WebRequestBuilding
{
	public static class WebRequestAbstractFactory
	{
		public static WebRequestFactory<T> IExpectResponseToBeOfType<T>()
		{
			return new WebRequestFactory<T>();
		}
	}

	public class WebRequestFactory<T>
	{
		public IWebRequestBuilder<T> AndHttpVerbIs(HttpVerb httpVerb)
		{
			switch (httpVerb)
			{
				case HttpVerb.GET: return new GetRequestBuilder<T>();
				case HttpVerb.POST: return new PostRequestBuilder<T>();
				case HttpVerb.PATCH: return new PatchRequestBuilder<T>();
				case HttpVerb.PUT: return new PutRequestBuilder<T>();
				case HttpVerb.DELETE: return new DeleteRequestBuilder<T>();
				default:
					// This is reached only for values outside the five enum members, such as an
					// integer cast to HttpVerb.
					throw new ArgumentOutOfRangeException();
			}
		}
	}

	public static class WebResponseFactory
	{
		public static IWebResponse<T> Successful<T>(WebResponse webResponse)
		{
			return new TypeSafeWebResponseBase<T>(webResponse, isSuccess: true, errors: Enumerable.Empty<string>());
		}
	}
}
