/*
 * Exercises the storage services on a fresh data folder. A dossier with two photos and a vehicle
 * condition is added, read back, updated and deleted, and the categories are refreshed. The
 * constructor points XDG_DATA_HOME at a new temporary folder before starting a Phone.Screen. The
 * services are then taken from SimpleIoc.Default, so each test starts with only what the start
 * stores. The delete test finally counts rows in nine tables through the ISQLite connection, to
 * show the children went with the dossier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using Xunit;

namespace DorbeNix.Tests
{
    /// <summary>The DAOs through the services that call them, as the program's start joins them, on a fresh data folder.</summary>
    [Collection("App")]
    public class PersistenceTests
    {
        private readonly ICategorieService categorieService;

        public PersistenceTests()
        {
            // This is set before Start so the data is created under the new folder. Tests in the
            // App collection do not run in parallel, which keeps this process-wide variable from
            // clashing.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            new Phone.Screen().Start();
            categorieService = SimpleIoc.Default.GetInstance<ICategorieService>();
        }

        [Fact]
        public void DossierWithPhotosAndVehicleConditionIsSavedReadUpdatedAndDeletedWithItsChildren()
        {
            var dossierService = SimpleIoc.Default.GetInstance<IDossierService>();
            var etatVehiculeService = SimpleIoc.Default.GetInstance<IEtatVehiculeService>();
            // Category 1 and its sub-category 3 are already present right after the start.
            var categorie = categorieService.GetAllCategories().Single(c => c.Id == 1);
            var dossier = new Dossier { Code = "M1", Immatriculation = "AB123CD", DossierMobile = true, EtatVehicule = new EtatVehicule() };
            dossier.Photos.Add(new Photo { Nom = "a.jpg", Md5 = "A1", Size = 10, Dossier = dossier, Categorie = categorie, SousCategorie = categorie.SousCategories.Single(s => s.Id == 3) });
            // The second photo has no sub-category, and the read below maps that to 0 through ?.
            // and ??.
            dossier.Photos.Add(new Photo { Nom = "b.jpg", Md5 = "B2", Size = 20, Dossier = dossier, Categorie = categorie });
            dossier.EtatVehicule.ZoneAVG.Carrosserie.Rayure = true;
            dossier.EtatVehicule.ZoneAVG.Pneu.Usure = "50";
            dossier.EtatVehicule.InfoVehicule.Carburant.NiveauCarburant = "75";
            dossier.EtatVehicule.Commentaire = "Rayure aile";

            dossierService.AddDossier(dossier);
            // The dossier is read back by the Id it holds after AddDossier.
            var read = dossierService.GetDossierById(dossier.Id);

            Assert.Equal(("M1", "AB123CD", true), (read.Code, read.Immatriculation, read.DossierMobile));
            Assert.Equal(new[] { ("a.jpg", "A1", 10L, 1, 3), ("b.jpg", "B2", 20L, 1, 0) },
                read.Photos.Select(p => (p.Nom, p.Md5, p.Size, p.Categorie.Id, p.SousCategorie?.Id ?? 0)));
            // Each read photo points back to the very dossier instance that was read.
            Assert.All(read.Photos, p => Assert.Same(read, p.Dossier));
            Assert.True(read.EtatVehicule.ZoneAVG.Carrosserie.Rayure);
            Assert.Equal("50", read.EtatVehicule.ZoneAVG.Pneu.Usure);
            Assert.Equal("75", read.EtatVehicule.InfoVehicule.Carburant.NiveauCarburant);
            Assert.Equal("Rayure aile", read.EtatVehicule.Commentaire);
            Assert.Equal(9, read.EtatVehicule.Zones.Count);
            // A condition that has just been read is not Modified, and it holds all nine zones.
            Assert.False(read.EtatVehicule.Modified);
            // SameId compares by Id, because the listed dossiers are different instances from the
            // one read.
            Assert.Contains(read, dossierService.GetAllDossierMobile(), new SameId());
            Assert.DoesNotContain(read, dossierService.GetAllDossierAriane(), new SameId());

            // Removing b.jpg from the list and then updating must delete its row, so the next read
            // holds only a.jpg.
            read.Photos.RemoveAll(p => p.Nom == "b.jpg");
            read.EtatVehicule.ZoneAVG.Carrosserie.Rayure = false;
            read.EtatVehicule.CodeAlarme = "1234";
            dossierService.UpdateDossier(read);

            var updated = dossierService.GetDossierById(dossier.Id);
            Assert.Equal(new[] { "a.jpg" }, updated.Photos.Select(p => p.Nom));
            var etatVehicule = etatVehiculeService.GetEtatVehiculeById(updated.EtatVehicule.Id);
            Assert.False(etatVehicule.ZoneAVG.Carrosserie.Rayure);
            Assert.Equal("1234", etatVehicule.CodeAlarme);
            // The loaded body part points back to the same zone object that owns it.
            Assert.Same(etatVehicule.ZoneAVG, etatVehicule.ZoneAVG.Carrosserie.Zone);

            dossierService.DeleteDossier(updated);

            Assert.Null(dossierService.GetDossierById(dossier.Id));
            var connection = DependencyService.Get<ISQLite>().GetConnection();
            // All nine tables are empty after the delete, so the photos, the condition and each of
            // its parts went with the dossier.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 }, new[] {
                connection.Table<Photo>().Count(), connection.Table<EtatVehicule>().Count(), connection.Table<Zone>().Count(),
                connection.Table<Carrosserie>().Count(), connection.Table<Pneu>().Count(), connection.Table<Feux>().Count(),
                connection.Table<InfoVehicule>().Count(), connection.Table<Carburant>().Count(), connection.Table<PareBrise>().Count() });
        }

        [Fact]
        public void CategoriesRefreshedTwiceStayFour()
        {
            // The start has already stored the categories. Refreshing again must not duplicate
            // them, so category ids stay 1 to 4 and sub-category ids 1 to 17, each appearing once.
            categorieService.RefreshCategories();

            var categories = categorieService.GetAllCategories();
            Assert.Equal(new[] { 1, 2, 3, 4 }, categories.Select(c => c.Id).OrderBy(id => id));
            Assert.Equal(Enumerable.Range(1, 17), categories.SelectMany(c => c.SousCategories).Select(s => s.Id).OrderBy(id => id));
        }

        private class SameId : IEqualityComparer<Dossier>
        {
            /// <summary>
            /// Two dossiers are equal when their Ids match. The hash is the Id, so it agrees with
            /// Equals.
            /// </summary>
            public bool Equals(Dossier x, Dossier y) => x.Id == y.Id;

            public int GetHashCode(Dossier dossier) => dossier.Id;
        }
    }
}
