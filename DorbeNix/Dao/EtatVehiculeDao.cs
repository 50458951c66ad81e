using DorbeNix.Interfaces;
using DorbeNix.Models;
using SQLiteNetExtensions.Extensions;

namespace DorbeNix.Dao
{
    /// <summary>
    /// Vehicle conditions stored with their zones, zone parts and vehicle information.
    /// </summary>
    public class EtatVehiculeDao : AbstractDao, IEtatVehiculeDao
    {
        public void AddEtatVehicule(EtatVehicule etatVehicule)
        {
            Connection.RunInTransaction(() => Connection.InsertWithChildren(etatVehicule, recursive: true));
        }

        /// <summary>
        /// A new instance each time, holding no change to save.
        /// </summary>
        public EtatVehicule GetEtatVehiculeById(int id)
        {
            var etatVehicule = Connection.GetWithChildren<EtatVehicule>(id, recursive: true);
            etatVehicule?.ClearModified();
            return etatVehicule;
        }

        public EtatVehicule UpdateEtatVehicule(EtatVehicule etatVehicule)
        {
            Connection.RunInTransaction(() => Connection.InsertOrReplaceWithChildren(etatVehicule, recursive: true));
            return etatVehicule;
        }

        public void DeleteEtatVehicule(EtatVehicule etatVehicule)
        {
            Connection.RunInTransaction(() => Connection.Delete(etatVehicule, recursive: true));
        }
    }
}
