/*
 * Static helpers that call the Welnelor REST service for several jobs: login, signup and password
 * reset, templates, contact and lead lookups, email tracking, tasks, events, scheduled mail, and
 * file upload and download. Each URL is built from WelnelorConfig.ServiceUrl and, for per-user
 * routes, WelnelorConfig.Userid, and nearly all carry a request_id query value. Most requests are
 * signed by the addDefaultHeaders extensions, which hash the stored WelnelorConfig.Token with the
 * current UTC hour. Login, signup and reset instead send credentials in headers and need no token.
 * That token therefore has to be set before any signed call, or GetHMACSHA1 throws
 * EmptyTokenException. Most methods catch failures and turn them into null, false, an empty string
 * or an empty list, while a few async methods let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Reflection;
using System.Threading.Tasks;
using DorraRo.Exceptions;
using DorraRo.Helpers;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Net.Http;
using DorraRo.Models;

namespace DorraRo
{
    /// <summary>
    /// Declared static so it can hold the addDefaultHeaders extension methods; its only mutable
    /// state is the retryCount field.
    /// </summary>
    public static class WelnelorRequest
    {
        /// <summary>
        /// Counts retries across the recursive calls of GetTrackingToken. Being static, it is
        /// shared by every caller of that method. The method sets it back to 0 after a success and
        /// after giving up.
        /// </summary>
        static int retryCount = 0;
        /// <summary>
        /// WebClient has no timeout setting of its own, so this subclass sets one on each
        /// underlying request it creates. The value is in milliseconds: 30000 (30 s) by default,
        /// and 60000 where a caller passes it, as GetTemplates and GetEmailDetailList do.
        /// </summary>
        class WebClientWithTimeout : WebClient
        {
            private int timeout;

            public WebClientWithTimeout(int timeout)
            {
                this.timeout = timeout;
            }

            public WebClientWithTimeout()
            {
                timeout = 30000;
            }

            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                // Runs for each request the client makes, so a client that downloads twice, as
                // GetContacts does, gives each download the full timeout.
                request.Timeout = timeout;
                return request;
            }
        }
        /// <summary>
        /// Posts an empty form with the credentials in headers and returns true only when the JSON
        /// reply has Status "success". userInfo keeps the parsed profile even when the status is
        /// something else, so the caller can read it. A 403 reply is logged as bad credentials. Any
        /// other HTTP error status falls through to the final false without a log entry, while
        /// network-level WebExceptions and other exceptions are logged.
        /// </summary>
        public static bool IsLoginSucess(string username, string password, out UserProfile userInfo)
        {
            userInfo = null;
            WelnelorUtils.LogWriter($"Trying to Login in Welnelor with Username: {username}", MessageSource.Login, MessageType.Information);
            using (var client = new WebClient())
            {
                client.Headers.Add("username", username);
                client.Headers.Add("password", password);
                client.Headers.Add("request_id", "outlook_plugin");
                try
                {
                    // Uses a plain WebClient rather than WebClientWithTimeout, so the request
                    // keeps the HttpWebRequest default timeout of 100 seconds. An empty
                    // NameValueCollection still makes this a POST with an empty form body.
                    byte[] response = client.UploadValues(WelnelorConfig.ServiceUrl + "/local/login?request_id=outlook_plugin", new NameValueCollection());
                    string responseStr = Encoding.UTF8.GetString(response);
                    if (!string.IsNullOrEmpty(responseStr))
                    {
                        userInfo = JsonConvert.DeserializeObject<UserProfile>(responseStr);
                        if (userInfo.Status == "success")
                        {
                            WelnelorUtils.LogWriter($"Login success in Welnelor with Username: {username}", MessageSource.Login, MessageType.Information);
                            return true;
                        }

                    }
                }
                catch (WebException exp)
                {
                    // ProtocolError means the server answered with a non-success status. Only
                    // Forbidden is singled out here.
                    if (exp.Status == WebExceptionStatus.ProtocolError && exp.Response != null)
                    {
                        var response = exp.Response as HttpWebResponse;
                        if (response.StatusCode == HttpStatusCode.Forbidden)
                        {
                            WelnelorUtils.LogWriter("Failed to Authenticate with given Username and Password", MessageSource.Login, MessageType.Error, exp.Message);
                            return false;
                        }
                    }
                    else
                    {
                        WelnelorUtils.LogWriter("Unable to Login in Welnelor", MessageSource.Login, exp);
                        return false;
                    }
                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"Failed to Login in Welnelor with Username: {username}", MessageSource.Login, exp);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Signs every addDefaultHeaders request. The message is the stored token followed by the
        /// UTC time formatted to the hour (yyyyMMddHH, ten digits), and it is keyed with the API
        /// key. At 14:05 and at 14:59 UTC the result is the same; at 15:00 it changes. So values
        /// computed on either side of an hour boundary differ. The result is 20 bytes written as 40
        /// lowercase hex characters.
        /// </summary>
        public static string GetHMACSHA1()
        {
            DateTime dt = DateTime.Now.ToUniversalTime();
            string timestamp = dt.ToString("yyyyMMddHH");
            string key = "YOUR_API_KEY";
            string token = WelnelorConfig.Token;
            // Runs before any hashing, so every signed call fails with EmptyTokenException until a
            // token has been stored.
            if (string.IsNullOrEmpty(token))
                throw new EmptyTokenException("Token is null");
            string message = token + timestamp;

            // Encoding.ASCII turns any non-ASCII character into '?', so such characters in the key
            // or token hash as '?'.
            byte[] keyBytes = Encoding.ASCII.GetBytes(key);
            using (HMACSHA1 hmac = new HMACSHA1(keyBytes))
            {
                byte[] messageBytes = Encoding.ASCII.GetBytes(message);
                byte[] hashbytes = hmac.ComputeHash(messageBytes);
                // Appends each byte as two lowercase hex digits, for example 0x0A as "0a", with no
                // separators.
                return hashbytes.Aggregate("", (s, e) => s + $"{e:x2}", s => s);

            }
        }
        /// <summary>
        /// Uses the same hourly HMAC scheme as GetHMACSHA1, but the signup key is both the HMAC key
        /// and the message prefix. It therefore needs no stored token, which lets RegisterNewUser,
        /// its only caller, sign a request before any login.
        /// </summary>
        private static string GetTokenForHMAC()
        {
            DateTime dt = DateTime.Now.ToUniversalTime();
            string timestamp = dt.ToString("yyyyMMddHH");
            string key = "YOUR_SIGNUP_KEY";
            string message = key + timestamp;

            byte[] keyBytes = Encoding.ASCII.GetBytes(key);
            using (HMACSHA1 hmac = new HMACSHA1(keyBytes))
            {
                byte[] messageBytes = Encoding.ASCII.GetBytes(message);
                byte[] hashbytes = hmac.ComputeHash(messageBytes);
                return hashbytes.Aggregate("", (s, e) => s + $"{e:x2}", s => s);

            }
        }

        /// <summary>
        /// Probes the template endpoint only to learn whether the account works. Any successful
        /// download returns true with an empty message. addDefaultHeaders runs before the try, so a
        /// missing token reaches the caller as EmptyTokenException instead of returning false.
        /// </summary>
        public static bool GetAccountStatus(out string messsage)
        {
            messsage = string.Empty;
            using (var client = new WebClient())
            {
                var url = $"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/emailtemplates?request_id=outlook_plugin";
                client.addDefaultHeaders();
                try
                {
                   // The body is discarded; only whether the request succeeds matters.
                   var response = client.DownloadString(url);
                    messsage = string.Empty;
                    return true;
                }
                catch(WebException exp)
                {
                    // Timeouts and DNS failures leave exp.Response null, so the null-conditional
                    // chain yields no values and the message stays empty.
                    var headers = exp.Response?.Headers;
                    var values = headers?.GetValues("X-SubStatus");
                    // Only the first X-SubStatus value is read. EXPIRED and LOCKED get specific
                    // texts, and any other value gets the generic support text.
                    if (values != null && values.Length > 0)
                    {
                        string status = values[0];
                        if (status == "EXPIRED")
                             messsage = "Your password has expired,reset your password";
                        else if (status == "LOCKED")
                             messsage = "Your password has LOCKED,reset your password";
                        else
                            messsage = "Contact on Welnelor Support";

                    }

                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"Unable to check Account status", MessageSource.Template, exp);
                }
            }
            return false;
        }

        /// <summary>
        /// Does the download synchronously on the calling thread and wraps the result with
        /// Task.FromResult, so awaiting it frees no thread. It sends the same request as
        /// ResolvedName and returns an empty string when the request fails.
        /// </summary>
        public  static Task<string> ResolvName(string emailAddress)
        {
            string result =string.Empty;
            using (var client = new WebClientWithTimeout() )
            {
                var url = $"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/name?q={emailAddress}&request_id=outlook_plugin";
                // Outside the try, so a missing token throws instead of producing an empty result.
                client.addDefaultHeaders();

                try
                {
                    result = client.DownloadString(url);
                }
                catch(WebException exp)
                {
                    WelnelorUtils.LogWriter($"Failed to ResolvedName due to : {exp.Message}", MessageSource.Template, exp);
                }
                catch(Exception exp)
                {
                    WelnelorUtils.LogWriter($"An ecception occured during to ResolvedName(): {exp.Message}" , MessageSource.Template, exp);
                }

            }
            return Task.FromResult<string>(result);
        }

        /// <summary>
        /// Blocking twin of ResolvName: same URL, headers and 30-second timeout, with an empty
        /// string on any caught failure.
        /// </summary>
        public static string ResolvedName(string emailAddress)
        {
            string result = string.Empty;
            using (var client = new WebClientWithTimeout())
            {
                var url = $"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/name?q={emailAddress}&request_id=outlook_plugin";
                client.addDefaultHeaders();

                try
                {
                    result = client.DownloadString(url);
                }
                catch (WebException exp)
                {
                    WelnelorUtils.LogWriter($"Failed to ResolvedName due to : {exp.Message}", MessageSource.Template, exp);
                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"An ecception occured during to ResolvedName(): {exp.Message}", MessageSource.Template, exp);
                }

            }
            return result;
        }

        /// <summary>
        /// The token is computed before the client exists, so a missing token throws
        /// EmptyTokenException to the caller. Headers are added by hand rather than through
        /// addDefaultHeaders, so no version or build headers are sent. Any caught failure,
        /// including bad JSON, returns null, which callers can tell apart from an empty template
        /// list.
        /// </summary>
        public static List<Template> GetTemplates()
        {

            var token = GetHMACSHA1();

            using (var client = new WebClientWithTimeout(60000))
            {
               
                var url = $"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/emailtemplates?request_id=outlook_plugin";
                client.Headers.Add("X-Vxy-Key", token);
                client.Headers.Add("X-Vxy-Device", "outlook");
                // The single-string overload parses "Name: value" into a header name and value.
                client.Headers.Add("Content-Type: text/html; charset=utf-8"); 

                try
                {

                    string result = client.DownloadString(url);
                    // A JSON body of null also deserializes to null.
                    return JsonConvert.DeserializeObject<List<Template>>(result);

                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"Failed to get Templates", MessageSource.Template, exp);
                }

                return null;
            }
        }

        /// <summary>
        /// Posts the new user as JSON, signed with the signup-key HMAC. GetRequestStream opens the
        /// connection before the try, so a failure to connect propagates out of the method. Once
        /// the request is sent, a reply whose Status is not "success" returns false with the parsed
        /// profile in userInfo, and a caught exception returns false with userInfo null.
        /// </summary>
        public static bool RegisterNewUser(string fullname, string email, string password, out UserProfile userInfo)
        {
            var token = GetTokenForHMAC();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(WelnelorConfig.ServiceUrl + "/local/signup?request_id=outlook_plugin");

            request.ContentType = " application/json";
            request.Method = "POST";
            // The "name:value" string form of WebHeaderCollection.Add splits at the first colon.
            request.Headers.Add(string.Format("token:{0}", token));
            request.Headers.Add(string.Format("X-Vxy-Device:{0}", "outlook"));

            var newUser = new NewUser();
            newUser.name = fullname;
            newUser.Email = email;
            newUser.Password = password;
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {


                string json = JsonConvert.SerializeObject(newUser);

                streamWriter.Write(json);
                streamWriter.Flush();
                // HttpWebRequest sends the body only once the request stream is closed, so this
                // Close has to come before GetResponse. The later Dispose from the using block is
                // then a no-op.
                streamWriter.Close();
                try
                {
                    var httpResponse = (HttpWebResponse)request.GetResponse();

                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        userInfo = JsonConvert.DeserializeObject<UserProfile>(result);
                        if (userInfo.Status == "success")
                        {
                            // Logs the same success text as a login, using the username the
                            // service returned.
                            WelnelorUtils.LogWriter($"Login success in Welnelor with Username: {userInfo.Username}", MessageSource.Login, MessageType.Information);
                            return true;
                        }

                    }
                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"Unable to Create New User with email: {email}", MessageSource.Login, exp);
                    userInfo = null;
                    return false;
                }

            }
            return false;
        }

        /// <summary>
        /// Asks the service to generate a reset code for the address sent in the username header.
        /// It returns true only on a "success" status. WebExceptions are logged, while any other
        /// exception, such as unparsable JSON, is swallowed without a log entry and yields false.
        /// </summary>
        public static bool GenerateNewCode(string emailAddress)
        {
            using (var client = new WebClientWithTimeout())
            {
                client.Headers.Add("username", emailAddress);
                try
                {
                    byte[] response = client.UploadValues(WelnelorConfig.ServiceUrl + "/reset/gencode?request_id=outlook_plugin", new NameValueCollection());
                    string responseStr = Encoding.UTF8.GetString(response);
                    var userInfo = JsonConvert.DeserializeObject<UserProfile>(responseStr);
                    if (userInfo.Status == "success")
                    {

                        return true;
                    }
                }
                catch (WebException exp) {
                    WelnelorUtils.LogWriter($"Failed to GenerateNewCode due to : {exp.Message}", MessageSource.Template, exp);
                }
                catch (Exception)
                {
                    
                }

            }

            return false;
        }


        /// <summary>
        /// Sends the address, the reset code and the new password as headers. It returns true on a
        /// "success" status. userProfile holds whatever profile was parsed, even when the status
        /// differs. Failures other than WebException are swallowed silently.
        /// </summary>
        public static bool VerifyUserCode(string emailAddress, string code, string password, out UserProfile userProfile)
        {
            userProfile = null;
            using (var client = new WebClientWithTimeout())
            {
                client.Headers.Add("username", emailAddress);
                client.Headers.Add("code", code);
                client.Headers.Add("password", password);

                try
                {
                    byte[] response = client.UploadValues(WelnelorConfig.ServiceUrl + "/reset/checkcode?request_id=outlook_plugin", new NameValueCollection());
                    string responseStr = Encoding.UTF8.GetString(response);
                     userProfile = JsonConvert.DeserializeObject<UserProfile>(responseStr);
                    if (userProfile.Status == "success")
                    {
                        return true;
                    }

                }
                catch (WebException exp)
                {
                    WelnelorUtils.LogWriter($"Failed to Verify user code due to : {exp.Message}", MessageSource.Template, exp);
                }
                catch (Exception)
                {

                }

            }
            return false;
        }

        /// <summary>
        /// Makes up to four attempts when retryCount starts at 0, with no delay between them. Trace
        /// of repeated failures: the counter goes 0 to 1, 1 to 2 and 2 to 3, each step recursing;
        /// at 3 the method logs, resets to 0 and returns an empty string, which travels back up
        /// through every frame. Each recursion opens its own client while the outer client stays
        /// alive until the inner call returns.
        /// </summary>
        public static string GetTrackingToken()
        {
            WelnelorUtils.LogWriter("Tryening to get tracking Token", MessageSource.Detail, MessageType.Information);
            try
            {

                using (var client = new WebClientWithTimeout())
                {


                    try
                    {
                        // Sits inside the inner try, so a missing token also triggers the retries:
                        // four EmptyTokenExceptions, then an empty string.
                        client.addDefaultHeaders();

                        string result = client.DownloadString($"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/trackingcode?request_id=outlook_plugin");

                        // Resetting on success gives the next call the full retry budget again.
                        retryCount = 0;
                        return result;

                    }
                    catch (Exception exp)
                    {
                        // The counter is reset after the last failure, so the next call retries too.
                        if (retryCount < 3)
                        {
                            // The logged attempt number is the value before the increment, so the
                            // first retry logs 0.
                            WelnelorUtils.LogWriter($"Trying to Get Tracking token in Attempt: {retryCount}", MessageSource.Detail, exp);
                            retryCount++;
                            return GetTrackingToken();
                        }


                        WelnelorUtils.LogWriter($"Failed to get Tracking Token 1", MessageSource.Detail, exp);
                        retryCount = 0;
                    }
                }
            }
            catch (Exception exp)
            {
                WelnelorUtils.LogWriter("GetTrackingToken() ", MessageSource.BulkEmail, exp);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the account's tracking records, or null on any caught failure. addDefaultHeaders
        /// sits outside the try, so a missing token throws to the caller.
        /// </summary>
        public static List<TrackingDetail> GetAllEmailTrackingStatusbyAccount()
        {

            using (var client = new WebClientWithTimeout())
            {

                client.addDefaultHeaders();
                try
                {
                    string url = $"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/emailtracking?request_id=outlook_plugin";
                    string allTrackingResponse = client.DownloadString(url);
                    return JsonConvert.DeserializeObject<List<TrackingDetail>>(allTrackingResponse);
                }
                catch (Exception exp)
                {
                    
                    WelnelorUtils.LogWriter($"Failed to get Tracking Token 3", MessageSource.Detail, MessageType.Error, exp.Message);
                }

            }
            return null;

        }

        /// <summary>
        /// PUTs the email info as JSON to the tracking record named by trackingCode. Everything,
        /// including a missing token, happens inside the try, so failures are only logged and the
        /// caller gets no signal of success or failure.
        /// </summary>
        public static void UpdateEmailInfo(EmailInfo emailInfo, string trackingCode)
        {
            try
            {
                string url = string.Empty;
               
                    url = $"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/emailtracking/{trackingCode}?request_id=outlook_plugin";                
              
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = " application/json";
                request.Method = "PUT";
                request.addDefaultHeaders();

                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    string json = JsonConvert.SerializeObject(emailInfo);

                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();

                    var httpResponse = (HttpWebResponse)request.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        // The reply body is read but not used.
                        string result = streamReader.ReadToEnd();
                    }

                }
            }
            catch (Exception exp)
            {
                WelnelorUtils.LogWriter("Failed to update value due to " + exp.Message , MessageSource.Tracking,exp);
            }

        }
        /// <summary>
        /// Posts an empty body to the startsync route and ignores the reply. Every exception,
        /// including a missing token, is swallowed without logging.
        /// </summary>
        public static void StartSync()
        {
            using (var client = new WebClientWithTimeout())
            {

                try
                {
                    client.addDefaultHeaders();
                    string sync = client.UploadString(new Uri(WelnelorConfig.ServiceUrl + "/users/" + WelnelorConfig.Userid + "/startsync?request_id=outlook_plugin"), "POST", "");
                }
                catch (Exception)
                {


                }

            }

        }

        //this method is for Getting all the email detail Fro contact and leads
        public static List<EmailDetailInfo> GetEmailDetailList(string textEmail, string fullName)
        {
            // Posts plain text made of the name directly followed by the address in angle
            // brackets: name N and address A give "N<A>", with no space between them. It uses a
            // 60-second timeout. Caught failures return an empty list rather than null, and only
            // WebExceptions are logged.
            using (var client = new WebClientWithTimeout(60000))
            {

                try
                {
                    client.addDefaultHeaders();
                    string response = client.UploadString(new Uri(WelnelorConfig.ServiceUrl + "/users/" + WelnelorConfig.Userid + "/emailInfosV2?request_id=outlook_plugin"), "POST", $"{fullName}<{textEmail}>");

                    return JsonConvert.DeserializeObject<List<EmailDetailInfo>>(response);

                }
                catch (WebException exp)
                {
                    WelnelorUtils.LogWriter($"Failed to get email detail list due to : {exp.Message}", MessageSource.Template, MessageType.Error);
                }
                catch(Exception)
                {

                }
                return new List<EmailDetailInfo>();

            }

        }

        /// <summary>
        /// Sends DELETE to the caller's absolute URL and ignores the reply. All exceptions,
        /// including a missing token, are swallowed silently.
        /// </summary>
        public static void DeleteItem(string url)
        {
            try
            {
                using (var client = new WebClientWithTimeout())
                {
                    client.addDefaultHeaders();

                  
                    // This UploadValues overload uses the given verb, so the empty form goes out
                    // as the body of a DELETE.
                    byte[] result = client.UploadValues($"{url}", "DELETE", new NameValueCollection());

                   

                }
            }
            catch (Exception)
            {


            }


        }
        //this method is for Getting Tacking item from Server
        public static List<TrackingDetail> GetItemPerPage(string url, out int totalPage, out int itemCount)
        {
            // Zeroing the out values first means any failure leaves 0 pages and 0 items next to
            // the empty list.
            totalPage = 0;
            itemCount = 0;
            try
            {


                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Sixty seconds here, against the 100-second HttpWebRequest default used by the
                // other request-based readers below.
                request.Timeout = 60000;
                request.ContentType = " application/json";
                request.Method = "GET";
                request.addDefaultHeaders();

                var httpResponse = (HttpWebResponse)request.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var headers = httpResponse.Headers;
                    // GetValues returns null when a header is missing, and the resulting exception
                    // lands in the catch. Because the count is read first, a reply with
                    // X-Total-Count 42 but no X-Total-Pages leaves itemCount 42 and totalPage 0,
                    // and returns an empty list.
                    itemCount = int.Parse(headers.GetValues("X-Total-Count")[0]);
                    totalPage = int.Parse(headers.GetValues("X-Total-Pages")[0]);
                    string result = streamReader.ReadToEnd();
                    return JsonConvert.DeserializeObject<List<TrackingDetail>>(result);

                }

            }
            catch (Exception exp)
            {
                WelnelorUtils.LogWriter("Failed to update value due to " + exp.Message, MessageSource.Tracking, exp);
            }

            return new List<TrackingDetail>();

        }

        /// <summary>
        /// Looks up a contact in two steps: a search limited to one result and to CRM records, then
        /// a GET of the first link in the first hit, which is parsed as the full contact. It
        /// returns null when nothing is found or when any step fails. An empty links array throws,
        /// is logged by the general catch, and also yields null.
        /// </summary>
        public static DetailContact GetContacts(string email)
        {
            using (var client = new WebClientWithTimeout())
            {
                try
                {

                    WelnelorUtils.LogWriter($"Searching Contact associated with Email : {email}", MessageSource.Contact, MessageType.Information);
                    WelnelorUtils.LogWriter($"Searching quey is contacts?q= {email}", MessageSource.Lead, MessageType.Information);
                    string query = $"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/contacts?q={email}&size=1&crmOnly=true&request_id=outlook_plugin";
                    client.addDefaultHeaders();

                    string result = client.DownloadString(query);
                    var responseObject = JsonConvert.DeserializeObject<List<ContactRequest>>(result);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        // The same client is reused, so the second request carries the same
                        // headers, including the HMAC computed before the search.
                        string response = client.DownloadString(responseObject[0].links[0].href);
                        WelnelorUtils.LogWriter($"Found  {responseObject.Count} Contacts associated with Email : {email}", MessageSource.Contact, MessageType.Information);
                        return JsonConvert.DeserializeObject<DetailContact>(response);
                    }
                    WelnelorUtils.LogWriter($"Found  {0} Contacts associated with Email : {email}", MessageSource.Contact, MessageType.Information);
                    return null;
                }
                catch (WebException exp)
                {
                    WelnelorUtils.LogWriter($"Failed to get contacts due to : {exp.Message}", MessageSource.Template, exp);
                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"Failed to get Contact associated with Email : {email}", MessageSource.Contact, exp);

                }
            }
            return null;
        }

        /// <summary>
        /// Same two-step lookup as GetContacts but over leads, without the crmOnly filter. A single
        /// catch logs every failure and returns null.
        /// </summary>
        public static LeadDetail GetLeads(string email)
        {
            using (var client = new WebClientWithTimeout())
            {
                try
                {

                    WelnelorUtils.LogWriter($"Searching Leads associated with Email : {email}", MessageSource.Lead, MessageType.Information);
                    WelnelorUtils.LogWriter($"Searching quey is leads?q= {email}", MessageSource.Lead, MessageType.Information);
                    string query = $"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/leads?q={email}&size=1&request_id=outlook_plugin";
                    client.addDefaultHeaders();

                    string result = client.DownloadString(query);
                    var responseObject = JsonConvert.DeserializeObject<List<LeadRequest>>(result);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        string response = client.DownloadString(responseObject[0].links[0].href);
                        WelnelorUtils.LogWriter($"Found  {responseObject.Count} Leads associated with Email : {email}", MessageSource.Lead, MessageType.Information);
                        return JsonConvert.DeserializeObject<LeadDetail>(response);
                    }
                    WelnelorUtils.LogWriter($"Found  {0} Leads associated with Email : {email}", MessageSource.Lead, MessageType.Information);
                    return null;
                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"Failed to get Lead associated with Email : {email}", MessageSource.Lead, exp);

                }
            }
            return null;
        }
        /// <summary>
        /// The error text comes from the first ErrorMessage response header, not from the body. The
        /// result is null when there is no response or no such header.
        /// </summary>
        private static string GetErrorMessage(WebException ex)
        {
            if (ex.Response == null)
                return null;

            using (var stream = ex.Response.GetResponseStream())
            using (var reader = new StreamReader(stream))
            {
                var error = reader.ReadToEnd();

                var headers = ex.Response.Headers;
                var values = headers.GetValues("ErrorMessage");
                if (values != null && values.Length > 0)
                 return values[0];
            }

            return null;
        }

        /// <summary>
        /// Wraps the task in a one-item list, posts it as a JSON array, and returns the first item
        /// of the array the service sends back. The request stream opens before the try, so a
        /// failure to connect propagates. A WebException is logged and returns null with an empty
        /// message. Only other exceptions fill in the message.
        /// </summary>
        public static NewTaskObject CreateTask(NewTaskObject taskObj, out string message)
        {
            message = string.Empty;
            List<NewTaskObject> newTask = new List<NewTaskObject>();
            newTask.Add(taskObj);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/tasks?request_id=outlook_plugin");
            request.Timeout = 30000;

            request.ContentType = " application/json";
            request.Method = "POST";
            request.addDefaultHeaders();
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {



                // A missing token throws from addDefaultHeaders above, outside the try.
                string json = JsonConvert.SerializeObject(newTask);

                streamWriter.Write(json);
                streamWriter.Flush();
                streamWriter.Close();
                try
                {
                    var httpResponse = (HttpWebResponse)request.GetResponse();

                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        // An empty array or a null reply falls through to the final return of
                        // null, leaving the message empty.
                        var deserializedObj = JsonConvert.DeserializeObject<List<NewTaskObject>>(result);
                        if (deserializedObj != null && deserializedObj.Count > 0)
                        {
                            return deserializedObj[0];
                        }


                    }
                }
                catch(WebException exp)
                {
                    WelnelorUtils.LogWriter($"Failed to create task object due to : {exp.Message}", MessageSource.Template, exp);                   
                    return null;
                }
                catch (Exception exp)
                {
                   
                    WelnelorUtils.LogWriter($"Unable to Create New Task : {taskObj.Subject}", MessageSource.Lead, exp);
                    message = $"Unable to Create New Task : {taskObj.Subject} due to {exp.Message}";
                    return null;
                }

            }
            return null;
        }

        /// <summary>
        /// DownloadString runs before the try, so network errors reach the caller. Inside the try,
        /// only JSON parsing can fail; it is logged under the generic catch and returns null.
        /// </summary>
        public static LeadDetail GetLeadDetailInfo(string url)
        {
            using (var client = new WebClientWithTimeout())
            {

                client.addDefaultHeaders();
                string result = client.DownloadString(url);
                try
                {

                    var responseObject = JsonConvert.DeserializeObject<LeadDetail>(result);
                    WelnelorUtils.LogWriter("Getting  Detail of lead", MessageSource.Detail, MessageType.Information);
                    return responseObject;


                }

                catch (WebException exp)
                {
                    WelnelorUtils.LogWriter($"Failed to get lead detail info due to : {exp.Message}", MessageSource.Template, MessageType.Error);                   
                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"Failed to get detail of lead", MessageSource.Detail, exp);

                }
            }
            return null;
        }

        /// <summary>
        /// The first GetHMACSHA1 call throws EmptyTokenException before any request is made when no
        /// token is stored. Otherwise the method returns the raw body, or null after logging a
        /// caught failure.
        /// </summary>
        public static string GetWelnelorTaskStatus(string url)
        {
            var token = GetHMACSHA1();
            using (var client = new WebClientWithTimeout())
            {

                client.addDefaultHeaders();
                

                try
                {
                    return client.DownloadString(url);
                }
                catch (WebException exp)
                {
                    WelnelorUtils.LogWriter($"Failed to get welnelor task status due to : {exp.Message}", MessageSource.Template, exp);
                }
                catch ( Exception exp)
                {
                    WelnelorUtils.LogWriter($"Failed to get Tracking Token 4", MessageSource.Detail, exp);

                }
            }
            return null;
        }

        /// <summary>
        /// Plain signed GET returning the raw body, or null on a caught failure. The headers are
        /// added outside the try, so a missing token throws to the caller.
        /// </summary>
        public static string PerformGetOperation(string url)
        {
            

            using (var client = new WebClientWithTimeout())
            {
                client.addDefaultHeaders();

                try
                {
                    return client.DownloadString(url);


                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"Failed perform Operation", MessageSource.Detail, exp);

                }
            }
            return null;
        }

        /// <summary>
        /// Signed GET parsed as TrackingStat. Any caught failure is logged, passing an extra false
        /// flag to the logger, and returns null.
        /// </summary>
        public static TrackingStat GetTrackingStatistics(string url)
        {
            using (WebClientWithTimeout client = new WebClientWithTimeout())
            {

                client.addDefaultHeaders();
                try
                {
                    string result = client.DownloadString(url);
                    return JsonConvert.DeserializeObject<TrackingStat>(result);

                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter("Failed to get Tracking detail", MessageSource.Detail, exp, false);
                }
            }

            return null;
        }

        /// <summary>
        /// Posts the event and reads the reply back as a single object. The request stream opens
        /// before the try, so a failure to connect propagates. A WebException sets the message from
        /// the ErrorMessage header, which may be null, and nothing is logged.
        /// </summary>
        internal static NewEventObject CreateEventItem(NewEventObject eventobj, out string message)
        {
            message = string.Empty;          

            List<NewEventObject> newEvent = new List<NewEventObject>();
            newEvent.Add(eventobj);
           
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/notifications?request_id=outlook_plugin");

            

            request.ContentType = " application/json";
            request.Method = "POST";
            request.addDefaultHeaders();

            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
           
                // The body is the single event object, and the reply is parsed as one object too.
                string json = JsonConvert.SerializeObject(eventobj);

                streamWriter.Write(json);
                streamWriter.Flush();
                streamWriter.Close();
                try
                {
                    var httpResponse = (HttpWebResponse)request.GetResponse();

                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        var deserializedObj = JsonConvert.DeserializeObject<NewEventObject>(result);
                        if (deserializedObj != null)
                        {
                            return deserializedObj;
                        }


                    }
                }
                catch(WebException exp)
                {
                    message = GetErrorMessage(exp);
                    return null;
                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"Unable to Create New Event : {eventobj.Subject}", MessageSource.Lead, exp);
                    message = $"Unable to Create New Event : {eventobj.Subject} due to {exp.Message}";
                    return null;
                }

            }
            return null;
        }

        /// <summary>
        /// Generic version of GetItemPerPage. No Method is set, so HttpWebRequest uses GET, and the
        /// default 100-second timeout applies. Headers are added inside the try, so a missing token
        /// yields an empty list with 0 pages and 0 items instead of an exception. The same header
        /// rules apply: missing paging headers throw into the catch.
        /// </summary>
        public static List<T> GetObjectList<T>(string url, out int totalPage, out int itemCount)
        {
            totalPage = 0;
            itemCount = 0;
            try
            {

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = " application/json";
                request.addDefaultHeaders();

                var httpResponse = (HttpWebResponse)request.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var headers = httpResponse.Headers;
                    itemCount = int.Parse(headers.GetValues("X-Total-Count")[0]);
                    totalPage = int.Parse(headers.GetValues("X-Total-Pages")[0]);
                    string result = streamReader.ReadToEnd();
                    return JsonConvert.DeserializeObject<List<T>>(result);

                }

            }
            catch (Exception exp)
            {
                WelnelorUtils.LogWriter("Failed to update value due to " + exp.Message, MessageSource.Tracking, exp);
            }

            return new List<T>();
        }

        /// <summary>
        /// The opening GetHMACSHA1 call is outside the try, so a missing token throws to the
        /// caller. After that, every failure is swallowed silently and returns an empty list.
        /// Paging headers are not read.
        /// </summary>
        public static List<T> GetObjectList<T>(string url)
        {
            var token = GetHMACSHA1();
            try
            {

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
               
                request.ContentType = " application/json";
                request.Method = "GET";
                request.addDefaultHeaders();

                var httpResponse = (HttpWebResponse)request.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string result = streamReader.ReadToEnd();
                    return JsonConvert.DeserializeObject<List<T>>(result);
                }

            }
            catch (Exception)
            {
               
            }

            return new List<T>();
        }

        /// <summary>
        /// Signed GET of a ViewRequest list. Any caught failure is logged and returns an empty
        /// list.
        /// </summary>
        public static List<ViewRequest> GetContactOrLeadView(string url)
        {
            try
            {

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
           
                request.ContentType = " application/json";
                request.Method = "GET";
                request.addDefaultHeaders();

                var httpResponse = (HttpWebResponse)request.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string result = streamReader.ReadToEnd();
                    return JsonConvert.DeserializeObject<List<ViewRequest>>(result);
                }

            }
            catch (Exception exp)
            {
                WelnelorUtils.LogWriter($"Failed to GetContactOrLeadView", MessageSource.Tracking, exp, false);
            }

            return new List<ViewRequest>();
        }

        /// <summary>
        /// Posts the email as JSON to the caller's URL and returns the raw reply body. ReadToEnd
        /// gives an empty string for an empty body, so a completed request returns "" rather than
        /// null. A WebException sets the message from the ErrorMessage header. The request stream
        /// opens before the try, so a failure to connect propagates.
        /// </summary>
        public static string ScheduleEmail(string url, ScheduleEmailModel email, out string message)
        {
            message = string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

          

            request.ContentType = " application/json";
            request.Method = "POST";
            request.addDefaultHeaders();
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {             

                string json = JsonConvert.SerializeObject(email);

                streamWriter.Write(json);
                streamWriter.Flush();
                streamWriter.Close();
                try
                {
                    var httpResponse = (HttpWebResponse)request.GetResponse();

                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        if (result != null)
                        {
                            return result;
                        }


                    }
                }
                catch(WebException exp)
                {
                    message = GetErrorMessage(exp);
                    return null;
                }
                catch (Exception exp)
                {
                    WelnelorUtils.LogWriter($"Unable to Send Schedule Email: {email.subject}", MessageSource.Lead, exp);
                    message = $"Unable to Send Schedule Email : {email.subject} due to {exp.Message}";
                    return null;
                }

            }
            return null;
        }
      
        public static string GetEmaillAppUrlParams()
        {
            // Builds two name=value pairs joined by "&": the encrypted user id and the encrypted
            // current HMAC. The HMAC part changes each UTC hour, and it throws when no token is
            // stored.
            return Constant.EMAILAPP_USERID_PARAM_NAME + "=" +EncryptionUtils.Encrypt(WelnelorConfig.Userid) + "&" +
                Constant.EMAILAPP_HMAC_PARAM_NAME + "=" + EncryptionUtils.Encrypt(GetHMACSHA1());
        }

        /// <summary>
        /// Asks the service for the add-in's current version. Failures reach the caller.
        /// </summary>
        public static async Task<string> GetActualPlaginVersionAsync()
        {
            using (var client = new HttpClient())
            {
                // Sent without auth headers. Trim strips surrounding whitespace, such as a
                // trailing newline, from the returned version text.
                return (await client.GetStringAsync($"{WelnelorConfig.ServiceUrl}/outlook/version?request_id=outlook_plugin")).Trim();
            }
        }

       

        /// <summary>
        /// Reads a base URL from a fixed address without auth headers, and returns an empty string
        /// after logging any failure.
        /// </summary>
        public static string GetTrackingBaseUrl()
        {
            try
            {
                using (var client = new WebClientWithTimeout())
                {
                    return client.DownloadString(new Uri(Constant.TRACKING_BASE_URL));
                }
            }
            catch (Exception exp)
            {
                WelnelorUtils.LogWriter($"Failed to get tracking base url ", MessageSource.Tracking, exp);
            }
            return string.Empty;

        }

        /// <summary>
        /// Uploads a file as multipart form data in a part named "file" and parses the reply as an
        /// Attachment. Exceptions reach the caller. Uri.EscapeUriString escapes the name, so "a
        /// b.pdf" is sent as "a%20b.pdf". The file stream is opened before the try and is released
        /// when formContent is disposed, because disposing multipart content disposes its parts and
        /// StreamContent disposes its stream.
        /// </summary>
        public static async Task<DorraRo.Models.Attachment> UploadFiles(string fileName, string url, string filePath)
        {
            string encodedFileName = Uri.EscapeUriString(fileName);
            using (var formContent = new MultipartFormDataContent())
            {
                formContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data")
                {
                    Name = "file",
                    FileName = encodedFileName
                };

                // Only the media type is replaced; the boundary parameter created with the
                // multipart content stays in the header.
                formContent.Headers.ContentType.MediaType = "multipart/form-data";

                var fileStream = File.OpenRead(filePath);
                formContent.Add(new StreamContent(fileStream), "file", encodedFileName);

                using (var client = new HttpClient())
                {
                    client.addDefaultHeaders();
                    try
                    {
                        var response = await client.PostAsync(url, formContent);

                        var responseString = await response.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<DorraRo.Models.Attachment>(responseString);
                    }
                    catch (Exception exp) { throw exp; }
                }
                   
            }
        }

        /// <summary>
        /// Returns the body as Base64; an error status throws, and exceptions propagate.
        /// </summary>
        public static async Task<FileModel> FileDownload(string url, string fileName)
        {
            using (var client = new HttpClient())
            {
                client.addDefaultHeaders();
                var response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();
                // The whole body is buffered in memory, and Base64 grows it by a third: a
                // 3,000,000-byte file becomes 4,000,000 characters.
                var responseContent = await response.Content.ReadAsByteArrayAsync();

                return new FileModel()
                {
                    FileName = fileName,
                    Base64Content = Convert.ToBase64String(responseContent)
                };
            }
        }

        public static void addDefaultHeaders(this WebClient webClient)
        {
            var token = GetHMACSHA1();
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty);            
           
            webClient.Headers.Add($"X-Vxy-Key:{token}");
            webClient.Headers.Add("X-Vxy-Device:outlook");
            webClient.Headers.Add($"X-Vxy-Outlook-Plugin-Version:{version}");
            webClient.Headers.Add("X-Vxy-Outlook-Plugin-Build:20210323");
        }

        /// <summary>
        /// Same four headers as the WebClient overload, added to a single HttpWebRequest with the
        /// "name:value" string form.
        /// </summary>
        public static void addDefaultHeaders(this HttpWebRequest request)
        {
            var token = GetHMACSHA1();
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty);

            request.Headers.Add($"X-Vxy-Key:{token}");
            request.Headers.Add("X-Vxy-Device:outlook");
            request.Headers.Add($"X-Vxy-Outlook-Plugin-Version:{version}");
            request.Headers.Add("X-Vxy-Outlook-Plugin-Build:20210323");
        }

        /// <summary>
        /// Same four headers, placed in DefaultRequestHeaders so they go with every request this
        /// HttpClient sends. This is why UploadFiles and FileDownload set them once before sending.
        /// </summary>
        public static void addDefaultHeaders(this HttpClient httpClient)
        {
            var token = GetHMACSHA1();
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty);

            httpClient.DefaultRequestHeaders.Add("X-Vxy-Key", token);
            httpClient.DefaultRequestHeaders.Add("X-Vxy-Device", "outlook");
            httpClient.DefaultRequestHeaders.Add("X-Vxy-Outlook-Plugin-Version", version);
            httpClient.DefaultRequestHeaders.Add("X-Vxy-Outlook-Plugin-Build", "20210323");
        }
    }




}
