/*
 * Builds request URL templates once, at type initialization, by prefixing
 * WelnelorConfig.ServiceUrl. A later change to ServiceUrl therefore does not reach these strings.
 * Curly-brace tokens such as {UserID}, {Email} or {CurrentPage} must be replaced by plain string
 * substitution, because string.Format would reject named tokens. Most patterns end with the same
 * request_id value that REQUEST_ID holds, but that value is typed into each string. Some fields
 * are readonly, while others are plain public static and can be reassigned at runtime.
 */
namespace DorraRo.WelnelorCore.Web.Constants
{
    /// <summary>
    /// Хранит константы для url - адресов запросов к API
    /// </summary>
    public static class UrlPatterns
    {
        /// <summary>
        /// Captures ServiceUrl's value at type initialization. If it is empty then, this URL stays
        /// without a host for the rest of the process.
        /// </summary>
        public static string LOGIN_URL = WelnelorConfig.ServiceUrl + "/local/login?request_id=outlook_plugin";
        /// <summary>
        /// The URL strings embed this value literally, so reassigning the field does not change
        /// them.
        /// </summary>
        public static string REQUEST_ID = "outlook_plugin";

        /// <summary>
        /// {TemlateId} follows the path segment with no slash. The substituted value must carry its
        /// own leading slash, such as "/42", or be empty, which leaves the bare collection path.
        /// The update-or-delete pattern below has the slash built in.
        /// </summary>
        public static readonly string TEMPLATE_URL_PATTERN = WelnelorConfig.ServiceUrl + "/users/{UserID}/emailtemplates{TemlateId}?request_id=outlook_plugin";
        public static readonly string UPDATE_OR_DELETE_TEMPLATE_URL_PATTERN = WelnelorConfig.ServiceUrl + "/users/{UserID}/emailtemplates/{TemlateId}?request_id=outlook_plugin";
        public static readonly string EVENT_URL = WelnelorConfig.ServiceUrl + "/users/{UserID}/notifications?request_id=outlook_plugin";
        /// <summary>
        /// Not under ServiceUrl. The location goes into a path segment, so spaces or slashes in it
        /// need URL encoding before substitution.
        /// </summary>
        public static readonly string MAP_URL = "https://www.google.com/maps/place/{Location}?request_id=outlook_plugin";
        /// <summary>
        /// The address fills the q query value as given, so characters such as "+" need encoding
        /// first. size=1 asks for a single match.
        /// </summary>
        public static readonly string CONTACT_URL = WelnelorConfig.ServiceUrl + "/users/{UserID}/contacts?q={Email}&size=1&crmOnly=true&request_id=outlook_plugin";
        public static readonly string LEAD_URL = WelnelorConfig.ServiceUrl + "/users/{UserID}/leads?q={Email}&size=1&request_id=outlook_plugin";
        public static readonly string Name_RESOLVER_URL = WelnelorConfig.ServiceUrl + "/users/{UserID}/name?q={Email}&request_id=outlook_plugin";
        public static readonly string TRACKING_TOKEN_URL = WelnelorConfig.ServiceUrl + "/users/{UserID}/trackingcode?request_id=outlook_plugin";
        /// <summary>
        /// Unlike most patterns, this one has no {UserID} segment. Both of its values go into the
        /// query string.
        /// </summary>
        public static readonly string TRACKING_URL = WelnelorConfig.ServiceUrl + "/tracking/email/1.png?token={Token}&uid={userHashMD5Value}&request_id=outlook_plugin";
        public static readonly string UPDATE_EMAIL_INFO = WelnelorConfig.ServiceUrl + "/users/{UserID}/emailtracking/{TrackingCode}?request_id=outlook_plugin";
        public static readonly string START_SYNC = WelnelorConfig.ServiceUrl + "/users/{UserID}/startsync?request_id=outlook_plugin";
        public static readonly string ALl_TRACKING_LIST = WelnelorConfig.ServiceUrl + "/users/{UserID}/emailtracking?request_id=outlook_plugin";
        public static readonly string EMAIL_DETAILS = WelnelorConfig.ServiceUrl + "/users/{UserID}/emailInfosV2?request_id=outlook_plugin";
        /// <summary>
        /// This and the next two patterns share the paging tokens. Example: size 20 and page 2
        /// replace {ItemPerPage} and {CurrentPage}.
        /// </summary>
        public static readonly string ITEM_PER_PAGE =  WelnelorConfig.ServiceUrl + "/users/{UserID}/emailtracking?size={ItemPerPage}&page={CurrentPage}&request_id=outlook_plugin";
        /// <summary>
        /// countergt=0 here and countergt=1 below are the only difference from ITEM_PER_PAGE.
        /// </summary>
        public static readonly string EMAILS_OPENED =  WelnelorConfig.ServiceUrl + "/users/{UserID}/emailtracking?countergt=0&size={ItemPerPage}&page={CurrentPage}&request_id=outlook_plugin";
        public static readonly string EMAILEd_REOPENED =  WelnelorConfig.ServiceUrl + "/users/{UserID}/emailtracking?countergt=1&size={ItemPerPage}&page={CurrentPage}&request_id=outlook_plugin";
        public static readonly string CREATE_LEAD = WelnelorConfig.ServiceUrl + "/users/{UserID}/leads?request_id=outlook_plugin";
        public static readonly string NEW_TASK = WelnelorConfig.ServiceUrl + "/users/{UserID}/tasks?request_id=outlook_plugin";
        public static readonly string TASK_STATUS = WelnelorConfig.ServiceUrl + "/users/{UserID}/taskstatuses?request_id=outlook_plugin";
        public static readonly string EVENT_TYPE = WelnelorConfig.ServiceUrl + "/users/{UserID}/eventtypes?request_id=outlook_plugin";
        public static readonly string LEAD_STATUS = WelnelorConfig.ServiceUrl + "/users/{UserID}/leadstatuses?request_id=outlook_plugin";
        public static readonly string TASK_SUBJECT = WelnelorConfig.ServiceUrl + "/users/{UserID}/tasksubjects?request_id=outlook_plugin";
        public static readonly string CREATE_CONTACT = WelnelorConfig.ServiceUrl + "/users/{UserID}/contacts?request_id=outlook_plugin";
        /// <summary>
        /// The contact and lead pairs below differ only in the id token, {Contactid} or {Leadid},
        /// and in their path segment.
        /// </summary>
        public static readonly string GET_ALL_CONTACT_TRACKING = WelnelorConfig.ServiceUrl + "/users/{UserID}/contacts/{Contactid}/emailTrackingStats?request_id=outlook_plugin";
        public static readonly string GET_ALL_LEAD_TRACKING = WelnelorConfig.ServiceUrl + "/users/{UserID}/leads/{Leadid}/emailTrackingStats?request_id=outlook_plugin";
        public static readonly string GET_ALL_CONTACT_TASK = WelnelorConfig.ServiceUrl + "/users/{UserID}/contacts/{Contactid}/tasks?request_id=outlook_plugin";
        public static readonly string GET_ALL_LEAD_TASK = WelnelorConfig.ServiceUrl + "/users/{UserID}/leads/{Leadid}/tasks?request_id=outlook_plugin";
        public static readonly string GET_ALL_CONTACT_EVENT = WelnelorConfig.ServiceUrl + "/users/{UserID}/contacts/{Contactid}/events?request_id=outlook_plugin";
        public static readonly string GET_ALL_LEAD_EVENT = WelnelorConfig.ServiceUrl + "/users/{UserID}/leads/{Leadid}/events?request_id=outlook_plugin";
        public static readonly string GET_CAPABILITY = WelnelorConfig.ServiceUrl + "/users/{UserID}/capabilities?request_id=outlook_plugin";
        public static readonly string SALESFORCE_LOGIN = WelnelorConfig.ServiceUrl + "/users/{UserID}/sflogin?request_id=outlook_plugin";
        public static readonly string GET_TRACKING_EMAIL_STAT = WelnelorConfig.ServiceUrl + "/users/{UserID}/emailTrackingStats?email={Email}&request_id=outlook_plugin";
        /// <summary>
        /// As with the template pattern, {Contactid} and {Leadid} follow the segment without a
        /// slash, so the inserted value must bring its own separator.
        /// </summary>
        public static readonly string GET_CONTACT_VIEW = WelnelorConfig.ServiceUrl + "/users/{UserID}/views/contact{Contactid}?emailOnly=true&request_id=outlook_plugin";
        public static readonly string GET_LEAD_VIEW = WelnelorConfig.ServiceUrl + "/users/{UserID}/views/lead{Leadid}?emailOnly=true&request_id=outlook_plugin";
        /// <summary>
        /// Unlike the patterns above it, this one has no request_id query value.
        /// </summary>
        public static readonly string GET_OPPORTUNIITIES = WelnelorConfig.ServiceUrl + "/users/{UserID}/opportunities?q={Email}";

