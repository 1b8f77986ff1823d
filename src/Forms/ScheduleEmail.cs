/*
 * Lets a user pick a send time for an Outlook mail item and submits the mail to a scheduling web
 * service instead of sending it directly. Three preset buttons, a calendar and a time picker all
 * write the shared sendingTime field, and each change refreshes the label through updateLabel.
 * UseMailItem must be called before the schedule button is clicked, because send_email_Click reads
 * mailItem without a null check. Attachments are checked first, and the request is built only when
 * every attachment yields both properties. Success sets emailScheduled and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DorraRo.Helpers;
using DorraRo.Models;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DorraRo.Forms
{
    public class ScheduleEmail : Form
    {
        /// <summary>
        /// Set to true only after the service returns a non-empty result, just before the form
        /// closes, so it can be read once the form is gone.
        /// </summary>
        public bool emailScheduled = false;
        /// <summary>
        /// Copied into the request's addTracking flag when sending.
        /// </summary>
        public bool IsTrackingEnabled = false;

        /// <summary>
        /// Refreshed by the preset buttons; only the Monday handler compares against it.
        /// </summary>
        DateTime today;
        /// <summary>
        /// The single pending send time, written by every picker handler and converted by GetTime
        /// when sending.
        /// </summary>
        DateTime sendingTime;
        Outlook.MailItem mailItem;

        public ScheduleEmail()
        {
            InitializeComponent();
            // Stops the calendar from offering days before today.
            monthCalendar1.MinDate = DateTime.Today;
            today = DateTime.Now;
            // Default suggestion is one hour from opening, shown at once in the label.
            sendingTime = DateTime.Now.AddHours(1);
            updateLabel();            
        }

        public void UseMailItem(Outlook.MailItem item)
        {
            mailItem = item;
        }

        private void button_tomorrow_morning_Click(object sender, EventArgs e)
        {
            today = DateTime.Now;
            TimeSpan eight_hours = new TimeSpan(8, 0, 0);
            // Date strips the time of day before adding 8 hours, so a click on a Friday at 22:30
            // gives Saturday 08:00.
            sendingTime = today.AddDays(1).Date + eight_hours;
            updateLabel();
        }

        private void button_tomorrow_afternoon_Click(object sender, EventArgs e)
        {
            today = DateTime.Now;
            TimeSpan one_pm = new TimeSpan(13, 0, 0);
            // Same as the morning preset but at 13:00 the next day.
            sendingTime = today.AddDays(1).Date + one_pm;
            updateLabel();
        }

        private void button_monday_morning_Click(object sender, EventArgs e)
        {
            // The offset counts days until the next Monday, from 0 to 6. On a Wednesday it is (1 -
            // 3 + 7) % 7 = 5. On a Monday it is 0, so the result is today at 08:00, or next
            // Monday once that has passed.
            today = DateTime.Now;

            //0 sunday
            //1 monday
            int day = ((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7;
            TimeSpan eight_hours = new TimeSpan(8, 0, 0);
            sendingTime = today.AddDays(day).Date + eight_hours;
            // Catches the Monday case where 08:00 today has already passed.
            if (sendingTime <= today)
                sendingTime = sendingTime.AddDays(7);
            updateLabel();
        }

        private void send_email_Click(object sender, EventArgs e)
        {
            //get all attachment info
            List<Attachment> allAttachments = new List<Attachment>();
            List<string> failedAttachments = new List<string>();
            // Each attachment must expose both properties below, or the whole schedule is refused.
            foreach (Outlook.Attachment a in mailItem.Attachments)
            {
                try
                {
                    string key = a.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3719001E").ToString();
                    string name = a.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3720001E").ToString();

                    // An empty value counts as a failure; the entry is still added, but any
                    // failure stops the send, so it is never used.
                    if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(name))
                        failedAttachments.Add(a.FileName);

                    allAttachments.Add(new Attachment { key = key, name = name });
                }
                catch (Exception)
                {
                    // Any exception while reading either property marks the attachment as failed
                    // by file name.
                    failedAttachments.Add(a.FileName);
                }
            }

            // Failed names are joined with commas into one message, and the form stays open.
            if(failedAttachments.Count > 0)
            {
                string message = "Attachment {0} cannot be scheduled as attachment, please use Welnelor Attachment button to add attachment and then select schedule send.";
                MessageBox.Show(string.Format(message, string.Join(", ", failedAttachments.ToArray())));
            }
            else
            {
                string url = string.Format(WelnelorConfig.ServiceUrl + @"/users/{0}/singleemail/send?request_id=outlook_plugin", WelnelorConfig.Userid);

                // Recipient lists use ';' between addresses; they are rewritten with ',', and an
                // empty field becomes an empty string.
                var to = string.IsNullOrEmpty(mailItem.To) ? string.Empty : mailItem.To.Replace(';', ',');
                var cc = string.IsNullOrEmpty(mailItem.CC) ? string.Empty : mailItem.CC.Replace(';', ',');
                var bcc = string.IsNullOrEmpty(mailItem.BCC) ? string.Empty : mailItem.BCC.Replace(';', ',');
                var subject = mailItem.Subject;
                var body = mailItem.HTMLBody;
                var isTracking = IsTrackingEnabled;
                var isCreatelead = CreateLeadConfig.CreateLead;
                var createleadno = CreateLeadConfig.NumberOfOpens;

                // tos holds one entry containing the whole comma-joined list.
                ScheduleEmailModel scheduleEmailModel = new ScheduleEmailModel
                {
                    tos = new List<string> { to },
                    cc = cc,
                    bcc = bcc,
                    subject = subject,
                    content = body,
                    addUnsubscribeLink = false,
                    addAddress = false,
                    addSignature = false,
                    ipAddress = string.Empty,
                    addTracking = isTracking,
                    createLead = isCreatelead,
                    createLeadNumber = createleadno,
                    campaignName = subject,
                    sendAfter = GetTime(sendingTime),
                    attachments = allAttachments
                };
                string additionalMessage = string.Empty;
                // An empty result means failure, and additionalMessage then carries the text shown
                // to the user.
                string scheduleEmailResult = WelnelorRequest.ScheduleEmail(url, scheduleEmailModel, out additionalMessage);
                
                if (String.IsNullOrEmpty(scheduleEmailResult))
                {
                    MessageBox.Show(additionalMessage);
                }
                else
                {
                    emailScheduled = true;
                    // Opens the campaigns page in the default browser, with query parameters
                    // supplied by the request helper.
                    System.Diagnostics.Process.Start("https://app.mailscheduler.example/campaigns?" + WelnelorRequest.GetEmaillAppUrlParams());
                    this.Close();
                }
            }            
        }

        /// <summary>
        /// Update the time show in the textbox
        /// </summary>
        private void updateLabel()
        {
            // Uses the current culture's default date and time format.
            label_sending_time.Text = sendingTime.ToString();
        }

        private void monthCalendar1_DateChanged(object sender, DateRangeEventArgs e)
        {
            // e.Start is the single selected day, since the calendar allows one date; its time is
            // replaced by the picker's.
            sendingTime = e.Start;
            TimeSpan time = new TimeSpan(dateTimePicker1.Value.TimeOfDay.Ticks);
            sendingTime = sendingTime.Date + time;
            updateLabel();
        }

        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the chosen date and swaps in the picker's time of day.
            TimeSpan time = new TimeSpan(dateTimePicker1.Value.TimeOfDay.Ticks);
            sendingTime = sendingTime.Date + time;
            updateLabel();
        }

        private long GetTime(DateTime time)
        {
            var epoch = new DateTime(1970, 1, 1);
            // Converts local time to UTC, takes milliseconds since 1970-01-01, and rounds by
            // adding 0.5 before truncating: 1.6 ms becomes 2, 1.4 ms becomes 1.
            return (long)((time.ToUniversalTime() - epoch).TotalMilliseconds + 0.5);
        }

        #region Init

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button button_tomorrow_morning;
        private System.Windows.Forms.Button button_tomorrow_afternoon;
        private System.Windows.Forms.Button button_monday_morning;
        private System.Windows.Forms.MonthCalendar monthCalendar1;
        /// <summary>
        /// Shown in time-only format with spin buttons; only its TimeOfDay is read.
        /// </summary>
        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.Button send_email;
        private System.Windows.Forms.Label label_sending_time;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on an explicit dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_tomorrow_morning = new System.Windows.Forms.Button();
            this.button_tomorrow_afternoon = new System.Windows.Forms.Button();
            this.button_monday_morning = new System.Windows.Forms.Button();
            this.monthCalendar1 = new System.Windows.Forms.MonthCalendar();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.send_email = new System.Windows.Forms.Button();
            this.label_sending_time = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // button_tomorrow_morning
            // 
            this.button_tomorrow_morning.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_tomorrow_morning.Location = new System.Drawing.Point(12, 14);
            this.button_tomorrow_morning.Name = "button_tomorrow_morning";
            this.button_tomorrow_morning.Size = new System.Drawing.Size(237, 60);
            this.button_tomorrow_morning.TabIndex = 0;
            this.button_tomorrow_morning.Text = "Tomorrow morning";
            this.button_tomorrow_morning.UseVisualStyleBackColor = true;
            this.button_tomorrow_morning.Click += new System.EventHandler(this.button_tomorrow_morning_Click);
            // 
            // button_tomorrow_afternoon
            // 
            this.button_tomorrow_afternoon.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_tomorrow_afternoon.Location = new System.Drawing.Point(12, 111);
            this.button_tomorrow_afternoon.Name = "button_tomorrow_afternoon";
            this.button_tomorrow_afternoon.Size = new System.Drawing.Size(237, 60);
            this.button_tomorrow_afternoon.TabIndex = 1;
            this.button_tomorrow_afternoon.Text = "Tomorrow afternoon";
            this.button_tomorrow_afternoon.UseVisualStyleBackColor = true;
            this.button_tomorrow_afternoon.Click += new System.EventHandler(this.button_tomorrow_afternoon_Click);
            // 
            // button_monday_morning
            // 
            this.button_monday_morning.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_monday_morning.Location = new System.Drawing.Point(12, 207);
            this.button_monday_morning.Name = "button_monday_morning";
            this.button_monday_morning.Size = new System.Drawing.Size(237, 60);
            this.button_monday_morning.TabIndex = 2;
            this.button_monday_morning.Text = "Monday morning";
            this.button_monday_morning.UseVisualStyleBackColor = true;
            this.button_monday_morning.Click += new System.EventHandler(this.button_monday_morning_Click);
            // 
            // monthCalendar1
            // 
            this.monthCalendar1.Location = new System.Drawing.Point(261, 14);
            this.monthCalendar1.MaxSelectionCount = 1;
            this.monthCalendar1.Name = "monthCalendar1";
            this.monthCalendar1.TabIndex = 3;
            this.monthCalendar1.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.monthCalendar1_DateChanged);
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePicker1.Location = new System.Drawing.Point(261, 279);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.ShowUpDown = true;
            this.dateTimePicker1.Size = new System.Drawing.Size(312, 26);
            this.dateTimePicker1.TabIndex = 4;
            this.dateTimePicker1.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
            // 
            // send_email
            // 
            this.send_email.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.send_email.Location = new System.Drawing.Point(261, 321);
            this.send_email.Name = "send_email";
            this.send_email.Size = new System.Drawing.Size(312, 56);
            this.send_email.TabIndex = 5;
            this.send_email.Text = "Schedule Send";
            this.send_email.UseVisualStyleBackColor = true;
            this.send_email.Click += new System.EventHandler(this.send_email_Click);
            // 
            // label_sending_time
            // 
            this.label_sending_time.AutoSize = true;
            this.label_sending_time.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_sending_time.Location = new System.Drawing.Point(7, 337);
            this.label_sending_time.Name = "label_sending_time";
            this.label_sending_time.Size = new System.Drawing.Size(70, 25);
            this.label_sending_time.TabIndex = 6;
            this.label_sending_time.Text = "label1";
            // 
            // ScheduleEmail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(597, 404);
            this.Controls.Add(this.label_sending_time);
            this.Controls.Add(this.send_email);
            this.Controls.Add(this.dateTimePicker1);
            this.Controls.Add(this.monthCalendar1);
            this.Controls.Add(this.button_monday_morning);
            this.Controls.Add(this.button_tomorrow_afternoon);
            this.Controls.Add(this.button_tomorrow_morning);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScheduleEmail";
            this.Text = "ScheduleEmail";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        #endregion
    }
}
