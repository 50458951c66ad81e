/*
 * Photo handling around a Dossier: TakePhoto and PickPhoto return a Plugin.Media MediaFile,
 * WritePhoto and BuildPhoto take that file together with the dossier, and three delete calls
 * remove all photos, one SousCategoriePhoto's, or one Photo.
 */
using DorbeNix.Models;
using Plugin.Media.Abstractions;
using System.Threading.Tasks;

namespace DorbeNix.Interfaces
{
    public interface IPhotoService
    {
        Task<MediaFile> TakePhoto();

        Task<MediaFile> PickPhoto();

        void WritePhoto(MediaFile media, Dossier dossier);

        Photo BuildPhoto(MediaFile media, Dossier dossier);

        void DeletePhotos(Dossier dossier);

        void DeletePhotosBySousCategorie(Dossier dossier, SousCategoriePhoto sousCategoriePhoto);

        void DeletePhoto(Dossier dossier, Photo photo);
    }
}
