/*
 * Runs the photo scenarios through a Session and checks three things: what is rendered, what lands
 * on disk, and the dossier records. Image files are queued on Screen.Files before the tap that
 * takes or picks them. Confirmations are answered either after they show, with Answer, or queued
 * ahead of the tap in AlertAnswers. Lines and After read rendered text with line numbers stripped,
 * Dossier builds a dossier code's images folder, and OpenPhotos goes from sign-in to a dossier's
 * photo entry. One test drives PinchAndPanContainer on its own.
 */
using System;
using System.IO;
using System.Linq;
using DorbeNix.Common;
using DorbeNix.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using SkiaSharp;
using Xunit;

namespace DorbeNix.Tests
{
    /// <summary>J13 to J15: photos taken or picked, categorised, listed, viewed and deleted, as a user does it on the phone.</summary>
    [Collection("App")]
    public class PhotoJobsTests
    {
        private static string[] Lines(Session session) =>
            session.Screen.Render().Split('\n').Select(line => line.Trim()).Select(line => line.Substring(line.IndexOf(' ') + 1).Trim()).ToArray();

        /// <summary>The line shown right after the first line that is exactly the label (a category's or sub-category's count).</summary>
        private static string After(Session session, string label)
        {
            var lines = Lines(session);
            // When the label is absent, IndexOf gives -1, so the method returns the first line
            // instead of failing.
            return lines[Array.IndexOf(lines, label) + 1];
        }

        /// <summary>
        /// A dossier's photos go to RootFolder/code/images, with thumbnails in its thumbnail
        /// subfolder.
        /// </summary>
        private static string Dossier(string code) => Path.Combine(ConstantList.RootFolder, code, "images");

        /// <summary>Home, the dossier's menu, then its photo entry (EAD or EAD SELNETEC).</summary>
        private static void OpenPhotos(Session session, string immatriculation, string entry)
        {
            session.SignInToHome();
            session.Expect(immatriculation);
            session.Tap(immatriculation);
            session.Expect(entry);
            session.Tap(entry);
        }

