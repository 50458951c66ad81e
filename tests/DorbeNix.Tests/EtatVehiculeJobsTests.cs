/*
 * Drives the vehicle-condition screens through a Session and its Phone.Screen, and checks the two
 * entry behaviors directly on bare Xamarin.Forms entries. Each scenario signs in and opens a
 * dossier's condition drawing through OpenEtatVehicule. From there it works only on rendered text.
 * Find gives the number of a rendered line, and offsets from that number reach the box or entry
 * beside a label. Line and Modified read lines back from Render. Headings of the form "== Name"
 * mark each navigation step, and a Find result of 0 is treated as not shown.
 */
using System.Linq;
using DorbeNix.Behaviors;
using Xamarin.Forms;
using Xunit;

namespace DorbeNix.Tests
{
    /// <summary>Jobs J16 to J19: the vehicle condition by zone, its extra pages, its save and its deletion.</summary>
    [Collection("App")]
    public class EtatVehiculeJobsTests
    {
        [Fact]
        public void ZonePagesMarkBodyTyreAndLightsAndTheArrowWalksTheZonesToTheLast()
        {
            using var session = new Session();
            var screen = session.Screen;
            session.SignInToHome();
            OpenEtatVehicule(session, "AB-123-CD");
            // Before any zone is opened, the drawing shows all nine zone images, zone1.png to
            // zone9.png.
            Assert.All(Enumerable.Range(1, 9), zone => Assert.Contains($"image zone{zone}.png", screen.Render()));

            screen.Tap(screen.Find("zone1.png"));
            session.Expect("== ZoneAvantGauchePage");
            // Offsets reach the box beside each label on this page: one line above 75% for tyre
            // wear, four lines above Cassure and five lines above Fêlure.
            screen.Tap(screen.Find("75%") - 1);
            screen.Tap(screen.Find("Cassure") - 4);
            screen.Tap(screen.Find("Fêlure") - 5);
            // The arrow visits the other eight zones in this order, so a walk started on the
            // front-left zone ends on the roof.
            foreach (var zone in new[] { "Avant", "AvantDroit", "CoteDroit", "ArriereDroit", "Arriere", "ArriereGauche", "CoteGauche", "Toit" })
            {
                screen.Tap(screen.Find("ic_arrow_next_white_36dp.png"));
                session.Expect($"== Zone{zone}Page");
            }
            // On the last zone the next arrow is gone (Find gives 0) and the valider button is
            // shown in its place.
            Assert.Equal(0, screen.Find("ic_arrow_next_white_36dp.png"));
            Assert.NotEqual(0, screen.Find("valider.png"));

            screen.Tap(screen.Find("car.png"));
            session.Expect("== EclateVehiculePage");
            screen.Tap(screen.Find("zone1.png"));
            session.Expect("== ZoneAvantGauchePage");
            // Reopening the zone after leaving through car.png shows the three boxes still
            // checked.
            Assert.All(new[] { screen.Find("75%") - 1, screen.Find("Cassure") - 4, screen.Find("Fêlure") - 5 },
                box => Assert.Contains("[x]", Line(screen, box)));
            screen.Tap(screen.Find("car.png"));
            session.Expect("== EclateVehiculePage");
            // The tyre wear chosen on the front-left zone also shows as checked on the tyre wear
            // page, so both pages read the same value.
            screen.Tap(screen.Find("[Usure des pneus]"));
            session.Expect("== UsurePneusPage");
            Assert.Contains("[x]", Line(screen, screen.Find("75%") - 1));
        }