        public static readonly string DEVICE_NAME = "outlook";

        /// <summary>
        /// These four are plain static rather than readonly, so any code can reassign them.
        /// </summary>
        public static string GEN_CODE_URL = WelnelorConfig.ServiceUrl + "/reset/gencode?request_id=outlook_plugin";
        public static string VERIFY_CODE = WelnelorConfig.ServiceUrl + "/reset/checkcode?request_id=outlook_plugin";
        public static string SIGN_UP_URL = WelnelorConfig.ServiceUrl + "/local/signup?request_id=outlook_plugin";
        public static string UNSUBSCRIBE_URL = WelnelorConfig.ServiceUrl + "/users/{UserID}/unsubscribes?request_id=outlook_plugin";


        /// <summary>
        /// These two are fixed addresses independent of ServiceUrl. ANALYTIC_URL already ends with
        /// "?", so query text is appended directly.
        /// </summary>
        public static string SITE_URL = "https://app.welnelor.example/";
        public static string ANALYTIC_URL = "https://app.welnelor.example/analytics?";
        /// <summary>
        /// Neither of these has request_id. CAPABILITIES_URL reaches the same path as
        /// GET_CAPABILITY, which does include it.
        /// </summary>
        public static string ADDRESS_URL = WelnelorConfig.ServiceUrl + "/users/{UserID}/emailProfile";
        public static string CAPABILITIES_URL = WelnelorConfig.ServiceUrl + "/users/{UserID}/capabilities";
    }
}
