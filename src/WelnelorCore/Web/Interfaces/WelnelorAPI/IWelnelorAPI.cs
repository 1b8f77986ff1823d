/*
 * Declares the asynchronous calls the add-in makes to the CRM service. Each call returns a
 * RequestResult, whose IsSuccess separates success from failure and whose payload is the call's
 * data, or Unit where the answer carries nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorraRo.Models;

namespace DorraRo.WelnelorCore.Web.Interfaces.WelnelorAPI
{
	/// <summary>
	/// The asynchronous client of the CRM service.
	/// </summary>
	public interface IWelnelorAPI
	{
		Task<RequestResult<UserProfile>> Login(string userName, string password);
		/// <summary>
		/// Carries no payload, so the outcome is only IsSuccess and Errors.
		/// </summary>
		Task<RequestResult<Unit>> GetAccountStatus();
		Task<RequestResult<Unit>> TryToGenerateCodeForResettingPass(string emailAddress);
		Task<RequestResult<UserProfile>> VerifyUserCode(string emailAddress, string password, string code);
		Task<RequestResult<UserProfile>> RegisterNewUser(NewUser newuser);
		Task<RequestResult<CapabilitiesModel>> GetCapabilities();
		/// <summary>
		/// SelectTemplateViewModel.FillTemplate reads this list only when IsSuccess is set, because
		/// on failure Result gives null.
		/// </summary>
		Task<RequestResult<IEnumerable<Template>>> GetWelnelorTemplate();
		Task<RequestResult<Template>> CreateTemplate(Template template);
		Task<RequestResult<Template>> UpdateTemplate(Template template);
		Task<RequestResult<Unit>> DeleteTemplate(Template template);
		Task<RequestResult<IEnumerable<EmailDetailInfo>>> GetEmailDetailInfo(string textEmail);
		Task<RequestResult<string>> ResolveNameByEmail(string emailAddress);
		Task<RequestResult<string>> GetTrackingToken();
		Task<RequestResult<Unit>> UpdateEmailInfo(EmailInfo emailInfo, string trackingCode);
		Task<RequestResult<Unit>> StartSync();
		Task<RequestResult<DetailContact>> GetWelnelorContact(string emailAddress);
		Task<RequestResult<LeadDetail>> GetWelnelorLead(string emailAddress);
		Task<RequestResult<Unit>> CreateLead(NewLeadObject lead);
		Task<RequestResult<Unit>> CreateContact(NewContactObject contact);
		Task<RequestResult<IEnumerable<ViewRequest>>> GetContactView();
		Task<RequestResult<IEnumerable<ViewRequest>>> GetLeadView();
		/// <summary>
		/// Gives one page of tracked mails in TrackingDetails, along with ItemCount and TotalPages
		/// for the whole list; the two numbers choose the page size and which page.
		/// </summary>
		Task<RequestResult<TrackingRequestTemplate>> GetTrackingItems(int itemPerPage, int currentPage);
		Task<RequestResult<NewTaskObject>> CreateTask(NewTaskObject task);
		Task<RequestResult<IEnumerable<UnsubscribeUser>>> GetUnsubscribeList();
		Task<RequestResult<EmailProfile>> SaveEmailProfileInfo(EmailProfile emailProfile);
		Task<RequestResult<EmailProfile>> GetEmailProfileInfo();
	}
}