        [Fact]
        public void J13_APhotoTakenOrPickedIsWrittenRecordedAndCategorised()
        {
            using (var session = new Session())
            {
                // The camera file is queued first, because the EAD entry takes a picture straight
                // away and only then asks for its category.
                session.Screen.Files.Enqueue(Session.Jpeg("camera.jpg", 1600, 1200));
                OpenPhotos(session, "EF-456-GH", "EAD");
                session.Expect("== PopupCategorie");
                session.Tap("Identification");
                session.Expect("== IdentificationCategoriePage");

                // The photo for EF-456-GH is written under dossier 240102, whose folder must hold
                // exactly this one image.
                var name = Path.GetFileName(Directory.GetFiles(Dossier("240102")).Single());
                using (var codec = SKCodec.Create(Path.Combine(Dossier("240102"), "thumbnail", name)))
                    Assert.Equal(new SKSizeI(500, 500), codec.Info.Size);
                // Nothing is left in the Pictures/Raltelin folder under the data home.
                Assert.Empty(Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Pictures", "Raltelin")));
                var photo = SimpleIoc.Default.GetInstance<IDossierService>().GetAllDossierAriane().Single(dossier => dossier.Code == "240102").PhotosMobile.Single();
                var image = Path.Combine(Dossier("240102"), name);
                // The record holds the written file's name, its MD5 and its byte length, and
                // category 1, the Identification chosen above.
                Assert.Equal((name, Md5Calculator.CalculateMd5(image), new FileInfo(image).Length, 1), (photo.Nom, photo.Md5, photo.Size, photo.CategorieId));
                // Dateprisevue falls within the last minute, so it is the time the photo was
                // taken.
                Assert.InRange(photo.Dateprisevue, DateTime.Now.AddMinutes(-1), DateTime.Now);

                // The gallery: a picture, the same picture again, and a file that is not an image.
                var picked = Session.Jpeg("picked.jpg", 800, 600);
                session.Screen.Files.Enqueue(picked);
                session.Screen.Files.Enqueue(picked);
                var note = Path.Combine(Path.GetDirectoryName(picked), "note.jpg");
                File.WriteAllText(note, "not an image");
                session.Screen.Files.Enqueue(note);
                session.Tap("image dossier.png");
                session.Expect("== PhotoListPage");
                session.Tap("btn_galery.png");
                session.Expect("== PopupCategorie");
                // The category popup shows (1) for Identification, counting the camera photo.
                Assert.Equal("(1)", After(session, "Identification"));
                session.Tap("Sinistre");
                session.Tap("image dossier.png");
                session.Expect("thumbnail/picked.jpg");
                // Picking the same picture again goes back to the list without asking for a
                // category.
                session.Tap("btn_galery.png");
                session.Expect("== PhotoListPage");
                session.Tap("btn_galery.png");
                // The text file named .jpg raises the invalid format alert, which is answered with
                // 1.
                session.Expect("Format de photo invalide.");
                session.Screen.Answer("1");

                // Only two items are listed and only two files exist, so the repeat and the
                // non-image added nothing.
                Assert.Equal(2, Lines(session).Count(line => line == "item:"));
                Assert.Equal(new[] { name, "picked.jpg" }, Directory.GetFiles(Dossier("240102")).Select(Path.GetFileName).OrderBy(file => file));
            }
        }

        [Fact]
        public void J14_ASelnetecDossierListsItsCategoriesAndOpensTheCameraOnAnEmptySubCategory()
        {
            using (var session = new Session())
            {
                session.SignInToHome();
                session.Expect("AB-123-CD");
                var home = Lines(session);
                // Two lines above the plate, the home list shows the dossier's photo count, 3
                // here.
                Assert.Equal("3", home[Array.IndexOf(home, "AB-123-CD") - 2]);
                session.Tap("AB-123-CD");
                session.Tap("EAD SELNETEC");
                session.Expect("== CategorieListPage");
                // Before any change, Identification shows 2/8 and Sinistre 1/4. The first number
                // follows the photos in the category, as the last test shows.
                Assert.Equal("2/8", After(session, "Identification"));
                Assert.Equal("1/4", After(session, "Sinistre"));

                // A sub-category the back-office already holds a photo of opens its list, with that count.
                session.Tap("Identification");
                session.Tap("Vue d'ensemble");
                session.Expect("== PhotoListPage");
                // The list shows 1 under 1/1, followed by the notice that the photo is in the
                // costing dossier.
                Assert.Equal("1", After(session, "1/1"));
                Assert.Equal("photo présente dans votre dossier de chiffrage", After(session, "1"));

                // 3/4 AVD has no photo, so tapping it opens the camera at once with this queued
                // file, and its count becomes 1/1.
                session.Screen.Files.Enqueue(Session.Jpeg("avd.jpg", 1200, 900));
                session.Tap("btn_categories.png");
                session.Tap("Identification");
                session.Tap("3/4 AVD");
                session.Expect("== IdentificationCategoriePage");
                Assert.Equal("1/1", After(session, "3/4 AVD"));
            }
        }

        [Fact]
        public void J15_APhotoIsMovedToAnotherCategoryDeletedAndThenAllAreDeleted()
        {
            using (var session = new Session())
            {
                session.Screen.Files.Enqueue(Session.Jpeg("first.jpg", 1000, 750));
                OpenPhotos(session, "EF-456-GH", "EAD");
                session.Tap("Identification");
                session.Screen.Files.Enqueue(Session.Jpeg("second.jpg", 1000, 750));
                session.Tap("ajout_photo.png");
                session.Tap("Identification");
                session.Tap("image dossier.png");
                session.Expect("== PhotoListPage");
                // File names are sorted, and the first one is the photo opened through its
                // thumbnail and moved.
                var first = Path.GetFileName(Directory.GetFiles(Dossier("240102")).OrderBy(file => file).First());

                session.Tap("thumbnail/" + first);
                session.Expect("== PhotoDetailPage");
                session.Tap("annuler.png");
                session.Tap("Administratif");
                session.Expect("== PhotoDetailPage");
                // The detail page now shows Administratif as the photo's category.
                Assert.Contains("Administratif", Lines(session));

                // The answer is queued before the tap so the confirmation that the tap raises gets
                // 2.
                session.Screen.AlertAnswers.Enqueue("2");
                session.Tap("supprimer.png");
                session.Expect("== PhotoListPage");
                Assert.False(File.Exists(Path.Combine(Dossier("240102"), first)));
                Assert.False(File.Exists(Path.Combine(Dossier("240102"), "thumbnail", first)));
                // Deleting one photo removes both its image and its thumbnail and leaves the other
                // photo in place.
                Assert.Single(Directory.GetFiles(Dossier("240102")));

                session.Screen.AlertAnswers.Enqueue("2");
                session.Tap("smenu_supprimer.png");
                session.Expect("== HomePage");
                // Deleting all photos removes the dossier's images folder, and the home count
                // drops to 0.
                Assert.False(Directory.Exists(Dossier("240102")));
                var home = Lines(session);
                Assert.Equal("0", home[Array.IndexOf(home, "EF-456-GH") - 2]);
            }
        }

        [Fact]
        public void AZoomedPhotoDraggedRightOrDownStaysOverItsArea()
        {
            var photo = new Xamarin.Forms.BoxView();
            var container = new CustomViews.PinchAndPanContainer { Content = photo };
            photo.Layout(new Xamarin.Forms.Rectangle(0, 0, 300, 200));
            photo.Scale = 2;

            // The 300×200 view at scale 2 is dragged 50 right and 50 down from translation 0. Its
            // left and top edges are already in place, so the drag is clamped and both
            // translations stay 0.
            container.OnPanUpdated(container, new Xamarin.Forms.PanUpdatedEventArgs(Xamarin.Forms.GestureStatus.Running, 1, 50, 50));

            Assert.Equal((0.0, 0.0), (photo.TranslationX, photo.TranslationY));
        }

        [Fact]
        public void SelnetecCategoryCountsFollowAnAddAMoveAndADelete()
        {
            using (var session = new Session())
            {
                // Two files are queued: one for the camera that the empty 3/4 AVD opens, and one
                // for the add button.
                session.Screen.Files.Enqueue(Session.Jpeg("one.jpg", 1200, 900));
                session.Screen.Files.Enqueue(Session.Jpeg("two.jpg", 1200, 900));
                OpenPhotos(session, "AB-123-CD", "EAD SELNETEC");
                session.Expect("== CategorieListPage");
                session.Tap("Identification");
                session.Tap("3/4 AVD");
                session.Expect("== IdentificationCategoriePage");
                session.Tap("ajout_photo.png");
                // 3/4 AVD now shows 2/1, holding both new photos.
                session.Expect("2/1");
                session.Tap("image dossier.png");
                session.Tap("btn_categories.png");
                // Identification goes from 2/8 to 4/8 with the two new photos, while Sinistre is
                // unchanged.
                Assert.Equal("4/8", After(session, "Identification"));
                Assert.Equal("1/4", After(session, "Sinistre"));

                // Move one photo of 3/4 AVD to Sinistre / Elément endommagé.
                session.Tap("Identification");
                session.Tap("3/4 AVD");
                session.Expect("== PhotoListPage");
                // Taps the first thumbnail in the list.
                session.Tap("thumbnail/");
                session.Expect("== PhotoDetailPage");
                session.Tap("3/4 AVD");
                session.Expect("Modifier la catégorie");
                session.Tap("Sinistre");
                session.Tap("Elément endommagé");
                session.Expect("== PhotoDetailPage");
                session.Tap("image dossier.png");
                session.Tap("btn_categories.png");
                // Moving one photo takes it out of Identification (4/8 to 3/8) and adds it to
                // Sinistre (1/4 to 2/4).
                Assert.Equal("3/8", After(session, "Identification"));
                Assert.Equal("2/4", After(session, "Sinistre"));

                // Delete the photos of that sub-category.
                session.Tap("Sinistre");
                session.Tap("Elément endommagé");
                session.Expect("== PhotoListPage");
                session.Screen.AlertAnswers.Enqueue("2");
                session.Tap("smenu_supprimer.png");
                session.Expect("== CategorieListPage");
                Assert.Equal("3/8", After(session, "Identification"));
                // Deleting the moved photo brings Sinistre back to 1/4, and folder 240101 keeps
                // one image and one thumbnail.
                Assert.Equal("1/4", After(session, "Sinistre"));
                Assert.Single(Directory.GetFiles(Dossier("240101")));
                Assert.Single(Directory.GetFiles(Path.Combine(Dossier("240101"), "thumbnail")));
            }
        }
    }
}
