// The example host: it does Outlook's part for the add-in and no more. It creates the Outlook
// stand-in's Application with one mail account, loads AddinModule the way Add-in Express does,
// then reads commands from standard input and prints what happens.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;
using AddinExpress.MSO;
using DorraRo;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public static class Program
    {
        private const string Help = "commands: ribbon | click <caption> | compose to=.. subject=.. body=.. | send | sent | select <n> | quit";

        [STAThread]
        public static void Main(string[] args)
        {
            // Outlook's UI thread: the commands run on it, and its message loop drives WinForms and
            // works off WPF's dispatcher queue, so that awaits come back and DispatcherTimers tick.
            var ui = new System.Windows.Forms.Control();
            // The window handle must exist before the reader thread calls Invoke or BeginInvoke on
            // this control, or those calls throw.
            ui.CreateControl();
            // Every 100 ms the tick runs the queued dispatcher work down to Background priority,
            // and then the Background item ends the frame, so an await continuation can wait up to
            // about that long.
            var dispatcherPump = new System.Windows.Forms.Timer { Interval = 100 };
            dispatcherPump.Tick += (s, e) =>
            {
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
            };
            dispatcherPump.Start();
            // As on Outlook, an exception a form raises on the UI thread is reported and the loop
            // goes on.
            System.Windows.Forms.Application.ThreadException += (s, e) => Console.WriteLine($"failed: {e.Exception.GetType().Name}: {e.Exception.Message}");

            var app = new Application(args.Length > 0 ? args[0] : "me@example.com");
            var module = new AddinModule();
            module.ConnectToHost(app);
            // Signed in here just means that a token is set.
            Console.WriteLine("add-in loaded; signed in: " + (!string.IsNullOrEmpty(WelnelorConfig.Token)));
            Console.WriteLine(Help);

            // Because Invoke waits for each command to finish, commands run one at a time and in
            // order, and the lambda reads line before the next ReadLine replaces it.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                    ui.Invoke(new Action(() => Run(module, app, line.Trim())));
                // End of input or "quit" posts ExitThread, which ends Application.Run below so
                // that the add-in is disconnected. The thread is a background one, so it never
                // keeps the process alive.
                ui.BeginInvoke(new Action(System.Windows.Forms.Application.ExitThread));
            }) { IsBackground = true }.Start();
            // Runs the message loop without a form until ExitThread.
            System.Windows.Forms.Application.Run();
            module.DisconnectFromHost();
        }

        private static void Run(ADXAddinModule module, Application app, string line)
        {
            // The command is the text before the first space and the rest is trimmed, so "click
            // Bulk Email" gives "click" and "Bulk Email". An empty line gives "" and does nothing.
            string command = line.Split(' ')[0];
            string rest = line.Substring(command.Length).Trim();
            // Any failure, such as int.Parse on "select x", is printed and the loop goes on with
            // the next command.
            try
            {
                switch (command)
                {
                    case "ribbon": ShowRibbon(module); break;
                    case "click": Click(module, rest); break;
                    case "compose": Compose(app, rest); break;
                    case "send": Send(app); break;
                    case "sent": ShowSent(app); break;
                    case "select": Select(app, int.Parse(rest)); break;
                    case "": break;
                    default: Console.WriteLine(Help); break;
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine($"{command} failed: {ex.GetType().Name}: {ex.Message}");
            }
        }

        private static void ShowRibbon(ADXAddinModule module)
        {
            // Tabs hold groups and groups hold buttons. Hidden buttons are left out, like those
            // HandleMenuRibbon hides for the sign-in state.
            foreach (var tab in module.RibbonTabs)
                foreach (var group in tab.Controls)
                    foreach (var button in group.Controls.Where(b => b.Visible))
                        Console.WriteLine($"{tab.Caption} / {group.Caption} / {button.Caption}"
                            + (button.Enabled ? "" : " (disabled)") + (button.ToggleButton ? (button.Pressed ? " [on]" : " [off]") : ""));
        }

        private static void Click(ADXAddinModule module, string caption)
        {
            // Takes the first visible button whose caption matches in any case across both tabs,
            // so "click sign in" finds "Sign in" only while it is shown.
            var button = module.RibbonTabs.SelectMany(t => t.Controls).SelectMany(g => g.Controls)
                .FirstOrDefault(b => b.Visible && string.Equals(b.Caption, caption, StringComparison.OrdinalIgnoreCase));
            if (button == null)
                Console.WriteLine("no such button: " + caption);
            else if (!button.Enabled)
                Console.WriteLine("the button is disabled: " + caption);
            else
            {
                // PerformClick raises the button's Click, which runs the add-in's handler on this
                // UI thread.
                button.PerformClick();
                Console.WriteLine("clicked " + button.Caption);
            }
        }

        /// <summary>Opens a new mail, as the user writes it: compose to=a@b.example subject=Hi body=Hello there</summary>
        private static void Compose(Application app, string fields)
        {
            // Each value runs lazily up to whitespace followed by another key=, or to the end. So
            // "subject=Hi there body=Hello" gives subject "Hi there" and body "Hello". Keys are
            // lowercased, and a repeated key makes ToDictionary throw.
            var values = Regex.Matches(fields, @"(\w+)=(.*?)(?=\s+\w+=|$)").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value.ToLowerInvariant(), m => m.Groups[2].Value);
            var mail = (MailItem)app.CreateItem(OlItemType.olMailItem);
            mail.To = values.TryGetValue("to", out var to) ? to : "";
            mail.Subject = values.TryGetValue("subject", out var subject) ? subject : "";
            mail.HTMLBody = "<html><body><p>" + (values.TryGetValue("body", out var body) ? body : "") + "</p></body></html>";
            // Send and the add-in's compose buttons find the mail through ActiveInspector.
            mail.Display();
            Console.WriteLine($"composing to {mail.To}: {mail.Subject}");
        }

        private static void Send(Application app)
        {
            // Without an active inspector the null-conditional leaves mail null, and nothing is
            // sent.
            var mail = app.ActiveInspector()?.CurrentItem as MailItem;
            if (mail == null)
            {
                Console.WriteLine("no mail is being written");
                return;
            }
            mail.Send();
            Console.WriteLine(mail.Sent ? "sent" : "not sent");
        }

        private static void ShowSent(Application app)
        {
            int n = 0;
            // The list is numbered from 1, the same numbering Select takes.
            foreach (MailItem mail in app.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items)
                Console.WriteLine($"{++n}. to {mail.To}: {mail.Subject} (EntryID {mail.EntryID}, {mail.Attachments.Count} attachments)\n   {mail.HTMLBody}");
        }

        /// <summary>Selects the n-th mail of Sent Items in the explorer.</summary>
        private static void Select(Application app, int n)
        {
            // n is 1-based. A value of 0 or one past the end makes ElementAt throw, and Run
            // reports it.
            var mail = app.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items.Cast<MailItem>().ElementAt(n - 1);
            // Clearing first leaves exactly this mail selected, which is the one
            // btnLogToSalesforce reads as selection[1].
            app.ActiveExplorer().Selection.Clear();
            app.ActiveExplorer().Selection.Add(mail);
            Console.WriteLine("selected: " + mail.Subject);
        }
    }
}
