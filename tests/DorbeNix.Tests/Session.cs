using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using SkiaSharp;

namespace DorbeNix.Tests
{
    /// <summary>
    /// A job's test as a user runs it: the back-office replacement started in-process on a free port of 127.0.0.1,
    /// and the phone started on a fresh data folder. Tests that use it belong to the "App" collection.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        public readonly Phone.Screen Screen = new Phone.Screen();
        public readonly WebApplication Server;
        public readonly string Address;
        public readonly string ServerData = Directory.CreateTempSubdirectory().FullName;

        public Session()
        {
            Server = ArianeServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--DataFolder", ServerData, "--Logging:LogLevel:Default", "Warning" });
            Server.StartAsync().Wait();
            Address = Server.Urls.First();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            Screen.Start();
        }

        /// <summary>On the sign-in page: the hidden address field set to the server (20 taps on the logo), then login, password and Valider.</summary>
        public void SignIn(string login = "garage.dupont", string password = "Dupont2026")
        {
            for (var tap = 0; tap < 20; tap++)
                Screen.Tap(Screen.Find("logo_config.png"));
            Expect("Ariane URL");
            Screen.Type(Screen.Find("Ariane URL") + 1, Address);
            Screen.Type(Screen.Find("Identifiant") + 1, login);
            Screen.Type(Screen.Find("Mot de passe") + 1, password);
            Screen.Tap(Screen.Find("[Valider]"));
        }

        /// <summary>A first sign-in through the terms and the help slides, to the home page once its first refresh has ended
        /// (its loader gives way to Actualiser again), as a user waits for it: a dossier tapped during a refresh is ignored.</summary>
        public void SignInToHome(string login = "garage.dupont", string password = "Dupont2026")
        {
            SignIn(login, password);
            Expect("J'ACCEPTE");
            Screen.Tap(Screen.Find("[J'ACCEPTE]"));
            Expect("Passer");
            Screen.Tap(Screen.Find("Passer"));
            Expect("== HomePage");
            Expect("Actualiser");
        }

        public void Expect(string text)
        {
            if (!Screen.WaitFor(text, Timeout))
                throw new Xunit.Sdk.XunitException($"\"{text}\" not shown on:\n{Screen.Render()}");
        }

        /// <summary>Taps the first element whose line holds the text, once it shows.</summary>
        public void Tap(string text)
        {
            Expect(text);
            Screen.Tap(Screen.Find(text));
        }

        /// <summary>A JPEG of the given size, under that name in a folder of its own.</summary>
        public static string Jpeg(string name, int width, int height)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
            using (var bitmap = new SKBitmap(width, height))
            {
                using (var canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(SKColors.SteelBlue);
                    canvas.DrawCircle(width / 2, height / 2, height / 3, new SKPaint { Color = SKColors.White });
                }
                File.WriteAllBytes(path, bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
            }
            return path;
        }

        public void Dispose() => Server.StopAsync().Wait();
    }
}
