/*
 * A toast-style window that shows who viewed an email. It sits at the bottom right of the primary
 * screen and closes itself after five seconds or when its button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace DorraRo.Controls
{
    /// <summary>
    /// Interaction logic for NotificationWindow.xaml
    /// </summary>
    public partial class NotificationWindow : Window
    {
        private DispatcherTimer Timer;

        public NotificationWindow()
        {
            InitializeComponent();
            
            Timer = new DispatcherTimer();
            Timer.Interval = new TimeSpan(0, 0, 5);
            Timer.Tick += Timer_Tick;
            Timer.Start();

            Loaded += NotificationWindow_Loaded;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps the timer from ticking again on a closed window.
            Timer.Stop();
            Close();
        }

        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {   
            // Runs on Loaded because ActualHeight and ActualWidth are only measured after layout.
            // The window ends up 15 pixels above the bottom edge and 30 from the right edge.
            Top = SystemParameters.PrimaryScreenHeight - ActualHeight - 15;
            Left = SystemParameters.PrimaryScreenWidth - ActualWidth - 30;
        }

        public void SetParameter(string subject, string recipients, string location, string date)
        {
            subjectEmail.Text = "Email: " + subject;
            objectEmail.Text = $"{recipients} viewed your email";
            dataEmail.Text = $"{location}({date})";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