        [Fact]
        public void InfoPartsAndCommentPagesKeepTheirValuesAndMarkTheirSectionModified()
        {
            using var session = new Session();
            var screen = session.Screen;
            session.SignInToHome();
            OpenEtatVehicule(session, "AB-123-CD");

            screen.Tap(screen.Find("[Info véhicule]"));
            session.Expect("== InfoVehiculePage");
            // No section button carries the modified mark before anything is changed.
            Assert.DoesNotContain("number_contour.png", screen.Render());
            screen.Tap(screen.Find("50%") - 1);
            screen.Type(screen.Find("Kilométrage") + 1, "12345");
            screen.Tap(screen.Find("Cassure") - 4);
            // Typing 12345 is displayed as 12 345, because the mileage behavior groups digits by
            // thousands, as the last test traces.
            Assert.Contains("entry: 12 345", screen.Render());
            Assert.Contains("[x]", Line(screen, screen.Find("50%") - 1));
            Assert.Contains("[x]", Line(screen, screen.Find("Cassure") - 4));
            // After changes on this page, only one section button carries the mark.
            Assert.Equal(1, Modified(screen));

            screen.Tap(screen.Find("[Autres pièces]"));
            session.Expect("== AutresPiecesPage");
            screen.Tap(screen.Find("Antenne") + 1);
            screen.Type(screen.Find("Code alarme") + 1, "4321");
            Assert.Contains("[x]", Line(screen, screen.Find("Antenne") + 1));
            // Each changed section adds one marked button, so the count is 2 after the parts page.
            Assert.Equal(2, Modified(screen));

            screen.Tap(screen.Find("[Commentaires]"));
            session.Expect("== CommentairesPage");
            // 805 characters are typed, but the counter reads 800/800, so the comment is held to
            // 800 characters.
            screen.Type(screen.Find("Ajouter un commentaire") + 1, new string('a', 805));
            Assert.Contains("800/800", screen.Render());
            Assert.Equal(3, Modified(screen));

            // Back on the parts page, its own button is enabled again.
            screen.Back();
            session.Expect("== AutresPiecesPage");
            Assert.DoesNotContain("(disabled)", screen.Render());
        }

        [Fact]
        public void SaveStoresTheConditionToSendAndLeavingAsksToSaveOrReloads()
        {
            using var session = new Session();
            var screen = session.Screen;
            session.SignInToHome();
            // The home list shows no condition flag before any condition is saved.
            Assert.DoesNotContain("dossier_flag_etat_vehicule.png", screen.Render());
            OpenEtatVehicule(session, "AB-123-CD");
            WriteComment(session, "Portière rayée");
            // Valider saves the condition and returns home. The flag then appears, and the last
            // word on the line after the export icon becomes 1, the count to send.
            screen.Tap(screen.Find("valider.png"));
            session.Expect("== HomePage");
            Assert.Contains("dossier_flag_etat_vehicule.png", screen.Render());
            Assert.Equal("1", Line(screen, screen.Find("menu_export.png") + 1).Trim().Split(' ').Last());

            OpenEtatVehicule(session, "AB-123-CD");
            WriteComment(session, "Oubliée");
            // Answering Non drops Oubliée, so the comment reopened below is still the saved
            // Portière rayée.
            GoHomeAnswering(session, "Non");
            OpenEtatVehicule(session, "AB-123-CD");
            screen.Tap(screen.Find("[Commentaires]"));
            session.Expect("editor: Portière rayée");
            screen.Type(screen.Find("Ajouter un commentaire") + 1, "Rétroviseur cassé");
            // Answering Oui saves the new comment before going home.
            GoHomeAnswering(session, "Oui");

            // After Start, home again shows the flag and the reopened comment is Rétroviseur
            // cassé, so the save outlasts the start.
            screen.Start();
            session.Expect("== HomePage");
            Assert.Contains("dossier_flag_etat_vehicule.png", screen.Render());
            OpenEtatVehicule(session, "AB-123-CD");
            screen.Tap(screen.Find("[Commentaires]"));
            session.Expect("editor: Rétroviseur cassé");
        }

        [Fact]
        public void DeletingTheConditionOfAMobileDossierAfterConfirmation()
        {
            using var session = new Session();
            var screen = session.Screen;
            session.SignInToHome();
            // A new dossier is made from the home add button, choosing the vehicle-condition kind.
            screen.Tap(screen.Find("ajout_photo.png"));
            session.Expect("== PopupMenuCreateDossier");
            screen.Tap(screen.Find("État du véhicule"));
            session.Expect("== CreateDossierPage");
            screen.Type(screen.Find("Immatriculation") + 1, "ZZ-999-ZZ");
            screen.Tap(screen.Find("car.png"));
            session.Expect("== EclateVehiculePage");
            screen.Tap(screen.Find("zone9.png"));
            session.Expect("== ZoneToitPage");
            // On the roof page the Cassure box sits three lines above its label, one line fewer
            // than on the front-left page.
            screen.Tap(screen.Find("Cassure") - 3);
            screen.Tap(screen.Find("car.png"));
            session.Expect("== EclateVehiculePage");
            screen.Tap(screen.Find("valider.png"));
            session.Expect("== HomePage");
            screen.Tap(screen.Find("Dossiers Raltelin Mobile"));
            // The plate typed as ZZ-999-ZZ is listed without dashes among the mobile dossiers.
            session.Expect("ZZ999ZZ");
            Assert.Contains("dossier_flag_etat_vehicule.png", screen.Render());

            OpenEtatVehicule(session, "ZZ999ZZ");
            screen.Tap(screen.Find("smenu_supprimer.png"));
            session.Expect("Êtes-vous sûr de vouloir supprimer");
            // Confirming with OUI deletes the condition and returns home.
            screen.Answer("OUI");

            session.Expect("== HomePage");
            screen.Tap(screen.Find("Dossiers Raltelin Mobile"));
            session.Expect("ZZ999ZZ");
            Assert.DoesNotContain("dossier_flag_etat_vehicule.png", screen.Render());
            OpenEtatVehicule(session, "ZZ999ZZ");
            screen.Tap(screen.Find("zone9.png"));
            session.Expect("== ZoneToitPage");
            // After the deletion the flag is gone, and the reopened roof zone has no checked box.
            Assert.DoesNotContain("[x]", screen.Render());
        }

