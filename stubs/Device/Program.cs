// Stands in for the phone: starts the app and wires the text screen to the console (see Screen.cs).
using System;

namespace Phone
{
    /// <summary>
    /// Console loop over Screen: while an alert shows, any line but back answers it; otherwise tap,
    /// type, swipe and back act and the page reprints, until quit or end of input.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            // The app's data folder is the phone's own storage, never the whole of the user's data folder.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_DATA_HOME")))
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "VelriVel.Device"));
            var screen = new Screen { Ask = question => { Console.WriteLine(question); return Console.ReadLine(); } };
            screen.Start();
            Console.Write(screen.Render());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (screen.AlertShown && line.Trim() != "back") { if (!screen.Answer(line)) Console.WriteLine("answer the alert: 1 or 2"); }
                    else if (words.Length == 2 && words[0] == "tap") screen.Tap(int.Parse(words[1]));
                    else if (words.Length >= 2 && words[0] == "type") screen.Type(int.Parse(words[1]), words.Length == 3 ? words[2] : "");
                    else if (words.Length == 3 && words[0] == "swipe") screen.Swipe(int.Parse(words[1]), words[2]);
                    else if (words.Length == 1 && words[0] == "back") screen.Back();
                    else { Console.WriteLine("commands: tap N, type N text, swipe N left|right, back, quit"); continue; }
                }
                catch (Exception exception) when (exception is ArgumentException || exception is FormatException || exception is InvalidCastException)
                {
                    Console.WriteLine(exception.Message);
                    continue;
                }
                Console.Write(screen.Render());
            }
            Environment.Exit(0);
        }
    }
}
