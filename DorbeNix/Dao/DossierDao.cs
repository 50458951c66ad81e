using System.Collections.Generic;
using System.Linq;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using SQLiteNetExtensions.Extensions;

namespace DorbeNix.Dao
{
    /// <summary>
    /// Dossiers stored with their whole graph: photos (with their category and sub-category) and
    /// the vehicle condition with all its parts.
    /// </summary>
    public class DossierDao : AbstractDao, IDossierDao
    {
        /// <summary>
        /// Sets the Ids of the dossier and of everything it holds.
        /// </summary>
        public void AddDossier(Dossier dossier)
        {
            Connection.RunInTransaction(() => Connection.InsertWithChildren(dossier, recursive: true));
        }

        /// <summary>
        /// Stores the dossier as it is in memory: photos it no longer holds are deleted, and so is
        /// a vehicle condition it dropped or replaced.
        /// </summary>
        public Dossier UpdateDossier(Dossier dossier)
        {
            Connection.RunInTransaction(() =>
            {
                var stored = Connection.GetWithChildren<Dossier>(dossier.Id);
                if (stored != null)
                {
                    foreach (var photo in stored.Photos.Where(p => !dossier.Photos.Any(kept => kept.Id == p.Id)))
                        Connection.Delete(photo, recursive: true);
                    if (stored.EtatVehicule != null && stored.EtatVehicule.Id != dossier.EtatVehicule?.Id)
                        Connection.Delete(stored.EtatVehicule, recursive: true);
                }
                Connection.InsertOrReplaceWithChildren(dossier, recursive: true);
            });
            return dossier;
        }

        public List<Dossier> GetAllDossierMobile()
        {
            return Read(Connection.GetAllWithChildren<Dossier>(d => d.DossierMobile == true, recursive: true));
        }

        public List<Dossier> GetAllDossierAriane()
        {
            return Read(Connection.GetAllWithChildren<Dossier>(d => d.DossierMobile == false, recursive: true));
        }

        public Dossier GetDossierById(int id)
        {
            var dossier = Connection.GetWithChildren<Dossier>(id, recursive: true);
            if (dossier != null)
                Read(new List<Dossier> { dossier });
            return dossier;
        }

        public void DeleteDossier(Dossier dossier)
        {
            Connection.RunInTransaction(() => Connection.Delete(dossier, recursive: true));
        }

        public void DeleteAllDossiers()
        {
            Connection.RunInTransaction(() =>
            {
                foreach (var dossier in Connection.Table<Dossier>().ToList())
                    Connection.Delete(dossier, recursive: true);
            });
        }

        /// <summary>
        /// A vehicle condition just read holds no change to save.
        /// </summary>
        private static List<Dossier> Read(List<Dossier> dossiers)
        {
            foreach (var dossier in dossiers.Where(d => d.EtatVehicule != null))
                dossier.EtatVehicule.ClearModified();
            return dossiers;
        }
    }
}
