namespace DorraRo.WelnelorCore.Web.Constants
{
    /// <summary>
    /// Хранит константы для url - адресов запросов к API
    /// </summary>
    public static class UrlPatterns
    {
        public static string LOGIN_URL = "https://api.welnelor.example/local/login?request_id=outlook_plugin";
        public static string REQUEST_ID = "outlook_plugin";

        public static readonly string TEMPLATE_URL_PATTERN = "https://api.welnelor.example/users/{UserID}/emailtemplates{TemlateId}?request_id=outlook_plugin";
        public static readonly string UPDATE_OR_DELETE_TEMPLATE_URL_PATTERN = "https://api.welnelor.example/users/{UserID}/emailtemplates/{TemlateId}?request_id=outlook_plugin";
        public static readonly string EVENT_URL = "https://api.welnelor.example/users/{UserID}/notifications?request_id=outlook_plugin";
        public static readonly string MAP_URL = "https://www.google.com/maps/place/{Location}?request_id=outlook_plugin";
        public static readonly string CONTACT_URL = "https://api.welnelor.example/users/{UserID}/contacts?q={Email}&size=1&crmOnly=true&request_id=outlook_plugin";
        public static readonly string LEAD_URL = "https://api.welnelor.example/users/{UserID}/leads?q={Email}&size=1&request_id=outlook_plugin";
        public static readonly string Name_RESOLVER_URL = "https://api.welnelor.example/users/{UserID}/name?q={Email}&request_id=outlook_plugin";
        public static readonly string TRACKING_TOKEN_URL = "https://api.welnelor.example/users/{UserID}/trackingcode?request_id=outlook_plugin";
        public static readonly string TRACKING_URL = "https://api.welnelor.example/tracking/email/1.png?token={Token}&uid={userHashMD5Value}&request_id=outlook_plugin";
        public static readonly string UPDATE_EMAIL_INFO = "https://api.welnelor.example/users/{UserID}/emailtracking/{TrackingCode}?request_id=outlook_plugin";
        public static readonly string START_SYNC = "https://api.welnelor.example/users/{UserID}/startsync?request_id=outlook_plugin";
        public static readonly string ALl_TRACKING_LIST = "https://api.welnelor.example/users/{UserID}/emailtracking?request_id=outlook_plugin";
        public static readonly string EMAIL_DETAILS = "https://api.welnelor.example/users/{UserID}/emailInfosV2?request_id=outlook_plugin";
        public static readonly string ITEM_PER_PAGE =  "https://api.welnelor.example/users/{UserID}/emailtracking?size={ItemPerPage}&page={CurrentPage}&request_id=outlook_plugin";
        public static readonly string EMAILS_OPENED =  "https://api.welnelor.example/users/{UserID}/emailtracking?countergt=0&size={ItemPerPage}&page={CurrentPage}&request_id=outlook_plugin";
        public static readonly string EMAILEd_REOPENED =  "https://api.welnelor.example/users/{UserID}/emailtracking?countergt=1&size={ItemPerPage}&page={CurrentPage}&request_id=outlook_plugin";
        public static readonly string CREATE_LEAD = "https://api.welnelor.example/users/{UserID}/leads?request_id=outlook_plugin";
        public static readonly string NEW_TASK = "https://api.welnelor.example/users/{UserID}/tasks?request_id=outlook_plugin";
        public static readonly string TASK_STATUS = "https://api.welnelor.example/users/{UserID}/taskstatuses?request_id=outlook_plugin";
        public static readonly string EVENT_TYPE = "https://api.welnelor.example/users/{UserID}/eventtypes?request_id=outlook_plugin";
        public static readonly string LEAD_STATUS = "https://api.welnelor.example/users/{UserID}/leadstatuses?request_id=outlook_plugin";
        public static readonly string TASK_SUBJECT = "https://api.welnelor.example/users/{UserID}/tasksubjects?request_id=outlook_plugin";
        public static readonly string CREATE_CONTACT = "https://api.welnelor.example/users/{UserID}/contacts?request_id=outlook_plugin";
        public static readonly string GET_ALL_CONTACT_TRACKING = "https://api.welnelor.example/users/{UserID}/contacts/{Contactid}/emailTrackingStats?request_id=outlook_plugin";
        public static readonly string GET_ALL_LEAD_TRACKING = "https://api.welnelor.example/users/{UserID}/leads/{Leadid}/emailTrackingStats?request_id=outlook_plugin";
        public static readonly string GET_ALL_CONTACT_TASK = "https://api.welnelor.example/users/{UserID}/contacts/{Contactid}/tasks?request_id=outlook_plugin";
        public static readonly string GET_ALL_LEAD_TASK = "https://api.welnelor.example/users/{UserID}/leads/{Leadid}/tasks?request_id=outlook_plugin";
        public static readonly string GET_ALL_CONTACT_EVENT = "https://api.welnelor.example/users/{UserID}/contacts/{Contactid}/events?request_id=outlook_plugin";
        public static readonly string GET_ALL_LEAD_EVENT = "https://api.welnelor.example/users/{UserID}/leads/{Leadid}/events?request_id=outlook_plugin";
        public static readonly string GET_CAPABILITY = "https://api.welnelor.example/users/{UserID}/capabilities?request_id=outlook_plugin";
        public static readonly string SALESFORCE_LOGIN = "https://api.welnelor.example/users/{UserID}/sflogin?request_id=outlook_plugin";
        public static readonly string GET_TRACKING_EMAIL_STAT = "https://api.welnelor.example/users/{UserID}/emailTrackingStats?email={Email}&request_id=outlook_plugin";
        public static readonly string GET_CONTACT_VIEW = "https://api.welnelor.example/users/{UserID}/views/contact{Contactid}?emailOnly=true&request_id=outlook_plugin";
        public static readonly string GET_LEAD_VIEW = "https://api.welnelor.example/users/{UserID}/views/lead{Leadid}?emailOnly=true&request_id=outlook_plugin";
        public static readonly string GET_OPPORTUNIITIES = "https://api.welnelor.example/users/{UserID}/opportunities?q={Email}";

        public static readonly string DEVICE_NAME = "outlook";

        public static string GEN_CODE_URL = "https://api.welnelor.example/reset/gencode?request_id=outlook_plugin";
        public static string VERIFY_CODE = "https://api.welnelor.example/reset/checkcode?request_id=outlook_plugin";
        public static string SIGN_UP_URL = "https://api.welnelor.example/local/signup?request_id=outlook_plugin";
        public static string UNSUBSCRIBE_URL = "https://api.welnelor.example/users/{UserID}/unsubscribes?request_id=outlook_plugin";


        public static string SITE_URL = "https://app.welnelor.example/";
        public static string ANALYTIC_URL = "https://app.welnelor.example/analytics?";
        public static string ADDRESS_URL = "https://api.welnelor.example/users/{UserID}/emailProfile";
        public static string CAPABILITIES_URL = "https://api.welnelor.example/users/{UserID}/capabilities";
    }
}
