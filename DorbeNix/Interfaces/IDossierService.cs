/*
 * Dossier operations with the same listing, lookup, add, update and delete calls as IDossierDao,
 * except that UpdateDossier returns nothing, plus three calls removing a dossier's photos: all of
 * them, one SousCategoriePhoto's, or one Photo.
 */
using DorbeNix.Models;
using System.Collections.Generic;

namespace DorbeNix.Interfaces
{
    public interface IDossierService
    {
        List<Dossier> GetAllDossierMobile();

        List<Dossier> GetAllDossierAriane();
        
        Dossier GetDossierById(int id);

        void DeleteDossier(Dossier dossier);

        void DeleteAllDossiers();

        void AddDossier(Dossier dossier);

        void UpdateDossier(Dossier dossier);

        void ClearPhotos(Dossier dossier);

        void ClearPhotosBySousCategorie(Dossier dossier, SousCategoriePhoto sousCategoriePhoto);

        void DeletePhoto(Dossier dossier, Photo photo);
    }
}
