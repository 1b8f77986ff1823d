/*
 * Builds HTTP requests through chained calls and wraps the replies for typed reading. Each verb
 * subclass supplies only its HTTP method, and the base class holds the headers, content type and
 * body that the chained calls collect. PleaseBuildIt then creates the request from the url, adds
 * identifying default headers unless told to skip them, writes any body and awaits the reply. The
 * reply wrapper keeps the raw WebResponse and reads its body either as text or as JSON converted
 * to T. All configuration calls must come before PleaseBuildIt, because it reads the stored state
 * when it builds.
 */
using System;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorraRo.Models.Interfaces;
using DorraRo.WelnelorCore.Web.Constants;
using DorraRo.WelnelorCore.Web.Implementations.Hashing;
using DorraRo.WelnelorCore.Web.Interfaces;
using DorraRo.WelnelorCore.Web.Interfaces.Hashing;
using DorraRo.WelnelorCore.Web.Interfaces.WebRequestBuilding;

namespace DorraRo.WelnelorCore.Web.Implementations.WebRequestBuilding
{
	public class GetRequestBuilder<T> : WebRequestBuilderBase<T>
	{
		public GetRequestBuilder(IHashcoder hashcoder = null) : base(hashcoder) { }

		protected override HttpVerb HttpVerb() { return WebRequestBuilding.HttpVerb.GET; }
	}

	public class PatchRequestBuilder<T> : WebRequestBuilderBase<T>
	{
		public PatchRequestBuilder(IHashcoder hashcoder = null) : base(hashcoder) { }

		protected override HttpVerb HttpVerb() { return WebRequestBuilding.HttpVerb.PATCH; }
	}

	internal class PostRequestBuilder<T> : WebRequestBuilderBase<T>
	{
		public PostRequestBuilder(IHashcoder hashcoder = null) : base(hashcoder) { }

		protected override HttpVerb HttpVerb() { return WebRequestBuilding.HttpVerb.POST; }
	}

	public class PutRequestBuilder<T> : WebRequestBuilderBase<T>
	{
		/// <summary>
		/// With no constructor that takes a hashcoder, this builder always gets
		/// IHashcoderFactory.Default from the base class.
		/// </summary>
		protected override HttpVerb HttpVerb() { return WebRequestBuilding.HttpVerb.PUT; }
	}

	public class DeleteRequestBuilder<T> : WebRequestBuilderBase<T>
	{
		protected override HttpVerb HttpVerb() { return WebRequestBuilding.HttpVerb.DELETE; }
	}

	/// <summary>
	/// The member names are sent as the HTTP method.
	/// </summary>
	public enum HttpVerb
	{
		GET,
		POST,
		PATCH,
		PUT,
		DELETE
	}

	public class TypeSafeWebResponseBase<T> : IWebResponse<T>, IEitherSuccessOrFailure<T>
	{
		private readonly WebResponse _webResponse;

		internal TypeSafeWebResponseBase(WebResponse webResponse, bool isSuccess, System.Collections.Generic.IEnumerable<string> errors)
		{
			_webResponse = webResponse;
			IsSuccess = isSuccess;
			Errors = errors;
		}

		/// <summary>
		/// Disposing the reader also closes the response stream.
		/// </summary>
		public async Task<T> ReadJSONResponseAs()
		{
			using (var streamReader = new System.IO.StreamReader(_webResponse.GetResponseStream()))
			{
				return await (await streamReader.ReadToEndAsync()).FromJSON<T>();
			}
		}

		public async Task<string> ReadStringResponseAs()
		{
			using (var streamReader = new System.IO.StreamReader(_webResponse.GetResponseStream()))
			{
				return await streamReader.ReadToEndAsync();
			}
		}

		public WebHeaderCollection GetResponseHeaders() { return _webResponse.Headers; }
		public bool IsSuccess { get; }
		public System.Collections.Generic.IEnumerable<string> Errors { get; }
	}

	public abstract class WebRequestBuilderBase<T> : IWebRequestBuilder<T>
	{
		private readonly IHashcoder _hashcoder;
		/// <summary>
		/// IgnoreDefaultConfiguration sets this; when it is true, PleaseBuildIt adds none of the
		/// default headers.
		/// </summary>
		private bool _shouldIgnoreDefaultConfiguration;
		private readonly WebHeaderCollection _headers;
		private string _contentType;
		private object _content;

		protected abstract HttpVerb HttpVerb();

		protected WebRequestBuilderBase(IHashcoder hashcoder = null)
		{
			_hashcoder = hashcoder ?? IHashcoderFactory.Default;
			_headers = new WebHeaderCollection();
		}

		private void SetDefaultHeader()
		{
			var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty);
						
			_headers.Add("X-Vxy-Key", _hashcoder.Compute());
			_headers.Add("X-Vxy-Device", UrlPatterns.DEVICE_NAME);
			
			// This Add overload takes a single "name:value" string and splits it at the colon.
			_headers.Add($"X-Vxy-Outlook-Plugin-Version:{assemblyVersion}");
			_headers.Add("X-Vxy-Outlook-Plugin-Build:20210323");			
		}

		async Task<IWebResponse<T>> IWebRequestBuilder<T>.PleaseBuildIt(string url, IDataContext dataContext)
		{
			// A null data context falls back to DataContext.Empty before the url is rewritten.
			var request = WebRequest.Create(url.Replace(dataContext ?? DataContext.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline));
			
			if(!_shouldIgnoreDefaultConfiguration) SetDefaultHeader();
			
			((HttpWebRequest) request).Headers = _headers;

			((HttpWebRequest)request).ContentType = _contentType;
			// The enum member name is the method string, so HttpVerb.PATCH gives "PATCH".
			request.Method = HttpVerb().ToString();

			if (_content != null)
			{
				// Disposing the writer closes the request stream, which has to happen before the
				// response is requested.
				using (var streamWriter = new System.IO.StreamWriter(request.GetRequestStream()))
				{
					streamWriter.Write(_content);
				}
			}

			// HttpWebRequest throws WebException for error status codes, so only replies that
			// arrive get here, and they are always wrapped as successful.
			return WebResponseFactory.Successful<T>(await request.GetResponseAsync());
		}

		IWebRequestBuilder<T> IWebRequestBuilder<T>.RequestIncludesHeader(string headerKey, object headerValue)
		{
			// Strings are kept as given, and other values go through ToString, so 5 is stored as
			// "5".
			_headers.Add(headerKey, headerValue as string ?? headerValue.ToString());

			return this;
		}

		IWebRequestBuilder<T> IWebRequestBuilder<T>.IgnoreDefaultConfiguration()
		{
			_shouldIgnoreDefaultConfiguration = true;
			
			return this;
		}

		IWebRequestBuilder<T> IWebRequestBuilder<T>.ApplicationJsonContent(object content)
		{
			// The object is serialized here, so changes made to it after this call are not sent.
			_content = JsonConvert.SerializeObject(content);
			_contentType = "application/json";

			return this;
		}

		IWebRequestBuilder<T> IWebRequestBuilder<T>.AndContentIsWwwFormUrlEncoded(object content)
		{
			// The content is already form-encoded and is written as it is.
			_content = content;
			_contentType = "application/x-www-form-urlencoded";

			return this;
		}
	}
}
