/*
 * Parses free-text lines that contain an email address, fetches email detail records from the API
 * and looks up unsubscribe links. GetRequestData and GetCompanyNameAndEmail both split a line on
 * tabs and spaces around the first word that contains '@'. GetEmailInfo then fills each returned
 * record's company name from the parsed list, matching emails case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorraRo.Models;
using DorraRo.WelnelorCore;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;
using DorraRo.WelnelorCore.Web.Interfaces.WelnelorAPI;

namespace DorraRo.Helpers
{
    public class UnsubscribeHelper
    {
        /// <summary>
        /// API client created once, when the type is first used, and shared by all calls.
        /// </summary>
        public static IWelnelorAPI _welnelorApi = IWelnelorAPIFactory.GetAPI();
        public static async Task<List<EmailDetailInfo>> GetEmailInfo(string requestString, List<CompanyNameAndEmailModel> separetedList)
        {
            var requestResult = await _welnelorApi.GetEmailDetailInfo(requestString);

            if (requestResult.IsSuccess)
            {
                var res = (await requestResult.Result()).ToList();
                res.ForEach(e =>
                {
                    // A record with no matching parsed entry gets a null company name; if the same
                    // email was parsed twice, the first entry wins.
                    e.CompanyName = separetedList.FirstOrDefault(
                    s => s.Email.Equals(e.Email, StringComparison.CurrentCultureIgnoreCase))?.CompanyName;
                });

                return res;
            }
            // A failed request returns an empty list, not null.
            return new List<EmailDetailInfo>();
        }

        public static string GetUnsubscribeLinkByAddress(string address)
        {
            var emailDetailCollection = WelnelorRequest.GetEmailDetailList(address, string.Empty);

            // Empty string when no detail exists or the first one has no link.
            return emailDetailCollection.FirstOrDefault()?.UnsubscribeLink ?? string.Empty;
        }

        public static CompanyNameAndEmailModel GetCompanyNameAndEmail(string line, int lineNumber)
        {
            CompanyNameAndEmailModel res = new CompanyNameAndEmailModel {LineNumber = lineNumber};
            try
            {
                var words = line.Split('\t', ' ')
                    .ToList();
                // Repeated separators produce empty words, which the aggregate below skips: "x@y
                // Acme  Inc" gives the company "Acme Inc".
                var indexOfEmailAddress = words.IndexOf(words.FirstOrDefault(t => t.Contains("@")));
                // With no '@' word the index is -1 and this indexer throws; the catch then flags
                // the result with IsError, as it does for a null line.
                res.Email = words[indexOfEmailAddress];
            
                // A company name is set only when words follow the email; otherwise it stays null.
                if ((indexOfEmailAddress != -1) && (indexOfEmailAddress + 1 < words.Count))
                {
                    res.CompanyName =
                            words.Skip(indexOfEmailAddress+1)
                            .Aggregate((a, b) => b != string.Empty?a + " " + b: a+b)
                            .TrimEnd();                    
                }
            }
            catch (Exception ex)
            {
                res.IsError = true;
                WelnelorUtils.LogWriter($"Can't select company name from line - {line}", MessageSource.BulkEmail, ex);
            }
            return res;
        }

        /// <summary>
        /// Get the request data from string. We are taking all the words from string up to and including the first email address occurrence
        /// </summary>
        /// <param name="line">the request string</param>
        /// <returns>select request word from string</returns>
        public static string GetRequestData(string line)
        {
            var requestSring = string.Empty;
            try
            {
                var words = line.Split('\t', ' ')
                    .ToList();
                var indexOfEmailAddress = words.IndexOf(words.FirstOrDefault(t => t.Contains("@")));

                // With no '@' word the result stays empty; "Acme Inc x@y tail" gives "Acme Inc
                // x@y".
                if (indexOfEmailAddress != -1)
                {
                    // Empty words from repeated separators are joined too, so "Acme  x@y" keeps
                    // its double space.
                    requestSring =
                        words.Take(indexOfEmailAddress + 1)
                            .Aggregate((a, b) => a.Replace('\t', ' ') + " " + b.Replace('\t', ' '));
                }
            }
            catch (Exception ex)
            {
                // Failures, such as a null line, are logged and give an empty string.
                WelnelorUtils.LogWriter("Can't select request data", MessageSource.BulkEmail, ex);
            }
            return requestSring;
        }
    }
}
