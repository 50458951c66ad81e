/*
 * Drives the app's home page end to end through a Session: sign-in, taps on visible texts, typed
 * entries and the rendered screen, all against the session's back-office server. Each test opens
 * its own session. Restart swaps that server for one running on edited data files, and Dossiers
 * and Imported build the content of dossiers.json. OpenCreatePage and then Submit, started from
 * the home page, create a mobile dossier; its code (M1, M2, …) names its folder under
 * ConstantList.RootFolder. Device actions either appear as screen text or go through the session's
 * Ask, Files and AlertAnswers hooks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using DorbeNix.Common;
using Microsoft.AspNetCore.Builder;
using SkiaSharp;
using Xunit;

namespace DorbeNix.Tests
{
    /// <summary>
    /// The home page's jobs: the two lists (J8), refresh (J9), search (J10), the dossier menu (J11), creating a
    /// dossier (J12), call and SMS (J22) and deleting a mobile dossier (J23).
    /// </summary>
    [Collection("App")]
    public class DossierListJobsTests
    {
        /// <summary>
        /// The back-office's records change while the phone is away: the running server stops, its data folder is
        /// changed, and a new server starts at the same address on that folder (it reads dossiers.json and jetons.json there).
        /// </summary>
        private static WebApplication Restart(Session session, WebApplication running, Action<string> changeData)
        {
            // The running server stops before the files change, so the new server can take the
            // same address; each Wait blocks until its step has finished.
            running.StopAsync().Wait();
            changeData(session.ServerData);
            // Only log lines at Warning and above are kept. The caller disposes the returned
            // server, as the tests do with using.
            var server = ArianeServer.Program.Build(new[] { "--urls", session.Address, "--DataFolder", session.ServerData, "--Logging:LogLevel:Default", "Warning" });
            server.StartAsync().Wait();
            return server;
        }

        /// <summary>
        /// Each call overwrites dossiers.json with the given objects as one JSON array;
        /// System.Text.Json keeps the property names exactly as written here.
        /// </summary>
        private static Action<string> Dossiers(params object[] dossiers) =>
            folder => File.WriteAllText(Path.Combine(folder, "dossiers.json"), JsonSerializer.Serialize(dossiers));

        /// <summary>
        /// Only the code, plate and client name vary. Every imported dossier gets garage G1001,
        /// zero photos, no landline and the mobile 0611223344.
        /// </summary>
        private static object Imported(string code, string immatriculation, string nom) => new
        {
            CodeGarage = "G1001", Code = code, DateCreation = new DateTime(2026, 12, 1), NbPhotos = 0, Selnetec = false,
            Vehicule = new { Immatriculation = immatriculation, GroupeModele = "Megane", Marque = "RENAULT" },
            Client = new { Nom = nom, Prenom = "Emma", TelephoneFixe = (string)null, TelephonePortable = "0611223344" }
        };

        /// <summary>On the home page: the create menu, then the EAD or vehicle-condition creation page.</summary>
        private static void OpenCreatePage(Session session, string kind)
        {
            // The create menu is opened by its icon's file name, and the kind of dossier is then
            // tapped by its text.
            session.Tap("ajout_photo.png");
            session.Tap(kind);
            session.Expect("== CreateDossierPage");
        }

        /// <summary>On the creation page: plate, client name, then the submit button (its number follows the client name's entry).</summary>
        private static void Submit(Session session, string immatriculation, string clientName = "")
        {
            // Find gives a label's number, and its entry is the next number. Typing an empty name
            // still replaces whatever the field held.
            session.Screen.Type(session.Screen.Find("Immatriculation") + 1, immatriculation);
            session.Screen.Type(session.Screen.Find("Nom du client") + 1, clientName);
            session.Screen.Tap(session.Screen.Find("Nom du client") + 2);
        }

        /// <summary>
        /// A dossier's folder is named after its code, for example M1 for the first mobile dossier.
        /// </summary>
        private static string Folder(string code) => Path.Combine(ConstantList.RootFolder, code);

        [Fact]
        public void J8_TheHomePageListsTenImportedDossiersWithTheFooterAndTheMobileOnesInTheirTab()
        {
            using var session = new Session();
            // Twelve imported dossiers: i = 1 gives code 240201 and plate AA-001-BB, and i = 12
            // gives 240212 and AA-012-BB. Only the first ten, up to AA-010-BB, may be listed.
            using var server = Restart(session, session.Server,
                Dossiers(Enumerable.Range(1, 12).Select(i => Imported($"2402{i:00}", $"AA-{i:000}-BB", "Roux")).ToArray()));
            session.SignInToHome();
            OpenCreatePage(session, "EAD");
            // This mobile dossier exists to show that it stays out of the imported list; the two
            // Backs leave the photo list and then the creation page.
            Submit(session, "xy12abc");
            session.Expect("== PhotoListPage");
            session.Screen.Back();
            session.Screen.Back();
            session.Expect("== HomePage");

            var imported = session.Screen.Render();
            Assert.Contains("AA-010-BB", imported);
            Assert.DoesNotContain("AA-011-BB", imported);
            Assert.Contains("Seuls les 10 premiers dossiers sont affichés", imported);
            Assert.DoesNotContain("xy12abc", imported);
            session.Tap("Dossiers Raltelin Mobile");
            var mobile = session.Screen.Render();
            Assert.Contains("xy12abc", mobile);
            Assert.DoesNotContain("AA-001-BB", mobile);
        }

        [Fact]
        public void J9_RefreshMirrorsTheServersDossiersAndARefusedSessionSignsOut()
        {
            using var session = new Session();
            session.SignInToHome();
            session.Expect("EF-456-GH");

            // The server now holds only 240101, whose client is Durand-Martin, and 240104. The
            // refresh must add UV-246-WX along with its folder, and drop EF-456-GH and IJ-789-KL.
            using var changed = Restart(session, session.Server,
                Dossiers(Imported("240101", "AB-123-CD", "Durand-Martin"), Imported("240104", "UV-246-WX", "Roux")));
            session.Tap("Actualiser");
            session.Expect("UV-246-WX");
            var page = session.Screen.Render();
            Assert.Contains("Durand-Martin", page);
            Assert.DoesNotContain("EF-456-GH", page);
            Assert.DoesNotContain("IJ-789-KL", page);
            Assert.True(Directory.Exists(Folder("240104")));

            // Without jetons.json, the new server knows none of the tokens it handed out, so the
            // next refresh is refused. Answering the alert with 1 leads back to the sign-in page.
            using var tokensForgotten = Restart(session, changed, folder => File.Delete(Path.Combine(folder, "jetons.json")));
            session.Tap("Actualiser");
            session.Expect("Vous n'êtes plus connecté");
            session.Screen.Answer("1");
            session.Expect("== AuthenticationPage");

            // Another garage signing in then reads the terms first.
            session.Screen.Type(session.Screen.Find("Identifiant") + 1, "garage.martin");
            session.Screen.Type(session.Screen.Find("Mot de passe") + 1, "Martin2026");
            session.Screen.Tap(session.Screen.Find("[Valider]"));
            session.Expect("J'ACCEPTE");
        }

        [Fact]
        public void J10_SearchFromTwoCharactersShowsThePlatesGroupedOrNoResult()
        {
            using var session = new Session();
            session.SignInToHome();
            // The search entry's number is reused for every query, and each Type replaces the
            // previous query.
            var search = session.Screen.Find("Rechercher une immatriculation");

            // A single character filters nothing, so the full list's heading still shows.
            session.Screen.Type(search, "c");
            Assert.Contains("Dossiers importés", session.Screen.Render());
            // From two characters on, results are grouped with counts: "cd" matches only
            // AB-123-CD, giving one imported dossier and no mobile one.
            session.Screen.Type(search, "cd");
            var page = session.Screen.Render();
            Assert.Contains("1 dossier importé", page);
            Assert.Contains("Aucun dossier Raltelin Mobile", page);
            Assert.Contains("AB-123-CD", page);
            Assert.DoesNotContain("EF-456-GH", page);
            Assert.DoesNotContain("Dossiers importés", page);
            session.Tap("AB-123-CD");
            session.Expect("== PopupMenuDossier");
            session.Tap("[Annuler]");
            // A query with no match at all shows a single no-result text.
            session.Screen.Type(search, "zz");
            Assert.Contains("Aucun résultat", session.Screen.Render());
        }

        [Fact]
        public void J11_TheDossierMenuOffersWhatTheDossierAllows()
        {
            using var session = new Session();
            session.SignInToHome();

            // AB-123-CD is expected to have a mobile number, so both Appeler and Message appear;
            // an imported dossier offers neither transfer nor deletion.
            session.Tap("AB-123-CD");
            var selnetec = session.Screen.Render();
            Assert.Contains("EAD SELNETEC", selnetec);
            Assert.Contains("Appeler", selnetec);
            Assert.Contains("Message", selnetec);
            Assert.DoesNotContain("Transférer", selnetec);
            Assert.DoesNotContain("Supprimer", selnetec);
            session.Tap("[Annuler]");
            // IJ-789-KL has only a landline (J22 calls 0144000003), so Appeler stays and Message
            // is gone.
            session.Tap("IJ-789-KL");
            var landlineOnly = session.Screen.Render();
            Assert.Contains("Appeler", landlineOnly);
            Assert.DoesNotContain("Message", landlineOnly);
            Assert.DoesNotContain("SELNETEC", landlineOnly);
        }

        [Fact]
        public void J12_ANewDossierGetsItsCodeAndFolderThenTheCameraOrTheVehicleConditionOpens()
        {
            using var session = new Session();
            var asked = new List<string>();
            // Every device prompt is recorded and answered with null, so the camera opens and is
            // cancelled; the flow still moves on to the photo list.
            session.Screen.Ask = prompt => { asked.Add(prompt); return null; };
            session.SignInToHome();
            // Mobile codes start at M1, and no folder exists before the first creation.
            Assert.False(Directory.Exists(Folder("M1")));

            OpenCreatePage(session, "EAD");
            // The plate is typed with a space, but the existing-dossier popup later lists it as
            // xy12abc, so the space is not kept.
            Submit(session, "xy12 abc", "Martin");
            session.Expect("== PhotoListPage");
            Assert.Contains(asked, prompt => prompt.StartsWith("camera"));
            Assert.True(Directory.Exists(Folder("M1")));
            session.Screen.Back();
            session.Screen.Back();

            OpenCreatePage(session, "État du véhicule");
            // Entering the same plate again without a name finds the first dossier and offers a
            // choice; creating a new one gives M2 and opens the vehicle-condition page.
            Submit(session, "xy12abc");
            session.Expect("== PopupMenuExistingDossiers");
            Assert.Contains("Martin xy12abc", session.Screen.Render());
            session.Tap("Créer un nouveau dossier");
            session.Expect("== EclateVehiculePage");
            Assert.True(Directory.Exists(Folder("M2")));
        }

        [Fact]
        public void J12_PlateAndClientNameRulesWhileTypingAndOnSubmit()
        {
            using var session = new Session();
            session.SignInToHome();
            OpenCreatePage(session, "EAD");
            int immatriculation = session.Screen.Find("Immatriculation") + 1, client = session.Screen.Find("Nom du client") + 1;

            // Typing filters at once: "ab-12 cd." loses the hyphen and the dot, and keeps letters,
            // digits and the space.
            session.Screen.Type(immatriculation, "ab-12 cd.");
            Assert.Contains("entry: ab12 cd\n", session.Screen.Render());
            // A 19-character text is cut to its first 16 characters, "AB 1234567890123".
            session.Screen.Type(immatriculation, "AB 1234567890123456");
            Assert.Contains("entry: AB 1234567890123\n", session.Screen.Render());
            // In the client name, the hyphen, the accented é and the ! are dropped.
            session.Screen.Type(client, "Jean-Paul Dupré!");
            Assert.Contains("entry: JeanPaul Dupr\n", session.Screen.Render());
            // A name of 101 letters is cut to 100.
            session.Screen.Type(client, new string('a', 101));
            Assert.Contains("entry: " + new string('a', 100) + "\n", session.Screen.Render());

            // Each plate here, from empty to wrongly ordered letters and digits, brings up the
            // plate alert instead of creating a dossier. Retour goes back to the form, and M1 is
            // never made.
            foreach (var refused in new[] { "", "ab1234", "a1b2c3d4", "abc1d23" })
            {
                Submit(session, refused);
                session.Expect("== PopupAlertImmat");
                session.Tap("[Retour]");
                session.Expect("== CreateDossierPage");
            }
            Assert.False(Directory.Exists(Folder("M1")));
        }

        [Fact]
        public void J22_CallAndSmsHandTheClientsNumberToTheDevice()
        {
            using var session = new Session();
            session.SignInToHome();

            session.Tap("AB-123-CD");
            session.Tap("Appeler");
            session.Expect("call: 0612345678");
            session.Tap("Message");
            session.Expect("SMS to 0612345678");
            session.Tap("[Annuler]");
            session.Tap("IJ-789-KL");
            session.Tap("Appeler");
            session.Expect("call: 0144000003");
        }

        [Fact]
        public void J23_AMobileDossierIsDeletedAfterConfirmationWithItsPhotos()
        {
            using var session = new Session();
            // A real 64×48 sky-blue JPEG in a fresh temporary folder. It is queued in Files, so
            // the camera's next prompt is answered with its path.
            var photo = Path.Combine(Directory.CreateTempSubdirectory().FullName, "photo.jpg");
            using (var bitmap = new SKBitmap(64, 48))
            {
                bitmap.Erase(SKColors.SkyBlue);
                File.WriteAllBytes(photo, bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
            }
            session.Screen.Files.Enqueue(photo);
            session.SignInToHome();
            OpenCreatePage(session, "EAD");
            Submit(session, "xy12abc");
            // Once a photo is taken, the flow asks for its category instead of opening the photo
            // list, as it does when the camera is cancelled.
            session.Expect("== PopupCategorie");
            session.Tap("Administratif");
            session.Expect("== IdentificationCategoriePage");
            session.Screen.Back();
            session.Screen.Back();
            session.Expect("== HomePage");
            session.Tap("Dossiers Raltelin Mobile");
            // The photo was copied into the dossier's images folder as exactly one file.
            Assert.Single(Directory.GetFiles(Path.Combine(Folder("M1"), "images")));

            // Answers are queued before the alert appears. NON keeps the dossier, which the tab
            // still lists after a fresh tap.
            session.Screen.AlertAnswers.Enqueue("NON");
            session.Tap("xy12abc");
            session.Tap("Supprimer");
            session.Tap("Dossiers Raltelin Mobile");
            Assert.Contains("xy12abc", session.Screen.Render());
            // OUI removes the dossier from the list and deletes its images folder.
            session.Screen.AlertAnswers.Enqueue("OUI");
            session.Tap("xy12abc");
            session.Tap("Supprimer");
            session.Tap("Dossiers Raltelin Mobile");
            Assert.DoesNotContain("xy12abc", session.Screen.Render());
            Assert.False(Directory.Exists(Path.Combine(Folder("M1"), "images")));
        }

        [Fact]
        public void J23_ADossierCreatedAfterADeletionGetsACodeOfItsOwn()
        {
            // Two dossiers become M1 and M2. After M1 is deleted, the next dossier must be M3, not
            // a reuse of the freed M1.
            using var session = new Session();
            session.SignInToHome();
            foreach (var plate in new[] { "ab12cde", "fg34hij" })
            {
                OpenCreatePage(session, "EAD");
                Submit(session, plate);
                session.Expect("== PhotoListPage");
                session.Screen.Back();
                session.Screen.Back();
            }
            // This OUI is queued ahead of the deletion's confirmation alert.
            session.Screen.AlertAnswers.Enqueue("OUI");
            session.Tap("Dossiers Raltelin Mobile");
            session.Tap("ab12cde");
            session.Tap("Supprimer");

            OpenCreatePage(session, "EAD");
            Submit(session, "kl56mno");
            session.Expect("== PhotoListPage");
            Assert.True(Directory.Exists(Folder("M3")));
        }
    }
}