        [Fact]
        public void MileageTakesDigitsUpToSevenCharactersAndAlarmCodeTenCharacters()
        {
            // Keys types one character at a time, so the behavior judges each new text against the
            // last one it kept.
            Assert.Equal("1 234", Keys(new KilometrageEntryBehavior(), "1234"));
            // Trace: 1, 2 and 3 are kept while a and - are refused. 4, 5 and 6 give 1 234, 12 345
            // and 123 456. The space is refused, and 7 would pass seven characters, so it is
            // refused too.
            Assert.Equal("123 456", Keys(new KilometrageEntryBehavior(), "12a3-456 7"));
            // A typed space is refused, so the text stays 12.
            Assert.Equal("12", Keys(new KilometrageEntryBehavior(), "12 "));
            // Letters, digits, the dash and the space are kept up to ten characters, so e5 is
            // refused.
            Assert.Equal("A1-b2 C3d4", Keys(new CodeAlarmeEntryBehavior(), "A1-b2 C3d4e5"));

            // Pasted, or typed in the middle: seven digits and a letter are refused as typed ones are.
            var entry = new Entry();
            entry.Behaviors.Add(new KilometrageEntryBehavior());
            entry.Text = "1234567";
            // Seven digits set at once are refused, and the text goes back to its earlier value,
            // which is null on a fresh entry.
            Assert.Null(entry.Text);
            entry.Text = "12 345";
            entry.Text = "12a 345";
            // A letter set in the middle of 12 345 is refused, leaving 12 345 in place.
            Assert.Equal("12 345", entry.Text);
        }

        /// <summary>The text of an entry with the behavior after the keys are typed one at a time.</summary>
        static string Keys(Behavior<Entry> behavior, string keys)
        {
            var entry = new Entry();
            entry.Behaviors.Add(behavior);
            foreach (var key in keys)
                entry.Text += key;
            return entry.Text;
        }

        /// <summary>
        /// The plate must already be shown on the current page. The helper opens that dossier's
        /// menu, picks État du véhicule and ends on the drawing.
        /// </summary>
        static void OpenEtatVehicule(Session session, string plate)
        {
            session.Expect(plate);
            session.Screen.Tap(session.Screen.Find(plate));
            session.Expect("== PopupMenuDossier");
            session.Screen.Tap(session.Screen.Find("État du véhicule"));
            session.Expect("== EclateVehiculePage");
        }

        static void WriteComment(Session session, string comment)
        {
            // Opens the comments section from the drawing, then types into the entry one line
            // below the Ajouter un commentaire label.
            session.Screen.Tap(session.Screen.Find("[Commentaires]"));
            session.Expect("== CommentairesPage");
            session.Screen.Type(session.Screen.Find("Ajouter un commentaire") + 1, comment);
        }

        /// <summary>The menu's Accueil, answering the save question.</summary>
        static void GoHomeAnswering(Session session, string answer)
        {
            // Every caller has changed something first, because the helper expects the save
            // question to appear.
            session.Screen.Tap(session.Screen.Find("menu_navigation.png"));
            session.Expect("== PopupMainMenu");
            session.Screen.Tap(session.Screen.Find("Accueil"));
            session.Expect("Voulez-vous sauvegarder ?");
            session.Screen.Answer(answer);
            session.Expect("== HomePage");
        }

        /// <summary>
        /// Picks the single rendered line that starts with the number followed by a space. Single
        /// throws when no line or more than one line matches, so a wrong offset fails the test.
        /// </summary>
        static string Line(Phone.Screen screen, int number) =>
            screen.Render().Split('\n').Single(line => line.TrimStart().StartsWith(number + " "));

        /// <summary>The extra buttons shown with the modified mark.</summary>
        static int Modified(Phone.Screen screen) => screen.Render().Split('\n').Count(line => line.Contains("number_contour.png"));
    }
}
