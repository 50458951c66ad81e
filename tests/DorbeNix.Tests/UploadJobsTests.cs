/*
 * Runs the upload jobs end to end against the in-process server. Photos are taken for dossiers
 * through the simulated camera, which hands back the JPEGs queued in Screen.Files. Uploads start
 * from the export icon or a dossier's Transférer entry. Results are read from the server's data
 * folder, where each upload session is a folder named after its GUID token, holding the sent files
 * and DocCtrl.json; completeness comes from Donnees. The alert test hooks Flurl's global
 * BeforeCallAsync to hold uploads at a gate and count list fetches. It resets the hook in finally,
 * because that setting is shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ArianeServer;
using Flurl.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xunit;

namespace DorbeNix.Tests
{
    /// <summary>J20 upload one dossier, J21 upload all, a resumed upload, and the alerts held while disabled.</summary>
    [Collection("App")]
    public class UploadJobsTests
    {
        /// <summary>
        /// Exact snackbar texts for a sent or failed dossier, built from its plate.
        /// </summary>
        private static string Sent(string plate) => $"Le dossier [{plate}] a été envoyé.";
        private static string NotSent(string plate) => $"Le dossier [{plate}] n'a pu être envoyé.";

        [Fact]
        public void UploadOne_SendsThePhotoAndDocCtrl_OrKeepsItWhenTheServerIsStopped()
        {
            using var session = new Session();
            session.SignInToHome();
            string photo = TakePhoto(session, "EF-456-GH");
            byte[] bytes = File.ReadAllBytes(photo);

            session.Screen.Tap(session.Screen.Find("menu_export.png"));

            session.Expect(Sent("EF-456-GH"));
            // One upload opens exactly one session, and the file the server stored matches the
            // phone's photo byte for byte.
            var token = Assert.Single(Sessions(session));
            Assert.Equal(bytes, File.ReadAllBytes(ServerFile(session, token, Path.GetFileName(photo))));
            var docCtrl = DocCtrl(session, token);
            Assert.Equal("EF-456-GH", (string)docCtrl["Immatriculation"]);
            Assert.Equal(Path.GetFileName(photo), (string)Assert.Single(docCtrl["Photos"])["Nom"]);
            Assert.True(Complete(session, token));
            // After a complete upload, the photo is deleted from the phone.
            Assert.False(File.Exists(photo));

            string kept = TakePhoto(session, "IJ-789-KL");
            session.Screen.Tap(session.Screen.Find("iconnavbar.png"));
            session.Server.StopAsync().Wait();
            Transfer(session, "IJ-789-KL");

            // The connection check fails: its alert, and no upload starts after it.
            session.Expect("Veuillez vérifier votre connexion internet.");
            session.Screen.Answer("1");
            // Waits 3 seconds to confirm no failure message follows, which shows no upload was
            // tried; the photo stays on the phone.
            Assert.False(session.Screen.WaitFor(NotSent("IJ-789-KL"), TimeSpan.FromSeconds(3)));
            Assert.True(File.Exists(kept));
        }

        [Fact]
        public void UploadAll_SendsEachPendingDossier_AndSumsUpTheFailures()
        {
            using var session = new Session();
            session.SignInToHome();
            // A dossier created on the phone with a typed plate; its photo path is kept to check
            // it is deleted after sending.
            string mobile = CreateMobileDossier(session, "XY321ZZ");
            session.Screen.Tap(session.Screen.Find("iconnavbar.png"));
            TakePhoto(session, "IJ-789-KL");
            session.Screen.Tap(session.Screen.Find("iconnavbar.png"));
            // This dossier fails: its photo file is gone from the phone.
            File.Delete(TakePhoto(session, "EF-456-GH"));
            session.Screen.Tap(session.Screen.Find("iconnavbar.png"));

            session.Screen.Tap(session.Screen.Find("menu_export.png"));

            // The summary alert counts the failed dossiers: only EF-456-GH fails, giving "1
            // dossier".
            session.Expect("1 dossier n'a pu être envoyé.");
            // Complete sessions are mapped to their plates and sorted, so the two successful
            // dossiers can be compared in a fixed order.
            var sent = Sessions(session).Where(token => Complete(session, token))
                .Select(token => (string)DocCtrl(session, token)["Immatriculation"]).OrderBy(plate => plate);
            Assert.Equal(new[] { "IJ-789-KL", "XY321ZZ" }, sent);
            Assert.False(File.Exists(mobile));
            session.Screen.Answer("1");
            session.Screen.Tap(session.Screen.Find("Dossiers Raltelin Mobile"));
            // Once sent, the mobile dossier no longer shows in the list of mobile dossiers.
            Assert.DoesNotContain("XY321ZZ", session.Screen.Render());
        }

        [Fact]
        public void UploadOne_ResumesTheFileTheSessionHoldsInPart()
        {
            using var session = new Session();
            session.SignInToHome();
            string photo = TakePhoto(session, "EF-456-GH");
            byte[] bytes = File.ReadAllBytes(photo);
            session.Screen.Tap(session.Screen.Find("iconnavbar.png"));
            // A first try opens the session and fails (the photo file is away), then the server holds half of the file.
            File.Delete(photo);
            Transfer(session, "EF-456-GH");
            session.Expect(NotSent("EF-456-GH"));
            var token = Assert.Single(Sessions(session));
            // Truncates the server's copy to half; for example, a 10001-byte photo keeps 5000
            // bytes.
            File.WriteAllBytes(ServerFile(session, token, Path.GetFileName(photo)), bytes.Take(bytes.Length / 2).ToArray());
            File.WriteAllBytes(photo, bytes);

            Transfer(session, "EF-456-GH");

            session.Expect(Sent("EF-456-GH"));
            // The second transfer reuses the same token rather than opening a new session, and
            // ends with the whole file in place.
            Assert.Equal(token, Assert.Single(Sessions(session)));
            Assert.Equal(bytes, File.ReadAllBytes(ServerFile(session, token, Path.GetFileName(photo))));
            Assert.True(Complete(session, token));
        }

        [Fact]
        public void AlertsComingWhileDisabled_ShowWhenEnabledAgain_OneAtATime()
        {
            // A slow network: the photo uploads wait for the gate; the dossier lists fetched after it opens are counted.
            var reached = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            int listsFetched = 0;
            // Upload calls signal reached and then block on a background task until the gate
            // opens. Dossier-list calls are counted only once the gate is set, using Interlocked
            // because these calls run on other threads.
            FlurlHttp.GlobalSettings.BeforeCallAsync = call =>
            {
                string path = call.Request.RequestUri.AbsolutePath;
                if (path.EndsWith("/rest/uploader/upload"))
                {
                    reached.Set();
                    return Task.Run(() => gate.Wait());
                }
                if (path.EndsWith("/rest/mobile/dossier") && gate.IsSet)
                    Interlocked.Increment(ref listsFetched);
                return Task.CompletedTask;
            };
            try
            {
                using var session = new Session();
                var messages = new List<string>();
                // Every message passed to Show is recorded under a lock, since Show can be called
                // from threads other than the test's.
                session.Screen.Show = text => { lock (messages) messages.Add(text); };
                int SentShown() { lock (messages) return messages.Count(text => text == Sent("EF-456-GH") || text == Sent("IJ-789-KL")); }
                session.SignInToHome();
                TakePhoto(session, "EF-456-GH");
                session.Screen.Tap(session.Screen.Find("iconnavbar.png"));
                TakePhoto(session, "IJ-789-KL");
                session.Screen.Tap(session.Screen.Find("iconnavbar.png"));

                // While the upload waits for the network, choosing another dossier turns alerts off. (Snackbars of an
                // app started earlier in this process may still show during its first seconds; they are not counted.)
                lock (messages) messages.Clear();
                // The export tap runs on its own task because it blocks while the upload waits at
                // the gate.
                var uploading = Task.Run(() => session.Screen.Tap(session.Screen.Find("menu_export.png")));
                Assert.True(reached.Wait(Session.Timeout));
                session.Screen.Tap(session.Screen.Find("AB-123-CD"));
                session.Expect("[Annuler]");
                gate.Set();
                // The upload is treated as finished after two list fetches past the gate and the
                // export task's return. While the dossier menu is open, no sent message has shown.
                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref listsFetched) == 2, Session.Timeout));
                uploading.Wait();
                Assert.Equal(0, SentShown());

                // Closing the menu lets the held alerts show one at a time: the first shows, and a
                // second later there is still only one.
                session.Screen.Tap(session.Screen.Find("[Annuler]"));
                Assert.True(SpinWait.SpinUntil(() => SentShown() == 1, Session.Timeout));
                Thread.Sleep(1000);
                Assert.Equal(1, SentShown());

                // The second held alert appears after a further tap on the Dossiers importés tab.
                session.Screen.Tap(session.Screen.Find("Dossiers importés"));
                Assert.True(SpinWait.SpinUntil(() => SentShown() == 2, Session.Timeout));
            }
            finally
            {
                // Clears the global hook so that later tests' HTTP calls are not held or counted.
                FlurlHttp.GlobalSettings.BeforeCallAsync = null;
            }
        }

        /// <summary>Dossier menu, EAD, the camera given a new JPEG, category Identification, then the photo list; returns the photo's path.</summary>
        private static string TakePhoto(Session session, string plate)
        {
            session.Tap(plate);
            session.Expect("EAD");
            // The JPEG is queued before the tap, so the camera has a file to return.
            session.Screen.Files.Enqueue(Session.Jpeg("photo.jpg", 1200, 900));
            session.Screen.Tap(session.Screen.Find("EAD"));
            return ChooseIdentificationAndOpenThePhotos(session);
        }

        /// <summary>
        /// Opens a new dossier from the add-photo icon, types its plate and takes one photo;
        /// returns that photo's path.
        /// </summary>
        private static string CreateMobileDossier(Session session, string plate)
        {
            session.Screen.Tap(session.Screen.Find("ajout_photo.png"));
            session.Tap("EAD");
            session.Expect("Prendre les photos");
            session.Screen.Type(session.Screen.Find("Immatriculation") + 1, plate);
            session.Screen.Files.Enqueue(Session.Jpeg("photo.jpg", 1200, 900));
            session.Screen.Tap(session.Screen.Find("Prendre les photos"));
            return ChooseIdentificationAndOpenThePhotos(session);
        }

        private static string ChooseIdentificationAndOpenThePhotos(Session session)
        {
            session.Expect("Sélectionner la catégorie");
            session.Screen.Tap(session.Screen.Find("Identification"));
            session.Tap("dossier.png");
            session.Expect("/thumbnail/");
            // Takes the last thumbnail image line on the photo list. Dropping "/thumbnail/" from
            // its path gives the full photo stored beside it, for example ".../thumbnail/a.jpg"
            // becoming ".../a.jpg".
            string thumbnail = session.Screen.Render().Split('\n').Last(line => line.Contains("/thumbnail/")).Split("image ")[1];
            return thumbnail.Replace("/thumbnail/", "/");
        }

        private static void Transfer(Session session, string plate)
        {
            session.Tap(plate);
            session.Tap("Transférer");
        }

        /// <summary>
        /// Session tokens are parsed from the folder names under sessions; Directory.GetDirectories
        /// throws if that folder does not exist yet.
        /// </summary>
        private static IEnumerable<Guid> Sessions(Session session) =>
            Directory.GetDirectories(Path.Combine(session.ServerData, "sessions")).Select(folder => Guid.Parse(Path.GetFileName(folder)));

        private static string ServerFile(Session session, Guid token, string name) =>
            Path.Combine(session.ServerData, "sessions", token.ToString(), "fichiers", name);

        /// <summary>
        /// DocCtrl.json is decoded as UTF-16 (Encoding.Unicode) before parsing.
        /// </summary>
        private static JObject DocCtrl(Session session, Guid token) =>
            JObject.Parse(Encoding.Unicode.GetString(File.ReadAllBytes(ServerFile(session, token, "DocCtrl.json"))));

        /// <summary>
        /// A session counts as complete when Donnees' description of it, read by token, says so.
        /// </summary>
        private static bool Complete(Session session, Guid token)
        {
            var donnees = session.Server.Services.GetRequiredService<Donnees>();
            return donnees.Decrire(donnees.LireSession(token)).Complete;
        }
    }
}
