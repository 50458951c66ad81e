/*
 * Service over EtatVehicule records with the same four calls as IEtatVehiculeDao, except that
 * UpdateEtatVehicule returns nothing.
 */
using DorbeNix.Models;

namespace DorbeNix.Interfaces
{
    public interface IEtatVehiculeService
    {
        void AddEtatVehicule(EtatVehicule etatVehicule);

        EtatVehicule GetEtatVehiculeById(int id);

        void UpdateEtatVehicule(EtatVehicule etatVehicule);

        void DeleteEtatVehicule(EtatVehicule etatVehicule);
    }
}
