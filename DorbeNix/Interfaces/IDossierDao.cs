/*
 * Local storage for Dossier records: add, update, delete one or all, find by integer id, and two
 * separate listings, GetAllDossierMobile and GetAllDossierAriane; UpdateDossier returns a Dossier.
 */
using DorbeNix.Models;
using System.Collections.Generic;

namespace DorbeNix.Interfaces
{
    public interface IDossierDao
    {
        void AddDossier(Dossier dossier);

        Dossier UpdateDossier(Dossier dossier);

        List<Dossier> GetAllDossierMobile();

        List<Dossier> GetAllDossierAriane();

        Dossier GetDossierById(int id);

        void DeleteDossier(Dossier dossier);

        void DeleteAllDossiers();

    }
}
