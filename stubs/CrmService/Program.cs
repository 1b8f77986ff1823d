// Program.cs: command line of CrmService, a small working replacement of the add-in's CRM REST
// service for running and testing here (not the real service).
//   CrmService.exe <prefix> [data.json] [--plugin-version X]
// Prints the prefix it listens on and every reset code it "mails"; serves until standard input
// closes or Ctrl+C (when standard input is /dev/null, until Ctrl+C or SIGTERM).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CrmService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefix = null, dataFile = null, version = "1.0.0.0";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--plugin-version" && i + 1 < args.Length) version = args[++i];
                else if (prefix == null) prefix = args[i];
                else if (dataFile == null) dataFile = args[i];
                else return Usage();
            }
            if (prefix == null) return Usage();
            if (!prefix.EndsWith("/")) prefix += "/";

            using (var server = new CrmServer(prefix, version))
            {
                server.ResetCodeMailed += (email, code) => Console.WriteLine("reset code for " + email + ": " + code);
                if (dataFile != null) server.Load(File.ReadAllText(dataFile));
                server.Start();
                Console.WriteLine("listening on " + prefix);

                var done = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
                if (!StdinIsDevNull())
                    new Thread(() =>
                    {
                        try { while (Console.In.ReadLine() != null) { } } catch (Exception) { }
                        done.Set();
                    }) { IsBackground = true }.Start();
                done.WaitOne();
                Console.WriteLine("stopped");
            }
            return 0;
        }

        static int Usage()
        {
            Console.Error.WriteLine("usage: CrmService.exe <prefix, e.g. http://127.0.0.1:5080/> [data.json] [--plugin-version X]");
            return 2;
        }

        [DllImport("libc", SetLastError = true)]
        static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>True when standard input is /dev/null (e.g. a background job), which would close at once.</summary>
        static bool StdinIsDevNull()
        {
            try
            {
                var buffer = new byte[256];
                int n = readlink("/proc/self/fd/0", buffer, buffer.Length);
                return n > 0 && Encoding.UTF8.GetString(buffer, 0, n) == "/dev/null";
            }
            catch (Exception) { return false; }
        }
    }
}
