/*
 * Shows the result of one pre-send email check, chosen by the EmailCheckingMsgType passed to the
 * constructor. On load the window hides its text and icon, awaits the matching check, then hides
 * the loader and shows both again. The unsubscribe check refreshes the opt-out list and names any
 * recipient on it. The spam-compliance check appends a footer to HtmlBody, then checks for the
 * footer's div. HtmlBody is public, so the changed body stays readable on the window object after
 * the check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using HtmlAgilityPack;
using DorraRo.Helpers;
using DorraRo.Models;
using DorraRo.WelnelorCore;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;

namespace DorraRo.View
{
    /// <summary>
    /// Interaction logic for MessageForm.xaml
    /// </summary>
    public partial class MessageForm : Window
    {
        private List<RecipientModel> recipients;
        private EmailCheckingMsgType msgType;
        public string HtmlBody;

        public MessageForm(EmailCheckingMsgType msgType, List<RecipientModel> recipients, string htmlBody = "")
        {
            InitializeComponent();
            this.recipients = recipients;
            this.msgType = msgType;
            HtmlBody = htmlBody;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            text.Visibility = Visibility.Collapsed;
            image.Visibility = Visibility.Collapsed;
            // Any other msgType runs no check, and the empty text and image are still made
            // visible.
            switch (msgType)
            {
                case EmailCheckingMsgType.Unsubscribe:
                    await DoWorkIfUnsubscribe();
                    break;
                case EmailCheckingMsgType.SpamCompliant:
                    await DoWorkIfSpamCompliant();
                    break;
            }
            taskLoader.Visibility = Visibility.Collapsed;
            text.Visibility = Visibility.Visible;
            image.Visibility = Visibility.Visible;
        }

        private async Task DoWorkIfSpamCompliant()
        {
            // Only the first recipient is used for the link. With an empty list, recipient is null
            // and a null address goes to the helper.
            var recipient = recipients.FirstOrDefault();

            string unsubscribeLink = await Task.Run(() => UnsubscribeHelper.GetUnsubscribeLinkByAddress(recipient?.Email));

            // HtmlBody is passed in and the result is written back to HtmlBody, so the check below
            // sees the new footer.
            AddAddressAndUnsubscribeLinkToEmailBody(HtmlBody, unsubscribeLink);

            // If no email profile is loaded, no footer was added, so this result depends only on
            // whether the body already had the div.
            if (IsSpamComplaintAdded(HtmlBody))
            {
                image.Source = new BitmapImage(new Uri("pack://application:,,,/DorraRo;component/Resources/information_icon.png"));

                text.Text = Constant.IS_SPAM_COMPLIANT_ADDED_MESSAGE;
            }
            else
            {
                image.Source = new BitmapImage(new Uri("pack://application:,,,/DorraRo;component/Resources/error_icon.png"));

                text.Text = "Can't add SPAM Compliant";
            }
        }

        private async Task DoWorkIfUnsubscribe()
        {
            RequestResult<IEnumerable<UnsubscribeUser>> unsubscribeRequestResult = await IWelnelorAPIFactory.GetAPI().GetUnsubscribeList();
            // If the request fails, the previous WelnelorConfig.UnsubscribeList is kept, so the
            // check runs against the old list or against null.
            if (unsubscribeRequestResult.IsSuccess)
                WelnelorConfig.UnsubscribeList = (await unsubscribeRequestResult.Result()).ToList();

            bool isFound = false;
            var unsubMess = "Unsubscribed addresses:" + Environment.NewLine;
            foreach (RecipientModel recipient in recipients)
            {
                if (WelnelorConfig.UnsubscribeList?.Any(a => a.Email.Equals(recipient.Email, StringComparison.CurrentCultureIgnoreCase)) == true)
                {
                    unsubMess += recipient.Email + Environment.NewLine;
                    isFound = true;
                }
            }

            if (!isFound)
            {
                image.Source = new BitmapImage(new Uri("pack://application:,,,/DorraRo;component/Resources/green_check.png"));

                text.Text = "No recipient(s) have opted out" + Environment.NewLine;
            }
            else
            {
                image.Source = new BitmapImage(new Uri("pack://application:,,,/DorraRo;component/Resources/error_icon.png"));

                text.Text = unsubMess;
            }
        }

        public bool IsSpamComplaintAdded(string html)
        {
            try
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(html);
                // SelectNodes returns null, not an empty collection, when nothing matches. The
                // class must equal the literal exactly, so class="spam_complaint_div x" is not
                // found.
                if (doc.DocumentNode.SelectNodes("//div[@class='spam_complaint_div']") == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // A parse failure is reported as "not added".
                WelnelorUtils.LogWriter("Fail to check if address and unsubscribe link added", MessageSource.Template, MessageType.Error, ex.Message);
                return false;
            }
        }
        /// <summary>
        /// The result goes to HtmlBody, not back to the caller. If there is no body element, the
        /// catch branch appends the footer to the raw HTML. Without a loaded email profile there
        /// is no address, and HtmlBody stays as it is.
        /// </summary>
        public void AddAddressAndUnsubscribeLinkToEmailBody(string html, string unsubscribeLink)
        {
            if (WelnelorConfig.EmailProfileModel == null)
                return;
            // The inner format builds the unsubscribe anchor from the link and the profile's
            // UnsubscribeText. That anchor goes in as the outer pattern's second argument.
            var spamComplaint = string.Format(Constant.SPAM_COMPLAINT_PATTERN, WelnelorConfig.EmailProfileModel,
                string.Format(Constant.UNSUBSCRIBE_LINK_PATTERN, unsubscribeLink, WelnelorConfig.EmailProfileModel.UnsubscribeText));

            try
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(html);

                HtmlNode htmlBody = doc.DocumentNode.SelectSingleNode("//body");

                var pNodes = doc.DocumentNode.Descendants("p").ToList();

                // This drops up to two trailing paragraphs whose raw text is "&nbsp;". For
                // example, "<p>Hi</p><p>&nbsp;</p><p>&nbsp;</p>" keeps only "<p>Hi</p>" before the
                // footer.
                for (int i = 0; i < 2; i++)
                {
                    if (pNodes.Count == 0)
                    {
                        break;
                    }
                    else
                    {
                        // Descendants lists paragraphs in document order, so Last is the final
                        // one, even if nested. If the last one does not match, the next pass tests
                        // the same node, so trimming stops.
                        if (pNodes.Last().InnerText == "&nbsp;")
                        {
                            pNodes.Last().Remove();
                            pNodes.Remove(pNodes.Last());
                        }
                    }
                }

                // Setting InnerHtml reparses the body content, and the footer ends up as its last
                // child.
                htmlBody.InnerHtml = htmlBody.InnerHtml + spamComplaint;
                // OuterHtml of the document node keeps any html and head wrapper around the body.
                HtmlBody = doc.DocumentNode.OuterHtml;
            }
            catch (Exception e)
            {
                WelnelorUtils.LogWriter("Fail to add address and unsubscribe link", MessageSource.Template, MessageType.Error, e.Message);
                // The fallback only joins the strings, so the footer lands after any closing tags
                // in the raw HTML.
                HtmlBody = html + spamComplaint;
            }
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
