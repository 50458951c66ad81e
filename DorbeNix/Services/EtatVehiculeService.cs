/*
 * Passes add, read-by-id, update and delete calls for EtatVehicule straight through to the
 * injected DAO, with no checks or extra work of its own.
 */
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models;



namespace DorbeNix.Services
{
    public class EtatVehiculeService : IEtatVehiculeService
    {
        /// <summary>
        /// Set once in the constructor; all four methods depend on it being non-null.
        /// </summary>
        public readonly IEtatVehiculeDao _etatVehiculeDao;


        public void AddEtatVehicule(EtatVehicule etatVehicule)
        {
            _etatVehiculeDao.AddEtatVehicule(etatVehicule);
        }

        public EtatVehiculeService(IEtatVehiculeDao etatVehiculeDao)
        {
            _etatVehiculeDao = etatVehiculeDao;
        }

        public EtatVehicule GetEtatVehiculeById(int id)
        {
            return _etatVehiculeDao.GetEtatVehiculeById(id);

        }

        public void UpdateEtatVehicule(EtatVehicule etatVehicule)
        {
            _etatVehiculeDao.UpdateEtatVehicule(etatVehicule);

        }

        public void DeleteEtatVehicule(EtatVehicule etatVehicule)
        {
            _etatVehiculeDao.DeleteEtatVehicule(etatVehicule);
        }

    }
}
