/*
 * Wraps server endpoints in async methods that each build a request through the fluent
 * WebRequestAbstractFactory chain: response type, HTTP verb, optional headers or body, then
 * PleaseBuildIt with a URL pattern and an optional DataContext. Each method awaits the response,
 * reads it as JSON or text, and wraps the value in RequestResult.Successful. Exceptions become
 * RequestResult.Failure carrying the exception message instead of reaching the caller, except in
 * GetAccountStatus, which handles only WebException. Contact and lead lookups take two round
 * trips: GetRequestLink fetches link entries by email, and the first entry's first href is the URL
 * of the second request. The class has no fields, so calls share no state and can be made in any
 * order.
 */
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DorraRo.Logging;
using DorraRo.Models;
using DorraRo.WelnelorCore.Web.Constants;
using DorraRo.WelnelorCore.Web.Interfaces.WelnelorAPI;

using Task = DorraRo.Models.Task;


namespace DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI
{
	/// <summary>
	/// Every method has the same shape: build the request, await it, read and wrap the result, and
	/// catch exceptions into a failure. Only GetAccountStatus and the methods that also catch
	/// WebException differ.
	/// </summary>
	public class WelnelorAPI : IWelnelorAPI
	{
		/// <summary>
		/// Call login api
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public async Task<RequestResult<UserProfile>> Login(string userName, string password)
		{
			// The outcome is the same whichever catch runs: both the AggregateException and the
			// Exception branch return a failure holding only ex.Message.
			try
			{
				// The inner await completes the built request and yields a response object, and
				// the outer await reads its JSON body as UserProfile. The credentials and the
				// request id go in headers, while the form-encoded body is empty.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<UserProfile>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.POST)
				.RequestIncludesHeader("username", userName)
				.RequestIncludesHeader("password", password)
				.RequestIncludesHeader("request_id", UrlPatterns.REQUEST_ID)
				.AndContentIsWwwFormUrlEncoded(string.Empty)
				.PleaseBuildIt(UrlPatterns.LOGIN_URL))
				.ReadJSONResponseAs())
				.Into(RequestResult<UserProfile>.Successful);
			}
			catch (AggregateException ex)
			{
				// Because this branch matches first, an AggregateException is reported with its
				// own message rather than the message of an inner exception.
				return RequestResult<UserProfile>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<UserProfile>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Handle the case if network is available but password is exipired or locked
		/// </summary>
		/// <returns></returns>
		public async Task<RequestResult<Unit>> GetAccountStatus()
		{
			// Only WebException is caught here, so any other exception from the request reaches
			// the caller through the returned task.
			try
			{
				// The response body is never read. Success only means that awaiting the built
				// request completed without a WebException.
				await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<Unit>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				.PleaseBuildIt(UrlPatterns.TEMPLATE_URL_PATTERN);
				// The request goes to the same template URL that GetWelnelorTemplate reads, but
				// here only the outcome matters, not the content.
				return RequestResult<Unit>.Successful(new Unit());
			}
			catch (System.Net.WebException ex)
			{
				// This generic text is the result whenever the error response has no X-SubStatus
				// header.
				var errorMessage = "Please contact Welnelor support";
				// ex.Response is null when the request never reached the server (DNS failure,
				// timeout). Only a response with headers gets a message here.
				var subStatus = ex.Response?.Headers?.GetValues("X-SubStatus")?.FirstOrDefault();
				// Only the first X-SubStatus value is examined. With values "EXPIRED" and
				// "LOCKED", the result is the expired-password message.
				if (subStatus != null)
				{
					// The match is case-sensitive, so a value such as "expired" falls through to
					// the default branch.
					switch (subStatus)
					{
						case "EXPIRED":
							errorMessage = "Your password has expired";
							break;
						case "LOCKED":
							errorMessage = "Your password has locked";
							break;
						default:
							// The NotSupportedException is thrown inside the WebException handler,
							// so this method does not catch it and the caller's awaited task
							// faults.
							throw new NotSupportedException(); //If this happens then the response is changed by the server.
					}
				}
				// A recognised sub-status replaces the generic text, but the outcome is still a
				// failure.
				return RequestResult<Unit>.Failure(errorMessage);
			}
		}

		/// <summary>
		/// Call API to reset password
		/// </summary>
		/// <param name="emailAddress"></param>
		/// <returns></returns>
		public async Task<RequestResult<Unit>> TryToGenerateCodeForResettingPass(string emailAddress)
		{
			// The server returns a UserProfile here, but only its Status field decides the result.
			try
			{
				// Only the email address is sent, as the username header, with an empty
				// form-encoded body.
				UserProfile userInfo = await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<UserProfile>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.POST)
				.RequestIncludesHeader("username", emailAddress)
				.AndContentIsWwwFormUrlEncoded(string.Empty)
				.PleaseBuildIt(UrlPatterns.GEN_CODE_URL))
				.ReadJSONResponseAs();

				// The comparison is exact and case-sensitive. A "Success" status, or any other
				// value, gives a failure with no message. A null userInfo throws here, and the
				// catch below turns that into a failure with the exception message.
				if (userInfo.Status == "success")
					return RequestResult<Unit>.Successful(new Unit());
				return RequestResult<Unit>.Failure();
			}
			catch (AggregateException ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Verify reset password code
		/// </summary>
		/// <param name="emailAddress"></param>
		/// <param name="password"></param>
		/// <param name="code"></param>
		/// <returns></returns>
		public async Task<RequestResult<UserProfile>> VerifyUserCode(string emailAddress, string password, string code)
		{
			// The code, new password and email all travel as headers, as in Login. A verified code
			// yields the returned UserProfile.
			try
			{
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<UserProfile>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.POST)
				.RequestIncludesHeader("username", emailAddress)
				.RequestIncludesHeader("password", password)
				.RequestIncludesHeader("code", code)
				.AndContentIsWwwFormUrlEncoded(string.Empty)
				.PleaseBuildIt(UrlPatterns.VERIFY_CODE))
				.ReadJSONResponseAs())
				.Into(RequestResult<UserProfile>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<UserProfile>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<UserProfile>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Attempt to register a new account
		/// </summary>
		/// <param name="newuser"></param>
		/// <returns></returns>
		public async Task<RequestResult<UserProfile>> RegisterNewUser(NewUser newuser)
		{
			try
			{
				// Unlike Login, the new user is sent as a JSON body rather than as headers, with
				// no request_id header.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<UserProfile>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.POST)
				.ApplicationJsonContent(newuser)
				.PleaseBuildIt(UrlPatterns.SIGN_UP_URL))
				.ReadJSONResponseAs())
				.Into(RequestResult<UserProfile>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<UserProfile>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<UserProfile>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Get account's capabilities
		/// </summary>
		/// <returns></returns>
		public async Task<RequestResult<CapabilitiesModel>> GetCapabilities()
		{
			try
			{
				// A GET with no parameters, so the URL comes entirely from CAPABILITIES_URL.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<CapabilitiesModel>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				.PleaseBuildIt(UrlPatterns.CAPABILITIES_URL))
				.ReadJSONResponseAs())
				.Into(RequestResult<CapabilitiesModel>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<CapabilitiesModel>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<CapabilitiesModel>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Get all related templates
		/// </summary>
		/// <returns></returns>
		public async Task<RequestResult<IEnumerable<Template>>> GetWelnelorTemplate()
		{
			try
			{
				// The JSON body is expected to be an array, read as IEnumerable<Template>.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<IEnumerable<Template>>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				.PleaseBuildIt(UrlPatterns.TEMPLATE_URL_PATTERN))
				.ReadJSONResponseAs())
				.Into(RequestResult<IEnumerable<Template>>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<IEnumerable<Template>>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<IEnumerable<Template>>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Send create request to server
		/// </summary>
		/// <param name="template"></param>
		/// <returns></returns>
		public async Task<RequestResult<Template>> CreateTemplate(Template template)
		{
			try
			{
				// Creation posts the whole template as JSON to the collection URL, and the
				// server's version of the template is returned on success.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<Template>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.POST)
				.ApplicationJsonContent(template)
				.PleaseBuildIt(UrlPatterns.TEMPLATE_URL_PATTERN))
				.ReadJSONResponseAs())
				.Into(RequestResult<Template>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<Template>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<Template>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Send update request to server
		/// </summary>
		/// <param name="template"></param>
		/// <returns></returns>
		public async Task<RequestResult<Template>> UpdateTemplate(Template template)
		{
			try
			{
				// Unlike creation, the URL is filled from the template's Id through
				// DataContext.TemlateId, so the template must carry an Id. A null template throws
				// inside the try and becomes a failure.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<Template>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.PATCH)
				.ApplicationJsonContent(template)
				.PleaseBuildIt(UrlPatterns.UPDATE_OR_DELETE_TEMPLATE_URL_PATTERN, new DataContext { TemlateId = template.Id.ToString() }))
				.ReadJSONResponseAs())
				.Into(RequestResult<Template>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<Template>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<Template>.Failure(ex.Message);
			}
		}


		/// <summary>
		/// Send delete request to server
		/// </summary>
		/// <param name="template"></param>
		/// <returns></returns>
		public async Task<RequestResult<Unit>> DeleteTemplate(Template template)
		{
			try
			{
				// The template is sent both as the JSON body and, through its Id, in the URL
				// pattern that UpdateTemplate also uses.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<Unit>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.DELETE)
				.ApplicationJsonContent(template)
				.PleaseBuildIt(UrlPatterns.UPDATE_OR_DELETE_TEMPLATE_URL_PATTERN, new DataContext { TemlateId = template.Id.ToString() }))
				.ReadJSONResponseAs())
				.Into(RequestResult<Unit>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Get all email details from server
		/// </summary>
		/// <param name="textEmail"></param>
		/// <returns></returns>
		public async Task<RequestResult<IEnumerable<EmailDetailInfo>>> GetEmailDetailInfo(string textEmail)
		{
			try
			{
				// The raw email text is passed as the JSON content, and the server answers with a
				// list of detail entries.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<IEnumerable<EmailDetailInfo>>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.POST)
				.ApplicationJsonContent(textEmail)
				.PleaseBuildIt(UrlPatterns.EMAIL_DETAILS))
				.ReadJSONResponseAs())
				.Into(RequestResult<IEnumerable<EmailDetailInfo>>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<IEnumerable<EmailDetailInfo>>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<IEnumerable<EmailDetailInfo>>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Returns the response body as plain text instead of parsing JSON; the email address fills
		/// the URL pattern through DataContext.Email.
		/// </summary>
		public async Task<RequestResult<string>> ResolveNameByEmail(string emailAddress)
		{
			try
			{
				// ReadStringResponseAs is awaited inside the Successful call, so a read failure
				// throws before any result is built and lands in the catches below.
				return RequestResult<string>.Successful(await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<string>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				.PleaseBuildIt(UrlPatterns.Name_RESOLVER_URL, new DataContext { Email = emailAddress }))
				.ReadStringResponseAs());
			}
			catch (AggregateException ex)
			{
				return RequestResult<string>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<string>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call get token api to generate shortcode
		/// </summary>
		/// <returns></returns>
		public async Task<RequestResult<string>> GetTrackingToken()
		{
			try
			{
				// The token is the raw response text, wrapped without parsing.
				return RequestResult<string>.Successful(await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<string>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				.PleaseBuildIt(UrlPatterns.TRACKING_TOKEN_URL))
				.ReadStringResponseAs());
			}
			catch (AggregateException ex)
			{
				return RequestResult<string>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<string>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Confirm to do tracking for current email 
		/// </summary>
		/// <param name="emailInfo"></param>
		/// <param name="trackingCode"></param>
		/// <returns></returns>
		public async Task<RequestResult<Unit>> UpdateEmailInfo(EmailInfo emailInfo, string trackingCode)
		{
			try
			{
				// The tracking code goes into the URL through DataContext, while the email info is
				// the PUT body.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<Unit>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.PUT)
				.ApplicationJsonContent(emailInfo)
				.PleaseBuildIt(UrlPatterns.UPDATE_EMAIL_INFO, new DataContext { TrackingCode = trackingCode }))
				.ReadJSONResponseAs())
				.Into(RequestResult<Unit>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call API to start Sync folders and contacts
		/// </summary>
		/// <returns></returns>
		public async Task<RequestResult<Unit>> StartSync()
		{
			try
			{
				// The POST carries an empty string as JSON content, so the body holds no sync
				// parameters.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<Unit>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.POST)
				.ApplicationJsonContent(string.Empty)
				.PleaseBuildIt(UrlPatterns.START_SYNC))
				.ReadJSONResponseAs())
				.Into(RequestResult<Unit>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call get contact API to get Contact detail
		/// </summary>
		/// <param name="emailAddress"></param>
		/// <returns></returns>
		public async Task<RequestResult<DetailContact>> GetWelnelorContact(string emailAddress)
		{
			try
			{
				// The first request returns a list of link entries for the email. Awaiting
				// Result() on the wrapped value gives that list to the second request.
				var requestData = await (await GetRequestLink<IReadOnlyList<ContactRequest>>(UrlPatterns.CONTACT_URL, emailAddress)).Result();
				// The first entry's first href is used as the whole URL. An empty list or link
				// array throws an out-of-range exception, which the general catch turns into a
				// failure with its message.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				   .IExpectResponseToBeOfType<DetailContact>()
				   .AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				   .PleaseBuildIt(requestData[0].links[0].href))
				   .ReadJSONResponseAs())
				   .Into(RequestResult<DetailContact>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<DetailContact>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<DetailContact>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call get lead API to get Lead detail
		/// </summary>
		/// <param name="emailAddress"></param>
		/// <returns></returns>
		public async Task<RequestResult<LeadDetail>> GetWelnelorLead(string emailAddress)
		{
			try
			{
				// Same two-step lookup as GetWelnelorContact, but with LEAD_URL and a LeadDetail
				// response.
				var requestData = await (await GetRequestLink<IReadOnlyList<ContactRequest>>(UrlPatterns.LEAD_URL, emailAddress)).Result();
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				   .IExpectResponseToBeOfType<LeadDetail>()
				   .AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				   .PleaseBuildIt(requestData[0].links[0].href))
				   .ReadJSONResponseAs())
				   .Into(RequestResult<LeadDetail>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<LeadDetail>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<LeadDetail>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call API to get generic request LINK
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="url"></param>
		/// <param name="emailAddress"></param>
		/// <returns></returns>
		private async Task<RequestResult<T>> GetRequestLink<T>(string url, string emailAddress)
		{
			// The caller chooses T. Both callers in this class pass IReadOnlyList<ContactRequest>
			// and fill the URL pattern with the email address.
			try
			{
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<T>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				.PleaseBuildIt(url, new DataContext { Email = emailAddress }))
				.ReadJSONResponseAs())
				.Into(RequestResult<T>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<T>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<T>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call create lead API to create a new lead
		/// </summary>
		/// <param name="lead"></param>
		/// <returns></returns>
		public async Task<RequestResult<Unit>> CreateLead(NewLeadObject lead)
		{
			try
			{
				// Besides the generic catches, WebException is caught first so that the server's
				// ErrorMessage header text becomes the failure message.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				   .IExpectResponseToBeOfType<Unit>()
				   .AndHttpVerbIs(WebRequestBuilding.HttpVerb.POST)
				   .ApplicationJsonContent(lead)
				   .PleaseBuildIt(UrlPatterns.CREATE_LEAD))
				   .ReadJSONResponseAs())
				   .Into(RequestResult<Unit>.Successful);
			}
			catch (System.Net.WebException ex)
			{
				// If the header is missing or cannot be read, GetErrorMessage yields an empty
				// string, so the failure carries no text rather than ex.Message.
				return RequestResult<Unit>.Failure(GetErrorMessage(ex));
			}
			catch (AggregateException ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call create contact API to create a new contact
		/// </summary>
		/// <param name="contact"></param>
		/// <returns></returns>
		public async Task<RequestResult<Unit>> CreateContact(NewContactObject contact)
		{
			try
			{
				// Same flow as CreateLead, only with a contact body and the CREATE_CONTACT URL.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				   .IExpectResponseToBeOfType<Unit>()
				   .AndHttpVerbIs(WebRequestBuilding.HttpVerb.POST)
				   .ApplicationJsonContent(contact)
				   .PleaseBuildIt(UrlPatterns.CREATE_CONTACT))
				   .ReadJSONResponseAs())
				   .Into(RequestResult<Unit>.Successful);
			}
			catch (System.Net.WebException ex)
			{
				return RequestResult<Unit>.Failure(GetErrorMessage(ex));
			}
			catch (AggregateException ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<Unit>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call API to get a contact's view
		/// </summary>
		/// <returns></returns>
		public async Task<RequestResult<IEnumerable<ViewRequest>>> GetContactView()
		{
			try
			{
				// Contactid is set to an empty string, so the pattern gets no specific contact id.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<IEnumerable<ViewRequest>>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				.PleaseBuildIt(UrlPatterns.GET_CONTACT_VIEW, new DataContext { Contactid = string.Empty }))
				.ReadJSONResponseAs())
				.Into(RequestResult<IEnumerable<ViewRequest>>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<IEnumerable<ViewRequest>>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<IEnumerable<ViewRequest>>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call API to get a Lead's view
		/// </summary>
		/// <returns></returns>
		public async Task<RequestResult<IEnumerable<ViewRequest>>> GetLeadView()
		{
			try
			{
				// Mirrors GetContactView, with GET_LEAD_VIEW and an empty Leadid.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<IEnumerable<ViewRequest>>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				.PleaseBuildIt(UrlPatterns.GET_LEAD_VIEW, new DataContext { Leadid = string.Empty }))
				.ReadJSONResponseAs())
				.Into(RequestResult<IEnumerable<ViewRequest>>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<IEnumerable<ViewRequest>>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<IEnumerable<ViewRequest>>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call API to get tracking emails
		/// </summary>
		/// <param name="itemPerPage"></param>
		/// <param name="currentPage"></param>
		/// <returns></returns>
		public async Task<RequestResult<TrackingRequestTemplate>> GetTrackingItems(int itemPerPage, int currentPage)
		{
			// Builds the page from three sources: the JSON body gives the items, and two response
			// headers give the item and page totals.
			try
			{
				// Filled step by step below and returned only if every step succeeds. Otherwise a
				// catch returns a failure instead.
				var result = new TrackingRequestTemplate();
				var response = await WebRequestBuilding.WebRequestAbstractFactory
				.IExpectResponseToBeOfType<IEnumerable<TrackingDetail>>()
				.AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				.RequestIncludesHeader("X-Vxy-Outlook-Plugin-Version", Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty))
				.RequestIncludesHeader("X-Vxy-Outlook-Plugin-Build", "20210323")
				.PleaseBuildIt(UrlPatterns.EMAILS_OPENED, new DataContext { ItemPerPage = itemPerPage.ToString(), CurrentPage = currentPage.ToString() });
				// The response object is kept, rather than chained, because its headers are still
				// needed after the body is read.
				result.TrackingDetails = await response.ReadJSONResponseAs();
				// Only the first header value is parsed. A non-numeric value makes int.Parse throw
				// FormatException, which a catch below turns into a failure.
				result.ItemCount = int.Parse(response.GetResponseHeaders().GetValues("X-Total-Count")[0]);
				result.TotalPages = int.Parse(response.GetResponseHeaders().GetValues("X-Total-Pages")[0]);
				return RequestResult<TrackingRequestTemplate>.Successful(result);
			}
			catch (AggregateException ex)
			{
				return RequestResult<TrackingRequestTemplate>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<TrackingRequestTemplate>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Call API to create a task
		/// </summary>
		/// <param name="task"></param>
		/// <returns></returns>
		public async Task<RequestResult<NewTaskObject>> CreateTask(NewTaskObject task)
		{
			try
			{
				// The endpoint takes and returns a list, so the single task is wrapped in a
				// one-element list and element [0] of the reply is returned. An empty reply list
				// throws, and a catch turns that into a failure.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				   .IExpectResponseToBeOfType<List<NewTaskObject>>()
				   .AndHttpVerbIs(WebRequestBuilding.HttpVerb.POST)
				   .ApplicationJsonContent(new List<NewTaskObject> { task })
				   .PleaseBuildIt(UrlPatterns.NEW_TASK))
				   .ReadJSONResponseAs())[0]
				   .Into(RequestResult<NewTaskObject>.Successful);
			}
			catch (System.Net.WebException ex)
			{
				// Same ErrorMessage header handling as CreateLead and CreateContact.
				return RequestResult<NewTaskObject>.Failure(GetErrorMessage(ex));
			}
			catch (AggregateException ex)
			{
				return RequestResult<NewTaskObject>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<NewTaskObject>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// API Request to Get Unsubscribe User
		/// </summary>
		/// <returns></returns>
		public async Task<RequestResult<IEnumerable<UnsubscribeUser>>> GetUnsubscribeList()
		{
			try
			{
				// A plain GET whose JSON array is returned as the unsubscribe list.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
					.IExpectResponseToBeOfType<IEnumerable<UnsubscribeUser>>()
					.AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
					.PleaseBuildIt(UrlPatterns.UNSUBSCRIBE_URL))
					.ReadJSONResponseAs())
					.Into(RequestResult<IEnumerable<UnsubscribeUser>>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<IEnumerable<UnsubscribeUser>>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<IEnumerable<UnsubscribeUser>>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Save Email Profile Info
		/// </summary>
		/// <param name="emailProfile"></param>
		/// <returns></returns>
		public async Task<RequestResult<EmailProfile>> SaveEmailProfileInfo(EmailProfile emailProfile)
		{
			try
			{
				// Saving uses PUT on the same ADDRESS_URL that GetEmailProfileInfo reads with GET,
				// and the saved profile from the response is returned.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
					.IExpectResponseToBeOfType<EmailProfile>()
					.AndHttpVerbIs(WebRequestBuilding.HttpVerb.PUT)
					.ApplicationJsonContent(emailProfile)
					.PleaseBuildIt(UrlPatterns.ADDRESS_URL))
					.ReadJSONResponseAs())
					.Into(RequestResult<EmailProfile>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<EmailProfile>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<EmailProfile>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Get Email Profile Info
		/// </summary>
		/// <returns></returns>
		public async Task<RequestResult<EmailProfile>> GetEmailProfileInfo()
		{
			try
			{
				// Reads the profile that SaveEmailProfileInfo writes, from the same URL.
				return (await (await WebRequestBuilding.WebRequestAbstractFactory
				   .IExpectResponseToBeOfType<EmailProfile>()
				   .AndHttpVerbIs(WebRequestBuilding.HttpVerb.GET)
				   .PleaseBuildIt(UrlPatterns.ADDRESS_URL))
				   .ReadJSONResponseAs())
				   .Into(RequestResult<EmailProfile>.Successful);
			}
			catch (AggregateException ex)
			{
				return RequestResult<EmailProfile>.Failure(ex.Message);
			}
			catch (Exception ex)
			{
				return RequestResult<EmailProfile>.Failure(ex.Message);
			}
		}

		/// <summary>
		/// Used only by the create methods' WebException handlers. It turns the ErrorMessage
		/// response header into failure text and never throws.
		/// </summary>
		private string GetErrorMessage(System.Net.WebException ex)
		{
			try
			{
				// A null ex.Response throws NullReferenceException here, and the catch below
				// returns an empty string.
				var errorMessages = ex.Response.Headers?.GetValues("ErrorMessage");
				// Only the first header value is used. With values "Name required" and "Email
				// required", the result is "Name required". With no header, or an empty value
				// array, the result is an empty string.
				return errorMessages == null || errorMessages.Length == 0 ? string.Empty : errorMessages[0];
			}
			catch (Exception)
			{
				// Any error while reading the headers gives the same empty string as a missing
				// header, so callers cannot tell the two cases apart.
				return string.Empty;
			}
		}
	}

}
