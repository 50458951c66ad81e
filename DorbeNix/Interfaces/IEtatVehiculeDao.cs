/*
 * Local storage for EtatVehicule records by integer id: add, read, update, which returns an
 * EtatVehicule, and delete.
 */
using DorbeNix.Models;

namespace DorbeNix.Interfaces
{
    public interface IEtatVehiculeDao
    {
        void AddEtatVehicule(EtatVehicule etatVehicule);

        EtatVehicule GetEtatVehiculeById(int id);

        EtatVehicule UpdateEtatVehicule(EtatVehicule etatVehicule);

        void DeleteEtatVehicule(EtatVehicule etatVehicule);

    }
}
