/*
 * Refreshes the shared unsubscribe list in WelnelorConfig on a dispatcher timer that starts as
 * soon as the object is constructed and fires every 30 seconds by default.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;

namespace DorraRo.Helpers
{
    public class UnsubscribeListUpdater
    {
        public DispatcherTimer Timer { get; }
        public TimeSpan CheckInterval { get { return Timer.Interval; } set { Timer.Interval = value; } }

        public UnsubscribeListUpdater()
        {
            Timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 30) };
            Timer.Tick += Timer_Tick;
            // Starting here means the first refresh comes one interval after construction, not at
            // once.
            Timer.Start();
        }

        private async void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                var requestResult = await IWelnelorAPIFactory.GetAPI().GetUnsubscribeList();
                // The list is replaced whole; a failed request leaves the previous list in place.
                if (requestResult.IsSuccess)
                    WelnelorConfig.UnsubscribeList = (await requestResult.Result()).ToList();
            }
            catch (Exception ex)
            {
                // The handler is async void, so this catch keeps exceptions from escaping to the
                // dispatcher.
                WelnelorUtils.LogWriter($"Notification exception: {ex.Message}", MessageSource.Unsubscribe, ex);
            }
        }
    }
}
