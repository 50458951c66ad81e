/*
 * Wraps the dossier DAO and keeps the photo files on disk in step with the stored dossiers. Reads
 * and plain saves go straight to the DAO. The delete and clear methods also change the dossier's
 * Photos list, recompute or adjust NbPhotosMobile and save the dossier. They then have
 * IPhotoService remove the matching image and thumbnail files.
 */
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using System.Collections.Generic;
using System.IO;


namespace DorbeNix.Services
{
    public class DossierService : IDossierService
    {


        public readonly IDossierDao _dossierDao;
        public readonly IPhotoService _photoService;

        public DossierService(IDossierDao dossierDao, IPhotoService photoService)
        {
            _dossierDao = dossierDao;
            _photoService = photoService;
        }


        /// <summary>
        /// Explicit interface implementation, so it can be called only through an IDossierService
        /// reference, unlike the public members.
        /// </summary>
        List<Dossier> IDossierService.GetAllDossierMobile()
        {
            return _dossierDao.GetAllDossierMobile();
        }

        List<Dossier> IDossierService.GetAllDossierAriane()
        {
            return _dossierDao.GetAllDossierAriane();
        }

        public Dossier GetDossierById(int id)
        {
            return _dossierDao.GetDossierById(id);

        }


        /// <summary>
        /// Empties the store, then removes every subdirectory of ConstantList.RootFolder with all
        /// its contents; files sitting directly in the root folder stay.
        /// </summary>
        public void DeleteAllDossiers()
        {
            _dossierDao.DeleteAllDossiers();
            var directories = Directory.GetDirectories(ConstantList.RootFolder);
            foreach (var d in directories)
            {
                Directory.Delete(d, true);
            }
        }

        public void AddDossier(Dossier dossier)
        {
            _dossierDao.AddDossier(dossier);

        }
        public void UpdateDossier(Dossier dossier)
        {
            _dossierDao.UpdateDossier(dossier);

        }

        /// <summary>
        /// The record goes first, then DeletePhotos removes the dossier's whole images folder,
        /// thumbnails included.
        /// </summary>
        public void DeleteDossier(Dossier dossier)
        {
            _dossierDao.DeleteDossier(dossier);
            _photoService.DeletePhotos(dossier);
        }


        public void ClearPhotos(Dossier dossier)
        {
            // Only photos with a Nom are dropped; entries without one, such as those
            // RemoteDossierService builds per sub-category, stay in the list.
            dossier.Photos.RemoveAll(p => !string.IsNullOrEmpty(p.Nom));
            dossier.NbPhotosMobile = dossier.PhotosMobile.Count;
            _dossierDao.UpdateDossier(dossier);

            _photoService.DeletePhotos(dossier);
        }


        public void ClearPhotosBySousCategorie(Dossier dossier, SousCategoriePhoto sousCategoriePhoto)
        {
            // The files first: the photo service finds them among the dossier's photos.
            _photoService.DeletePhotosBySousCategorie(dossier, sousCategoriePhoto);

            // Short-circuit evaluation means SousCategorie.Id is read only for photos that have a
            // Nom.
            dossier.Photos.RemoveAll(p => (!string.IsNullOrEmpty(p.Nom) && sousCategoriePhoto.Id == p.SousCategorie.Id));
            dossier.NbPhotosMobile = dossier.PhotosMobile.Count;
            _dossierDao.UpdateDossier(dossier);
        }

        public void DeletePhoto(Dossier dossier, Photo photo)
        {
            _photoService.DeletePhoto(dossier, photo);

            dossier.Photos.Remove(photo);
            // The counter is adjusted by one rather than recounted, e.g. 4 becomes 3.
            dossier.NbPhotosMobile--;
            _dossierDao.UpdateDossier(dossier);
        }
    }
}
