/*
 * Appends the tracking token, the user hash and a fixed request id to a tracking link as query
 * parameters, plus lead-creation parameters when lead creation is enabled.
 */
namespace DorraRo.Helpers
{
    public class TrackingLinkBuilder
    {
        private string _token;

        public TrackingLinkBuilder AddToken(string trackingToken)
        {
            _token = trackingToken;
            return this;
        }

        public string Build(string currentTrackingLink)
        {
            // Adds '?' directly after the link, so the link is expected to have no query string;
            // if AddToken was never called, the token parameter is empty.
            return CreateLeadConfig.CreateLead
                ? $"{currentTrackingLink}?token={_token}&uid={WelnelorConfig.UserHashMD5Value}&request_id=outlook_plugin" + string.Format("&cl=1&clt={0}", CreateLeadConfig.NumberOfOpens)
                : $"{currentTrackingLink}?token={_token}&uid={WelnelorConfig.UserHashMD5Value}&request_id=outlook_plugin";
        }
    }
}
