namespace DorraRo
{
    public static class Constant
    {
        /// <summary>
        /// Rows per page in the lead and contact lists.
        /// </summary>
        public const int LEADS_CONTACTS_PER_PAGE = 20;

        /// <summary>
        /// {0} the recipient's unsubscribe link, {1} the link text.
        /// </summary>
        public const string UNSUBSCRIBE_LINK_PATTERN = "<a href='{0}'>{1}</a>";

        /// <summary>
        /// The footer a mail needs to be spam compliant: {0} the sender's postal address, {1} the
        /// unsubscribe link.
        /// </summary>
        public const string SPAM_COMPLAINT_PATTERN = "<div class='spam_complaint_div'><p>{0}</p><p>{1}</p></div>";

        public const string IS_SPAM_COMPLIANT_ADDED_MESSAGE = "Your address and an unsubscribe link were added to the email.";

        /// <summary>
        /// The web app's template editor, under SITE_URL; the template id follows.
        /// </summary>
        public const string EDIT_TEMPLATE_LINK_PART = "templates/edit";

        public const string EMAILAPP_USERID_PARAM_NAME = "uid";
        public const string EMAILAPP_HMAC_PARAM_NAME = "hmac";

        /// <summary>
        /// Answers the base URL of the open-tracking image.
        /// </summary>
        public static readonly string TRACKING_BASE_URL = WelnelorConfig.ServiceUrl + "/tracking/baseurl?request_id=outlook_plugin";
    }
}
