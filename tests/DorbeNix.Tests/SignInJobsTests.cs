/*
 * Drives the app's sign-in jobs through a Session. Each test starts its own server and phone data
 * folder, taps and types on rendered elements, and waits for text with Expect. It then checks page
 * headers such as "== HomePage", the values kept in Settings and, in the first test, the
 * categories registered in SimpleIoc. Expect waits up to Session.Timeout, while Render and Find
 * read the screen at once, so each direct assertion comes after a wait for the same page. The
 * "App" collection keeps these tests from running alongside the other app tests.
 */
using System.Linq;
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Views;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using Xunit;

namespace DorbeNix.Tests
{
    /// <summary>Jobs J0 to J7: start, sign-in, help, server address, terms, help slides, terms page and main menu.</summary>
    [Collection("App")]
    public class SignInJobsTests
    {
        [Fact]
        public void StartShowsSignInWithCategoriesThenAfterTermsOpensHomeWithLocalDossiers()
        {
            using var session = new Session();
            Assert.StartsWith("== AuthenticationPage", session.Screen.Render());
            // Both sides are sorted, so the service's order does not matter; this is checked
            // before any sign-in.
            Assert.Equal(new[] { "Administratif", "Identification", "Sinistre", "État du véhicule" }.OrderBy(name => name),
                SimpleIoc.Default.GetInstance<ICategorieService>().GetAllCategories().Select(categorie => categorie.Name).OrderBy(name => name));
            session.SignInToHome();
            session.Expect("IJ-789-KL");

            // A new process with the server gone: only the dossiers stored on the phone can show.
            session.Server.StopAsync().Wait();
            // Starts again on the same XDG_DATA_HOME that the Session set, so the phone reads the
            // data it stored during the first run.
            session.Screen.Start();

            var page = session.Screen.Render();
            Assert.StartsWith("== HomePage", page);
            Assert.All(new[] { "AB-123-CD", "EF-456-GH", "IJ-789-KL" }, plate => Assert.Contains(plate, page));
        }

