/*
 * Runs a periodic check for a newer add-in version and asks the user to update. The constructor
 * builds a stopped DispatcherTimer with a two-minute interval, and nothing here starts it. Each
 * tick reads a timestamp from a per-user registry key and calls CheckVersion only when that value
 * is missing or more than four hours old, storing the current time first. Answering Cancel in
 * CheckVersion writes a future timestamp that holds off later ticks.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;

namespace DorraRo.Helpers
{
    public class CheckVersionHelper
    {
        public CheckVersionHelper()
        {
            Timer = new DispatcherTimer() { Interval = new TimeSpan(0, 2, 0) };
            Timer.Tick += Timer_Tick;
        }

        public DispatcherTimer Timer { get; }

        public TimeSpan CheckInterval { get { return Timer.Interval; } set { Timer.Interval = value; } }

        private async void Timer_Tick(object sender, EventArgs e)
        {
            // When update checks are turned off, the timer stops itself, so no more ticks arrive
            // until some caller starts it again.
            if (!AddinModule.CurrentInstance.isCheckUpdate)
            {
                Timer.Stop();
                return;
            }
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Welnelor", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl))
                if (key != null)
                {
                    object val = key.GetValue("lastChekedDate");
                    if (val == null)
                    {
                        // The stamp is written before awaiting the request, so a tick two minutes
                        // later sees a fresh value and does not start a second check.
                        key.SetValue("lastChekedDate", DateTime.Now);
                        await CheckVersion();
                    }
                    else
                    {

                        DateTime dt = Convert.ToDateTime(val);
                        // Example: a stamp of 09:00 read at 13:30 gives 4h30m, so a check runs. A
                        // stamp in the future, as Cancel writes, gives a negative span that never
                        // passes.
                        if (DateTime.Now - dt > new TimeSpan(4, 0, 0))
                        {
                            key.SetValue("lastChekedDate", DateTime.Now);
                            await CheckVersion();
                        }
                    }

                    key.Close();
                }
            }
            catch (Exception ex)
            {
                WelnelorUtils.LogWriter("An error occurred during checking update", MessageSource.ItemProcess, ex, true);
            }
        }

        public async Task CheckVersion()
        {
            string welnelorVersion = await WelnelorRequest.GetActualPlaginVersionAsync();
            // Plain string equality, so any difference prompts, whether the server version is
            // newer or older.
            if (welnelorVersion != DorraRo.WelnelorConfig.AssemblyVersion)
            {
                DialogResult answ = MessageBox.Show("Plase, update your version Welnelor. \nDo you want download now?\nCancel - stop for today",
                    "Welnelor", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk);
                if (answ == DialogResult.Yes)
                {
                    Process.Start("http://welnelor.example/outlook");
                }
                if (answ == DialogResult.Cancel)
                {
                    RegistryKey key = Registry.CurrentUser.OpenSubKey("Welnelor", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                    if (key != null)
                    {
                        // Cancel stores tomorrow's midnight. With the four-hour rule in
                        // Timer_Tick, checks resume after 04:00 the next day.
                        key.SetValue("lastChekedDate", DateTime.Now.Date.AddDays(1));
                        key.Close();
                    }
                }
            }
        }
    }
}
