namespace DorraRo
{
    partial class AddinModule
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.adxRibbonTabWelnelor = new AddinExpress.MSO.ADXRibbonTab();
            this.adxRibbonGroupAccount = new AddinExpress.MSO.ADXRibbonGroup();
            this.btnSignIn = new AddinExpress.MSO.ADXRibbonButton();
            this.btnSignOut = new AddinExpress.MSO.ADXRibbonButton();
            this.adxRibbonGroupEmail = new AddinExpress.MSO.ADXRibbonGroup();
            this.btnEmailTemplates = new AddinExpress.MSO.ADXRibbonButton();
            this.btnBulkEmail = new AddinExpress.MSO.ADXRibbonButton();
            this.btnEmailAnalytics = new AddinExpress.MSO.ADXRibbonButton();
            this.btnTrackEmails = new AddinExpress.MSO.ADXRibbonButton();
            this.adxRibbonGroupSettings = new AddinExpress.MSO.ADXRibbonGroup();
            this.btnSettings = new AddinExpress.MSO.ADXRibbonButton();
            this.btnProxy = new AddinExpress.MSO.ADXRibbonButton();
            this.btnAbout = new AddinExpress.MSO.ADXRibbonButton();
            this.adxRibbonTabMail = new AddinExpress.MSO.ADXRibbonTab();
            this.adxRibbonGroupRead = new AddinExpress.MSO.ADXRibbonGroup();
            this.btnLogToSalesforce = new AddinExpress.MSO.ADXRibbonButton();
            this.adxRibbonGroupCompose = new AddinExpress.MSO.ADXRibbonGroup();
            this.btnScheduleSend = new AddinExpress.MSO.ADXRibbonButton();
            this.btnCheckUnsubscribed = new AddinExpress.MSO.ADXRibbonButton();
            this.btnSpamCompliance = new AddinExpress.MSO.ADXRibbonButton();
            this.btnWelnelorAttachment = new AddinExpress.MSO.ADXRibbonButton();
            this.adxOlFormsManager = new AddinExpress.OL.ADXOlFormsManager();
            this.adxOlFormsBulkProgress = new AddinExpress.OL.ADXOlFormsCollectionItem();
            // 
            // adxRibbonTabWelnelor
            // 
            this.adxRibbonTabWelnelor.Caption = "Welnelor";
            this.adxRibbonTabWelnelor.Controls.Add(this.adxRibbonGroupAccount);
            this.adxRibbonTabWelnelor.Controls.Add(this.adxRibbonGroupEmail);
            this.adxRibbonTabWelnelor.Controls.Add(this.adxRibbonGroupSettings);
            // 
            // adxRibbonGroupAccount
            // 
            this.adxRibbonGroupAccount.Caption = "Account";
            this.adxRibbonGroupAccount.Controls.Add(this.btnSignIn);
            this.adxRibbonGroupAccount.Controls.Add(this.btnSignOut);
            this.btnSignIn.Caption = "Sign in";
            this.btnSignIn.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnSignIn_Click);
            this.btnSignOut.Caption = "Sign out";
            this.btnSignOut.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnSignOut_Click);
            // 
            // adxRibbonGroupEmail
            // 
            this.adxRibbonGroupEmail.Caption = "Email";
            this.adxRibbonGroupEmail.Controls.Add(this.btnEmailTemplates);
            this.adxRibbonGroupEmail.Controls.Add(this.btnBulkEmail);
            this.adxRibbonGroupEmail.Controls.Add(this.btnEmailAnalytics);
            this.adxRibbonGroupEmail.Controls.Add(this.btnTrackEmails);
            this.btnEmailTemplates.Caption = "Email Templates";
            this.btnEmailTemplates.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnEmailTemplates_Click);
            this.btnBulkEmail.Caption = "Bulk Email";
            this.btnBulkEmail.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnBulkEmail_Click);
            this.btnEmailAnalytics.Caption = "Email Analytics";
            this.btnEmailAnalytics.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnEmailAnalytics_Click);
            this.btnTrackEmails.Caption = "Track emails";
            this.btnTrackEmails.ToggleButton = true;
            this.btnTrackEmails.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnTrackEmails_Click);
            // 
            // adxRibbonGroupSettings
            // 
            this.adxRibbonGroupSettings.Caption = "Settings";
            this.adxRibbonGroupSettings.Controls.Add(this.btnSettings);
            this.adxRibbonGroupSettings.Controls.Add(this.btnProxy);
            this.adxRibbonGroupSettings.Controls.Add(this.btnAbout);
            this.btnSettings.Caption = "Settings";
            this.btnSettings.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnSettings_Click);
            this.btnProxy.Caption = "Proxy";
            this.btnProxy.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnProxy_Click);
            this.btnAbout.Caption = "About";
            this.btnAbout.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnAbout_Click);
            // 
            // adxRibbonTabMail
            // 
            this.adxRibbonTabMail.Caption = "Welnelor Mail";
            this.adxRibbonTabMail.Controls.Add(this.adxRibbonGroupRead);
            this.adxRibbonTabMail.Controls.Add(this.adxRibbonGroupCompose);
            // 
            // adxRibbonGroupRead
            // 
            this.adxRibbonGroupRead.Caption = "Selected mail";
            this.adxRibbonGroupRead.Controls.Add(this.btnLogToSalesforce);
            this.btnLogToSalesforce.Caption = "Log to Salesforce";
            this.btnLogToSalesforce.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnLogToSalesforce_Click);
            // 
            // adxRibbonGroupCompose
            // 
            this.adxRibbonGroupCompose.Caption = "Mail being written";
            this.adxRibbonGroupCompose.Controls.Add(this.btnScheduleSend);
            this.adxRibbonGroupCompose.Controls.Add(this.btnCheckUnsubscribed);
            this.adxRibbonGroupCompose.Controls.Add(this.btnSpamCompliance);
            this.adxRibbonGroupCompose.Controls.Add(this.btnWelnelorAttachment);
            this.btnScheduleSend.Caption = "Schedule Send";
            this.btnScheduleSend.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnScheduleSend_Click);
            this.btnCheckUnsubscribed.Caption = "Check unsubscribed recipients";
            this.btnCheckUnsubscribed.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnCheckUnsubscribed_Click);
            this.btnSpamCompliance.Caption = "Add spam-compliance footer";
            this.btnSpamCompliance.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnSpamCompliance_Click);
            this.btnWelnelorAttachment.Caption = "Welnelor Attachment";
            this.btnWelnelorAttachment.Click += new AddinExpress.MSO.ADXRibbonButtonClickEventHandler(this.btnWelnelorAttachment_Click);
            // 
            // adxOlFormsManager
            // 
            this.adxOlFormsManager.Items.Add(this.adxOlFormsBulkProgress);
            this.adxOlFormsBulkProgress.FormClassName = typeof(DorraRo.ADXOlFormBuilkProgress).FullName;
            // 
            // AddinModule
            // 
            this.RibbonTabs.Add(this.adxRibbonTabWelnelor);
            this.RibbonTabs.Add(this.adxRibbonTabMail);
        }

        private AddinExpress.MSO.ADXRibbonTab adxRibbonTabWelnelor;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroupAccount;
        private AddinExpress.MSO.ADXRibbonButton btnSignIn;
        private AddinExpress.MSO.ADXRibbonButton btnSignOut;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroupEmail;
        private AddinExpress.MSO.ADXRibbonButton btnEmailTemplates;
        private AddinExpress.MSO.ADXRibbonButton btnBulkEmail;
        private AddinExpress.MSO.ADXRibbonButton btnEmailAnalytics;
        private AddinExpress.MSO.ADXRibbonButton btnTrackEmails;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroupSettings;
        private AddinExpress.MSO.ADXRibbonButton btnSettings;
        private AddinExpress.MSO.ADXRibbonButton btnProxy;
        private AddinExpress.MSO.ADXRibbonButton btnAbout;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonTabMail;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroupRead;
        private AddinExpress.MSO.ADXRibbonButton btnLogToSalesforce;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroupCompose;
        private AddinExpress.MSO.ADXRibbonButton btnScheduleSend;
        private AddinExpress.MSO.ADXRibbonButton btnCheckUnsubscribed;
        private AddinExpress.MSO.ADXRibbonButton btnSpamCompliance;
        private AddinExpress.MSO.ADXRibbonButton btnWelnelorAttachment;
        private AddinExpress.OL.ADXOlFormsManager adxOlFormsManager;
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsBulkProgress;
    }
}
