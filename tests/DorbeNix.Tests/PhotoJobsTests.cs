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
        private readonly string _images = Directory.CreateTempSubdirectory().FullName;

        /// <summary>A JPEG of the given size, written to the test's folder.</summary>
        private string Jpeg(string name, int width, int height)
        {
            var path = Path.Combine(_images, name);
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

        private static string[] Lines(Session session) =>
            session.Screen.Render().Split('\n').Select(line => line.Trim()).Select(line => line.Substring(line.IndexOf(' ') + 1).Trim()).ToArray();

        /// <summary>The line shown right after the first line that is exactly the label (a category's or sub-category's count).</summary>
        private static string After(Session session, string label)
        {
            var lines = Lines(session);
            return lines[Array.IndexOf(lines, label) + 1];
        }

        private static void Tap(Session session, string text) => session.Screen.Tap(session.Screen.Find(text));

        private static string Dossier(string code) => Path.Combine(ConstantList.RootFolder, code, "images");

        /// <summary>Home, the dossier's menu, then its photo entry (EAD or EAD SELNETEC).</summary>
        private static void OpenPhotos(Session session, string immatriculation, string entry)
        {
            session.SignInToHome();
            session.Expect(immatriculation);
            Tap(session, immatriculation);
            session.Expect(entry);
            Tap(session, entry);
        }

        [Fact]
        public void J13_APhotoTakenOrPickedIsWrittenRecordedAndCategorised()
        {
            using (var session = new Session())
            {
                session.Screen.Files.Enqueue(Jpeg("camera.jpg", 1600, 1200));
                OpenPhotos(session, "EF-456-GH", "EAD");
                session.Expect("== PopupCategorie");
                Tap(session, "Identification");
                session.Expect("== IdentificationCategoriePage");

                var name = Path.GetFileName(Directory.GetFiles(Dossier("240102")).Single());
                using (var codec = SKCodec.Create(Path.Combine(Dossier("240102"), "thumbnail", name)))
                    Assert.Equal(new SKSizeI(500, 500), codec.Info.Size);
                Assert.Empty(Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "Pictures", "Raltelin")));
                var photo = SimpleIoc.Default.GetInstance<IDossierService>().GetAllDossierAriane().Single(dossier => dossier.Code == "240102").PhotosMobile.Single();
                var image = Path.Combine(Dossier("240102"), name);
                Assert.Equal((name, Md5Calculator.CalculateMd5(image), new FileInfo(image).Length, 1), (photo.Nom, photo.Md5, photo.Size, photo.CategorieId));
                Assert.InRange(photo.Dateprisevue, DateTime.Now.AddMinutes(-1), DateTime.Now);

                // The gallery: a picture, the same picture again, and a file that is not an image.
                var picked = Jpeg("picked.jpg", 800, 600);
                session.Screen.Files.Enqueue(picked);
                session.Screen.Files.Enqueue(picked);
                File.WriteAllText(Path.Combine(_images, "note.jpg"), "not an image");
                session.Screen.Files.Enqueue(Path.Combine(_images, "note.jpg"));
                Tap(session, "image dossier.png");
                session.Expect("== PhotoListPage");
                Tap(session, "btn_galery.png");
                session.Expect("== PopupCategorie");
                Assert.Equal("(1)", After(session, "Identification"));
                Tap(session, "Sinistre");
                Tap(session, "image dossier.png");
                session.Expect("thumbnail/picked.jpg");
                Tap(session, "btn_galery.png");
                session.Expect("== PhotoListPage");
                Tap(session, "btn_galery.png");
                session.Expect("Format de photo invalide.");
                session.Screen.Answer("1");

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
                Assert.Equal("3", home[Array.IndexOf(home, "AB-123-CD") - 2]);
                Tap(session, "AB-123-CD");
                Tap(session, "EAD SELNETEC");
                session.Expect("== CategorieListPage");
                Assert.Equal("2/8", After(session, "Identification"));
                Assert.Equal("1/4", After(session, "Sinistre"));

                // A sub-category the back-office already holds a photo of opens its list, with that count.
                Tap(session, "Identification");
                Tap(session, "Vue d'ensemble");
                session.Expect("== PhotoListPage");
                Assert.Equal("1", After(session, "1/1"));
                Assert.Equal("photo présente dans votre dossier de chiffrage", After(session, "1"));

                session.Screen.Files.Enqueue(Jpeg("avd.jpg", 1200, 900));
                Tap(session, "btn_categories.png");
                Tap(session, "Identification");
                Tap(session, "3/4 AVD");
                session.Expect("== IdentificationCategoriePage");
                Assert.Equal("1/1", After(session, "3/4 AVD"));
            }
        }

        [Fact]
        public void J15_APhotoIsMovedToAnotherCategoryDeletedAndThenAllAreDeleted()
        {
            using (var session = new Session())
            {
                session.Screen.Files.Enqueue(Jpeg("first.jpg", 1000, 750));
                OpenPhotos(session, "EF-456-GH", "EAD");
                Tap(session, "Identification");
                session.Screen.Files.Enqueue(Jpeg("second.jpg", 1000, 750));
                Tap(session, "ajout_photo.png");
                Tap(session, "Identification");
                Tap(session, "image dossier.png");
                session.Expect("== PhotoListPage");
                var first = Path.GetFileName(Directory.GetFiles(Dossier("240102")).OrderBy(file => file).First());

                Tap(session, "thumbnail/" + first);
                session.Expect("== PhotoDetailPage");
                Tap(session, "annuler.png");
                Tap(session, "Administratif");
                session.Expect("== PhotoDetailPage");
                Assert.Contains("Administratif", Lines(session));

                session.Screen.AlertAnswers.Enqueue("2");
                Tap(session, "supprimer.png");
                session.Expect("== PhotoListPage");
                Assert.False(File.Exists(Path.Combine(Dossier("240102"), first)));
                Assert.False(File.Exists(Path.Combine(Dossier("240102"), "thumbnail", first)));
                Assert.Single(Directory.GetFiles(Dossier("240102")));

                session.Screen.AlertAnswers.Enqueue("2");
                Tap(session, "smenu_supprimer.png");
                session.Expect("== HomePage");
                Assert.False(Directory.Exists(Dossier("240102")));
                var home = Lines(session);
                Assert.Equal("0", home[Array.IndexOf(home, "EF-456-GH") - 2]);
            }
        }

        [Fact]
        public void SelnetecCategoryCountsFollowAnAddAMoveAndADelete()
        {
            using (var session = new Session())
            {
                session.Screen.Files.Enqueue(Jpeg("one.jpg", 1200, 900));
                session.Screen.Files.Enqueue(Jpeg("two.jpg", 1200, 900));
                OpenPhotos(session, "AB-123-CD", "EAD SELNETEC");
                session.Expect("== CategorieListPage");
                Tap(session, "Identification");
                Tap(session, "3/4 AVD");
                session.Expect("== IdentificationCategoriePage");
                Tap(session, "ajout_photo.png");
                session.Expect("2/1");
                Tap(session, "image dossier.png");
                Tap(session, "btn_categories.png");
                Assert.Equal("4/8", After(session, "Identification"));
                Assert.Equal("1/4", After(session, "Sinistre"));

                // Move one photo of 3/4 AVD to Sinistre / Elément endommagé.
                Tap(session, "Identification");
                Tap(session, "3/4 AVD");
                session.Expect("== PhotoListPage");
                Tap(session, "thumbnail/");
                session.Expect("== PhotoDetailPage");
                Tap(session, "3/4 AVD");
                session.Expect("Modifier la catégorie");
                Tap(session, "Sinistre");
                Tap(session, "Elément endommagé");
                session.Expect("== PhotoDetailPage");
                Tap(session, "image dossier.png");
                Tap(session, "btn_categories.png");
                Assert.Equal("3/8", After(session, "Identification"));
                Assert.Equal("2/4", After(session, "Sinistre"));

                // Delete the photos of that sub-category.
                Tap(session, "Sinistre");
                Tap(session, "Elément endommagé");
                session.Expect("== PhotoListPage");
                session.Screen.AlertAnswers.Enqueue("2");
                Tap(session, "smenu_supprimer.png");
                session.Expect("== CategorieListPage");
                Assert.Equal("3/8", After(session, "Identification"));
                Assert.Equal("1/4", After(session, "Sinistre"));
                Assert.Single(Directory.GetFiles(Dossier("240101")));
                Assert.Single(Directory.GetFiles(Path.Combine(Dossier("240101"), "thumbnail")));
            }
        }
    }
}
