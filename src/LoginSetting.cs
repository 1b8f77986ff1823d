/*
 * WinForms dialog that shows login, register, forgot-password and verify-code pages, loaded as
 * HTML from resources into a WebBrowser. ObjectForScripting exposes this form's public methods to
 * page script. Each of those methods reads form fields by element id and validates them, then
 * calls a WelnelorRequest method. It either stores the returned profile through
 * WelnelorConfigSetting or puts an error into the page. Every error path sets needToshowError,
 * which makes the Navigating handler cancel the next navigation once, so the page showing the
 * error stays. RedirectToRegister swaps pages, and DocumentCompleted hides the loading image and
 * fills in a pending username.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace DorraRo
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisible(true)]
    public partial class LoginSetting : Form
    {
        /// <summary>
        /// One-shot flag: when true, the next Navigating event is cancelled and the flag cleared.
        /// </summary>
        bool needToshowError=false;
        string Id = string.Empty;
        public LoginSetting()
        {
            InitializeComponent();
            this.Text = "Welnelor Login";
            // The loading image stays visible until a completed page load hides it.
            pictureBox1.Visible = true;
            webBrowser1.AllowWebBrowserDrop = false;
            webBrowser1.IsWebBrowserContextMenuEnabled = true;
            webBrowser1.WebBrowserShortcutsEnabled = true;
            // Makes this form's public members reachable from page script as window.external; this
            // relies on the class being ComVisible.
            webBrowser1.ObjectForScripting = this;
            webBrowser1.Navigate("about:blank");
            HtmlDocument doc = webBrowser1.Document;
            doc.Write(string.Empty);
            // The login page comes from an embedded resource string, not from a URL.
            webBrowser1.DocumentText = Properties.Resources.Login;
        }
        public void LoginToServer()
        {
            // The page must contain inputs with ids username and password; values are read from
            // their value attributes.
            string username=webBrowser1.Document.GetElementById("username").GetAttribute("value");
            string password = webBrowser1.Document.GetElementById("password").GetAttribute("value");
            // The only format check is a non-empty username containing "@": "a@b" with a password
            // passes, while "ab" goes to the page's errorReport script.
            if ((!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password)) && username.Contains("@"))
            {
                UserProfile userProfile=null;
                // The result flag and the out profile are both checked in WelnelorConfigSetting.
                bool isloginSucess = WelnelorRequest.IsLoginSucess(username, password,out userProfile);
                WelnelorConfigSetting(isloginSucess, userProfile);
            }
            else
            {
                needToshowError = true;
                // errorReport is a page-script function; the login pages call it with no argument,
                // while RegisterToServer passes a message.
                webBrowser1.Document.InvokeScript("errorReport");
            }
        }
        /// <summary>
        /// Shared outcome handler for login, code verification and registration; a profile is used
        /// only when the flag is true and the profile is non-null.
        /// </summary>
        private void WelnelorConfigSetting(bool isloginSucess, UserProfile userProfile)
        {
            if (isloginSucess && userProfile != null) 
            {
                // Copies id, token, username and display name into WelnelorConfig; other code,
                // such as the template window's error logging, reads these values.
                WelnelorConfig.Userid = userProfile.Id;
                WelnelorConfig.Token = userProfile.Token;
                WelnelorConfig.UserName = userProfile.Username;
                WelnelorConfig.ProfileName = userProfile.Name;
                Utils.AuthConfiguration.Save(Utils.AuthConfiguration.userInfo(userProfile));
                AddinModule.CurrentInstance.HandleMenuRibbon(true, false);
            }
            else
            {
                webBrowser1.Document.InvokeScript("errorReport");
                needToshowError = true;
            }
        }
        /// <summary>
        /// Picks the page by substring match, in the order Login, Forgotpassword, Cancel,
        /// VerifyCode. Any other path loads Register. E.g. "LoginCancel" loads the login page
        /// because Login is tested first.
        /// </summary>
        public void RedirectToRegister(string redirectPath)
        {
            webBrowser1.Navigate("about:blank");
            HtmlDocument doc = webBrowser1.Document;
            doc.Write(string.Empty); 
            // Clears any pending one-shot cancel before DocumentText is set, so the new page's
            // navigation is not blocked.
            needToshowError = false;
            if (redirectPath.Contains("Login"))
            {
                this.Text = "Welnelor Login";
                webBrowser1.DocumentText = Properties.Resources.Login;
            }
            else if (redirectPath.Contains("Forgotpassword"))
            {
                this.Text = "Forgot password";
                webBrowser1.DocumentText = Properties.Resources.Forgotpassword;
            }
            else if (redirectPath.Contains("Cancel"))
            {
                // A Cancel path returns to the login page.
                this.Text = "Welnelor Login";
                webBrowser1.DocumentText = Properties.Resources.Login;
            }
            else if (redirectPath.Contains("VerifyCode"))
            {
                this.Text = "Verify Code and Change Password";
                webBrowser1.DocumentText = Properties.Resources.VerifyCode;
                // DocumentCompleted writes WelnelorConfig.UserName into the element with this id
                // once the page has loaded.
                Id = "username";
           
            }
            else
            {
                this.Text = "Welnelor Register";
                webBrowser1.DocumentText = Properties.Resources.Register;
            }

        }
        private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            
            // Any navigation, including one raised by setting DocumentText, is cancelled once
            // after an error; the flag resets, so the following navigation proceeds.
            if (needToshowError)
            {
                e.Cancel = true;
                needToshowError = false;
            }
            
        }
        public void SendCodeFromServer()
        {
            // Forgot-password step: checks the username, asks the server for a reset code and, on
            // success, moves to the VerifyCode page.
            string username = webBrowser1.Document.GetElementById("username").GetAttribute("value");
            if (string.IsNullOrEmpty(username))
            {
                // Errors on this page go into the element with id "messages", not through
                // errorReport as on the login and register pages.
                webBrowser1.Document.GetElementById("messages").InnerHtml = "Please enter your username";
                needToshowError = true;
            }
            else
            {
                if (!username.Contains("@"))
                {
                    webBrowser1.Document.GetElementById("messages").InnerHtml = "Invalid username ";
                    needToshowError = true;
                }
                else
                {
                    // A false result from GenerateNewCode is reported as an unknown username.
                    bool isCodeSent = WelnelorRequest.GenerateNewCode(username);
                    if (isCodeSent)
                    {
                        // The VerifyCode page shows this name and sends it with the code.
                        WelnelorConfig.UserName = username;
                        // The message box blocks, so the VerifyCode page loads only after the user
                        // closes it.
                        System.Windows.Forms.MessageBox.Show("Please check your email.You should recieve a code from \nWelnelor you need this code to reset your old password", "Check your Email", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        RedirectToRegister("VerifyCode");
                    }
                    else
                    {
                        webBrowser1.Document.GetElementById("messages").InnerHtml = "Sorry,we didn't find your username in our system";
                        needToshowError = true;
                    }
                    
                }
                
            }
        }
        /// <summary>
        /// All three fields are required and the passwords must match case-sensitively. The
        /// username comes from WelnelorConfig.UserName, not from a form field. On success the user
        /// is signed in as after a login.
        /// </summary>
        public void VerifyCodeAndChangePassword()
        {
            string code = webBrowser1.Document.GetElementById("code").GetAttribute("value");
            string password = webBrowser1.Document.GetElementById("password").GetAttribute("value");
            string confirmpassword = webBrowser1.Document.GetElementById("Confirmpassword").GetAttribute("value");
            if ((!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(password)) && !string.IsNullOrEmpty(confirmpassword))
            {
                if (string.Compare(password, confirmpassword, false) == 0)
                {
                    UserProfile userProfile = null;
                    // A true result with a null profile still falls into WelnelorConfigSetting's
                    // error branch, which calls errorReport.
                    bool isChanged = WelnelorRequest.VerifyUserCode(WelnelorConfig.UserName,code, password,out userProfile);
                    if (isChanged)
                        WelnelorConfigSetting(isChanged, userProfile);
                    else
                    {
                        needToshowError = true;
                        webBrowser1.Document.GetElementById("messages").InnerHtml = "Unable to change passowrd";
                    }

                }
                else
                {
                    needToshowError = true;
                    webBrowser1.Document.GetElementById("messages").InnerHtml = "Passwords don't match.";
                }
            }
            else
            {
                needToshowError = true;
                webBrowser1.Document.GetElementById("messages").InnerHtml = "All Fields are requried";
            }
        }
        /// <summary>
        /// Checks run in this order: full name, email and password are non-empty; the email
        /// contains "@"; the password equals the confirmation. The first failure is the message
        /// passed to errorReport. An empty confirmation fails only the match check.
        /// </summary>
        public void RegisterToServer()
        {
            string fullname = webBrowser1.Document.GetElementById("fullname").GetAttribute("value");
            string email = webBrowser1.Document.GetElementById("email").GetAttribute("value");
            string password = webBrowser1.Document.GetElementById("password").GetAttribute("value");
            string confirmpassword = webBrowser1.Document.GetElementById("Confirmpassword").GetAttribute("value");
            if (!string.IsNullOrEmpty(fullname) && (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password)))
            {
                if (email.Contains("@"))
                {
                    if (string.Compare(password, confirmpassword, false) == 0)
                    {
                        UserProfile userProfile = null;
                        // On success the new profile signs the user in the same way as a login.
                        bool isUserCreated = WelnelorRequest.RegisterNewUser(fullname,email,password,out userProfile);
                        if (isUserCreated)
                        {
                            WelnelorConfigSetting(isUserCreated, userProfile);
                        }
                        else
                        {
                            needToshowError = true;
                            webBrowser1.Document.InvokeScript("errorReport", new string[] { "Unable to create new user in Welnelor" });
                        }

                    }
                    else
                    {
                        needToshowError = true;
                        webBrowser1.Document.InvokeScript("errorReport", new string[] { "Passwords don't match" });
                    }

                }
                else
                {
                    needToshowError = true;
                    webBrowser1.Document.InvokeScript("errorReport", new string[] { "Email format is incorrect" });
                }
            }
            else
            {
                needToshowError = true;
                webBrowser1.Document.InvokeScript("errorReport", new string[] { "All Fields are required" });
            }
        }
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // DocumentCompleted can fire for each frame; acting only at ReadyState Complete
            // handles the whole page once.
            if (webBrowser1.ReadyState == WebBrowserReadyState.Complete)
                {
                    pictureBox1.Visible = false;
                    if (!string.IsNullOrEmpty(Id))
                        webBrowser1.Document.GetElementById(Id).InnerHtml = WelnelorConfig.UserName;
                    // Cleared after each completed load, so a pending username is written into one
                    // page only.
                    Id = string.Empty;

                }

                
        }
    }
}
