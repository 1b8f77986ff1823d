using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace DorraRo.Tests
{
    /// <summary>
    /// Answers the WinForms message boxes a form shows, as a user would close them, and gives their
    /// texts (Mono keeps the text in the box's msgbox_text field).
    /// </summary>
    public static class MessageBoxes
    {
        public static List<string> CloseWhileRunning(Action action)
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add(box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) as string);
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }
    }
}
