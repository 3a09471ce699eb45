// Stands in for the phone's platform: starts the app and reads the user's commands from standard input.
using System;
using System.Threading;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Any first argument other than iOS runs the app as Android; a device reports its own
            // platform.
            Platform.Init(args.Length > 0 && args[0] == "iOS" ? "iOS" : "Android");
            var phone = new Phone();
            Platform.Ui.Send(_ => phone.Launch(), null);
            Print(phone);

            string line;
            while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
            {
                if (line.StartsWith("wait ") && double.TryParse(line.Substring(5), out double seconds))
                {
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                }
                else if (line.Length > 0)
                {
                    bool done = false;
                    Platform.Ui.Send(_ => done = phone.Run(line), null);
                    if (!done)
                    {
                        Console.WriteLine($"not on screen: {line}");
                    }
                }
                Print(phone);
            }
            Environment.Exit(0);
        }

        static void Print(Phone phone)
        {
            Platform.Ui.WaitIdle();
            string screen = null;
            Platform.Ui.Send(_ => screen = phone.Describe(), null);
            Console.WriteLine(screen);
        }
    }
}