        [Fact]
        public void FirstSignInOpensTheTermsAndALaterOneFromMyAccountOpensHome()
        {
            using var session = new Session();
            session.SignIn();
            session.Expect("J'ACCEPTE");
            session.Screen.Tap(session.Screen.Find("[J'ACCEPTE]"));
            session.Expect("Passer");
            session.Screen.Tap(session.Screen.Find("Passer"));
            session.Expect("== HomePage");

            session.Screen.Tap(session.Screen.Find("menu_navigation.png"));
            session.Screen.Tap(session.Screen.Find("Mon Compte"));
            session.Expect("== AuthenticationPage");
            // Valider is tapped with the fields as they were left; this second sign-in goes
            // straight to HomePage, with no terms or help slides.
            session.Screen.Tap(session.Screen.Find("[Valider]"));

            session.Expect("== HomePage");
            // Login, password and garage code are kept in Settings, yet the plain password must
            // not appear in Settings.json under XDG_DATA_HOME.
            Assert.Equal(("garage.dupont", "Dupont2026", "G1001"), (Settings.Login, Settings.Password, Settings.CodeGarage));
            Assert.DoesNotContain("Dupont2026", System.IO.File.ReadAllText(System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Settings.json")));
        }

        [Fact]
        public void SignInRefusesEmptyFieldsWrongPasswordEndedSubscriptionAndOldVersion()
        {
            using var session = new Session();
            var screen = session.Screen;
            // With both fields empty, Valider gives the input-check alert; Answer("1") answers it
            // so that the next step can go on.
            screen.Tap(screen.Find("[Valider]"));
            session.Expect("Veuillez vérifier votre saisie.");
            screen.Answer("1");

            // A wrong password gives the same message as empty fields.
            session.SignIn(password: "Dupont2025");
            session.Expect("Veuillez vérifier votre saisie.");
            screen.Answer("1");

            // The garage.ancien account signs in correctly but is refused with the
            // ended-subscription message.
            screen.Type(screen.Find("Identifiant") + 1, "garage.ancien");
            screen.Type(screen.Find("Mot de passe") + 1, "Ancien2024");
            screen.Tap(screen.Find("[Valider]"));
            session.Expect("Votre abonnement est terminé.");
            screen.Answer("1");

            ((ArianeServer.Donnees)session.Server.Services.GetService(typeof(ArianeServer.Donnees))).VersionMinimum = "2.0";
            screen.Type(screen.Find("Identifiant") + 1, "garage.dupont");
            screen.Type(screen.Find("Mot de passe") + 1, "Dupont2026");
            screen.Tap(screen.Find("[Valider]"));
            session.Expect("La version 1.0 de l'application n'est plus acceptée.");
            screen.Answer("1");
            session.Expect("market://details");

            Assert.StartsWith("== AuthenticationPage", screen.Render());
            Assert.False(Settings.IsConnected);
        }

        [Fact]
        public void HelpPopupOpensAndCloses()
        {
            using var session = new Session();
            session.Screen.Tap(session.Screen.Find("[?]"));
            session.Expect("== PopupInfoConnection");

            session.Screen.Tap(session.Screen.Find("[Fermer]"));

            Assert.StartsWith("== AuthenticationPage", session.Screen.Render());
        }

        [Fact]
        public void TwentyLogoTapsShowTheServerAddressWhichXResetsAndSignInStores()
        {
            using var session = new Session();
            var screen = session.Screen;
            for (var tap = 0; tap < 20; tap++)
            {
                // The address field is absent before each of the first 20 taps, so it only shows
                // after the 20th.
                Assert.Equal(0, screen.Find("Ariane URL"));
                screen.Tap(screen.Find("logo_config.png"));
            }
            screen.Type(screen.Find("Ariane URL") + 1, session.Address);
            // [x] puts back the default EnvironmentList.ArianeUrl and leaves ArianeHiddenUrl
            // empty; only a sign-in stores an address.
            screen.Tap(screen.Find("[x]"));
            Assert.Contains("entry: " + EnvironmentList.ArianeUrl, screen.Render());
            Assert.Equal("", Settings.ArianeHiddenUrl);

            // SignIn taps the logo 20 more times and types the address again; it is stored once
            // the sign-in succeeds.
            session.SignIn();

            session.Expect("J'ACCEPTE");
            Assert.Equal(session.Address, Settings.ArianeHiddenUrl);
        }

        [Fact]
        public void RefusingTheTermsClearsTheSessionAndAcceptingThemOpensHomeAndTheHelpSlides()
        {
            using var session = new Session();
            var screen = session.Screen;
            session.SignIn();
            session.Expect("J'ACCEPTE");
            // Closing the terms goes back to sign-in and clears the connected and accepted flags
            // and the password, so only the password is typed again.
            screen.Tap(screen.Find("annuler_black.png"));
            session.Expect("== AuthenticationPage");
            Assert.Equal((false, false, ""), (Settings.IsConnected, Settings.IsCGUAccepted, Settings.Password));

            screen.Type(screen.Find("Mot de passe") + 1, "Dupont2026");
            screen.Tap(screen.Find("[Valider]"));
            session.Expect("J'ACCEPTE");
            screen.Tap(screen.Find("[J'ACCEPTE]"));

            // Accepting the terms opens the help slides on top of HomePage, which becomes the
            // navigation root.
            session.Expect("== IntroductionPage");
            Assert.IsType<HomePage>(((NavigationPage)Application.Current.MainPage).RootPage);
            Assert.True(Settings.IsAlreadyConnectedAndCGUAccepted);
        }

        [Fact]
        public void HelpSlidesFromTheMenuSwipeOneAtATimeAndReturnHomeOnPasser()
        {
            using var session = new Session();
            session.SignInToHome();
            session.Screen.Tap(session.Screen.Find("menu_navigation.png"));
            session.Screen.Tap(session.Screen.Find("Aide"));
            session.Expect("aide_page_01.png");

            // Five left swipes starting from slide 01 go through 02 to 05. The last swipe stays on
            // 05, since there is no slide after it.
            foreach (var slide in new[] { "02", "03", "04", "05", "05" })
            {
                session.Screen.Swipe(session.Screen.Find("carousel"), "left");
                Assert.Contains("image aide_page_" + slide + ".png", session.Screen.Render());
            }
            // A right swipe moves back one slide, from 05 to 04.
            session.Screen.Swipe(session.Screen.Find("aide_page_05.png"), "right");
            Assert.Contains("image aide_page_04.png", session.Screen.Render());

            session.Screen.Tap(session.Screen.Find("Passer"));

            session.Expect("== HomePage");
            // Passer returns to HomePage as the only page on the navigation stack.
            Assert.Single(Application.Current.MainPage.Navigation.NavigationStack);
        }

        [Fact]
        public void TermsPageFromTheMenuShowsTheTermsAndReturnsHome()
        {
            using var session = new Session();
            session.SignInToHome();
            session.Screen.Tap(session.Screen.Find("menu_navigation.png"));
            session.Screen.Tap(session.Screen.Find("Confidentialité"));
            session.Expect("== CGUPage");
            // The page must show the terms image.
            Assert.Contains("ATM_CGU__800_10.png", session.Screen.Render());

            // The home icon in the navigation bar returns from the terms page.
            session.Screen.Tap(session.Screen.Find("nav_accueil_white.png"));

            session.Expect("== HomePage");
        }

        [Fact]
        public void MainMenuEntriesEachReachTheirPage()
        {
            using var session = new Session();
            session.SignInToHome();
            // The last entry, Accueil, is taken from the terms page, where the one before leaves.
            foreach (var (entry, page) in new[] { ("Mon Compte", "== AuthenticationPage"), ("Aide", "== IntroductionPage"), ("Confidentialité", "== CGUPage"), ("Accueil", "== HomePage") })
            {
                session.Screen.Tap(session.Screen.Find("menu_navigation.png"));
                session.Expect("== PopupMainMenu");
                session.Screen.Tap(session.Screen.Find(entry));
                session.Expect(page);
                // Mon Compte and Aide are left with Back. Confidentialité stays on CGUPage, and
                // the menu is opened from there for Accueil.
                if (entry == "Mon Compte" || entry == "Aide")
                    session.Screen.Back();
            }
        }
    }
}
