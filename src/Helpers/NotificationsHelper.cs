/*
 * Polls the tracking service on a dispatcher timer and shows a popup that does not take focus when
 * the reported item count rises; clicking the popup opens a tracked email. The timer gets a
 * 30-second interval but is not started here, so the owner has to start it through Timer. Each
 * tick compares the new count with the one stored on the previous tick. The popup text comes from
 * the first tracking detail and its first log record.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using DorraRo.Controls;
using DorraRo.WelnelorCore;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;

namespace DorraRo.Helpers
{
    public class NotificationsHelper
    {
        public DispatcherTimer Timer { get; }
        /// <summary>
        /// Count from the previous tick; while it is zero no popup is shown, so the first poll that
        /// reports items only sets the baseline.
        /// </summary>
        private int _itemCount;
        public TimeSpan CheckInterval { get { return Timer.Interval; } set { Timer.Interval = value; } }
        private NotificationWindow _notification;

        public NotificationsHelper()
        {
            Timer = new DispatcherTimer {Interval = new TimeSpan(0, 0, 30)};
            Timer.Tick += Timer_Tick;
        }

        private void Notification_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Builds a tracking view, refreshes it and opens the email of its first tracking
            // detail, then closes the popup; First() needs at least one detail.
            EmailTrackingDetail trackingForm = new EmailTrackingDetail(string.Empty);
            trackingForm.CheckNotifications();
            TrackingDetail detail = trackingForm.GetTrackingCollection().First();
            trackingForm.ViewEmail(detail.ClientExtId, detail.Code, 0);
            _notification.Close();
        }

        private async Task<TrackingRequestTemplate> CheckNotifications()
        {
            var res = await IWelnelorAPIFactory.GetAPI().GetTrackingItems(6, 0);

            // A failed poll keeps the last count, so opens during the failure are still notified.
            return res.IsSuccess ? await res.Result() : new TrackingRequestTemplate { ItemCount = _itemCount };
        }

        private async void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                var trackingItems = await CheckNotifications();
                var itemCount = trackingItems.ItemCount;
                // Example: 4 then 6 shows a popup; 0 then 6 only stores 6; 6 then 5 stores 5 with
                // no popup, so the next rise is measured from 5.
                if (_itemCount > 0 && itemCount > _itemCount)
                {
                    try
                    {
                        // The field keeps the latest popup so the click handler can close it; each
                        // new popup replaces the reference.
                        _notification = new NotificationWindow();
                        _notification.MouseLeftButtonDown += Notification_MouseLeftButtonDown;
                        var trackingObject = trackingItems.TrackingDetails.FirstOrDefault();

                        _notification.SetParameter(trackingObject.Subject,
                            trackingObject.Recipients, GetLocation(trackingObject), GetDate(trackingObject));
                        // The popup appears without taking focus from the window the user is
                        // working in.
                        _notification.ShowActivated = false;
                        _notification.Show();
                    }
                    catch (Exception ex)
                    {
                        // A popup failure is caught here so the new count below is still stored.
                        WelnelorUtils.LogWriter($"cannot open notification: {ex.GetType()}", MessageSource.Tracking, ex);
                    }
                }
                _itemCount = itemCount;              
            }
            catch (Exception ex)
            {
                WelnelorUtils.LogWriter($"Notification exception: {ex.GetType()}", MessageSource.Tracking, ex);
            }
        }

        private string GetLocation(TrackingDetail trackingObject)
        {
            StringBuilder sb = new StringBuilder();            
            // Gives "State ," followed by the city, only "State ," when the city is empty, or only
            // the city when the state is empty; reads the first log record only.
            if (!string.IsNullOrEmpty(trackingObject.Log.First().State))
                sb.Append(trackingObject.Log.First().State).Append(" ,");
            if (!string.IsNullOrEmpty(trackingObject.Log.First().City))
                sb.Append(trackingObject.Log.First().City);
            return sb.ToString();
        }

        private string GetDate(TrackingDetail trackingObject)
        {
            var cultureInfo = Thread.CurrentThread.CurrentCulture;
            var res = "";
            // Only the en-US culture gets month-first dates; every other culture gets day-first,
            // so the fifth of March reads 03-05 against 05-03.
            if (cultureInfo.Name == "en-US")
                res = WelnelorUtils.UnixTimeStampToDateTime(trackingObject.Log.First().Date).ToString("MM-dd-yyyy");
            else
                res = WelnelorUtils.UnixTimeStampToDateTime(trackingObject.Log.First().Date).ToString("dd-MM-yyyy");
            return res;
        }
    }
}
