/*
 * Shows a progress pane only while the add-in reports a bulk send. The load handler starts it
 * minimized when no send is running. A designer timer then re-checks the same flag every two
 * seconds, either hiding the pane and resetting the bar or showing it maximized.
 */
namespace DorraRo
{
    using System;
    using System.Windows.Forms;

    partial class ADXOlFormBuilkProgress
    {
        public ADXOlFormBuilkProgress()
        {
            InitializeComponent();
        }

        private void ADXOlFormBuilkProgress_Load(object sender, EventArgs e)
        {
            if (!AddinModule.CurrentInstance.isBulkSending)
            {
                this.WindowState = FormWindowState.Minimized;
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (!AddinModule.CurrentInstance.isBulkSending)
            {
                this.WindowState = FormWindowState.Minimized;
                this.Hide();
                // Zeroing the bar while hidden means the next bulk send starts from an empty bar.
                progressBar1.Value = 0;
                this.Refresh();
            }
            else
            {
                this.WindowState = FormWindowState.Maximized;
                this.Show();
                this.Refresh();
            }
        }
    }
}
