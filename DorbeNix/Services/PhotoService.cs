/*
 * Captures or picks photos with the Media plugin after obtaining permissions, and manages their
 * files under each dossier's folder. A new photo passes through WritePhoto, which stores a resized
 * image and a thumbnail and then deletes the source file. It then goes through BuildPhoto, which
 * reads the stored image for its hash and size. The delete methods work on the same layout:
 * dossier.Path/images for images and dossier.Path/images/thumbnail for thumbnails, both keyed by
 * the photo's file name.
 */
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using NLog;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorbeNix.Services
{
    class PhotoService : IPhotoService
    {
        private readonly IPermissionService _permissionService;

        private readonly ILogger Logger = LogManager.GetCurrentClassLogger();


        public PhotoService(IPermissionService permissionService)
        {
            _permissionService = permissionService;
        }

        public async Task<MediaFile> TakePhoto()
        {
            var statusCamera = await _permissionService.CheckAndRequestCameraPermission();
            var statusStorageWrite = await _permissionService.CheckAndRequestStorageWritePermission();
            // This result is not kept, so a refused media-location permission does not stop the
            // capture.
            await _permissionService.CheckAndRequestAccessMediaLocationPermission();


            // Returns null when either camera or storage-write access is not granted, so callers
            // have to test the result for null.
            if (statusCamera == PermissionStatus.Granted && statusStorageWrite == PermissionStatus.Granted)
            {
                // SaveToAlbum keeps a copy in the device gallery under the "Raltelin" folder, in
                // addition to the copy WritePhoto makes.
                var storeCameraMediaOptions = new StoreCameraMediaOptions
                {
                    PhotoSize = PhotoSize.Medium,
                    SaveToAlbum = true,
                    Directory = "Raltelin",
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen
                };
                return await CrossMedia.Current.TakePhotoAsync(storeCameraMediaOptions);
            }
            else
            {
                return null;
            }
            
        }


        public async Task<MediaFile> PickPhoto()
        {
            var statusStorageRead = await _permissionService.CheckAndRequestStorageReadPermission();
            var statusMediaLibrary = await _permissionService.CheckAndRequestMediaPermission();

            // Both media-library and storage-read access are needed; otherwise null comes back, as
            // in TakePhoto.
            if (statusMediaLibrary == PermissionStatus.Granted && statusStorageRead == PermissionStatus.Granted)
            {


                var pickMediaOptions = new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium,
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen
                };
                return await CrossMedia.Current.PickPhotoAsync(pickMediaOptions);
            }
            else
            {
                return null;
            }
        }


        public void WritePhoto(MediaFile media, Dossier dossier)
        {

            var path = Path.Combine(dossier.Path, "images");
            Directory.CreateDirectory(path);

            // The stored name is the file name of the captured or picked file, e.g. media at
            // .../IMG_1.jpg is stored as images/IMG_1.jpg.
            var fullpath = Path.Combine(path, Path.GetFileName(media.Path));

            using (var memory = new System.IO.MemoryStream())
            {
                // The rotated stream is copied into memory because the resizer takes a byte array;
                // a fresh stream is opened for each write.
                using (var rotated = media.GetStreamWithImageRotatedForExternalStorage())
                    rotated.CopyTo(memory);
                DependencyService.Get<IPhotoResizer>().ResizeImage(memory.ToArray(), fullpath);
            }


            var path_thumbnails = System.IO.Path.Combine(path, "thumbnail");
            var fileThumbnailsPath = System.IO.Path.Combine(path_thumbnails, System.IO.Path.GetFileName(media.Path));

            try
            {
 
                Directory.CreateDirectory(path_thumbnails);
                using (var memory = new System.IO.MemoryStream())
                {
                    using (var rotated = media.GetStreamWithImageRotatedForExternalStorage())
                        rotated.CopyTo(memory);
                    DependencyService.Get<IPhotoResizer>().CreateThumbnail(memory.ToArray(), fileThumbnailsPath, ConstantList.ThumbnailSize);
                   
                }
            }
            catch (Exception ex)
            {
                // If making the thumbnail throws, a full ResizeImage output is written under the
                // thumbnail name instead, so the thumbnail path is still filled.
                Logger.Debug(ex);
                using (var memory = new System.IO.MemoryStream())
                {

                    using (var rotated = media.GetStreamWithImageRotatedForExternalStorage())
                        rotated.CopyTo(memory);
                    DependencyService.Get<IPhotoResizer>().ResizeImage(memory.ToArray(), fileThumbnailsPath);
                }
            }
                  
            // The source file is removed only after both writes; if the first resize throws, the
            // method exits before this line and the source remains.
            File.Delete(media.Path);
        }

        /// <summary>
        /// Must follow WritePhoto, because Md5 and Size are read from the stored image and
        /// FileInfo.Length throws when that file is absent.
        /// </summary>
        public Photo BuildPhoto(MediaFile media, Dossier dossier)
        {
            var path = Path.Combine(dossier.Path, "images");
            var fullpath = Path.Combine(path, Path.GetFileName(media.Path));

            Photo p = new Photo
            {
                Nom = Path.GetFileName(media.Path),
                Dateprisevue = DateTime.Now,
                Md5 = Md5Calculator.CalculateMd5(fullpath),
                Dossier = dossier,
                Size = new FileInfo(fullpath).Length
            };

            return p;
        }

        public void DeletePhotos(Dossier dossier)
        {
           // A null sub-category means the whole images folder, thumbnails included, is removed
           // recursively.
           DeletePhotosBySousCategorie(dossier, null);
        }

        public void DeletePhotosBySousCategorie(Dossier dossier, SousCategoriePhoto sousCategoriePhoto)
        {
            var path = Path.Combine(dossier.Path, "images");
            if (sousCategoriePhoto == null)
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            } else
            {
                // With a sub-category, only the photos in PhotosMobile with that Id are deleted,
                // one by one through DeletePhoto; the folders remain.
                dossier.PhotosMobile.FindAll(p => sousCategoriePhoto.Id == p.SousCategorie.Id).ForEach(p => DeletePhoto(dossier, p));
            }

            
        }

        public void DeletePhoto(Dossier dossier, Photo photo)
        {
            var path = Path.Combine(dossier.Path, "images");
            // Both folders must exist, since Directory.GetFiles throws DirectoryNotFoundException
            // otherwise; names are compared with case-sensitive ordinal Equals.
            var files = Directory.GetFiles(path);
            foreach (var file in files)
            {
                if (Path.GetFileName(file).Equals(photo.Nom))
                {
                    File.Delete(file);
                }
            }

            var path_thumbnails = System.IO.Path.Combine(path, "thumbnail");
            var thumbnails = Directory.GetFiles(path_thumbnails);
            foreach (var file in thumbnails)
            {
                if (Path.GetFileName(file).Equals(photo.Nom))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
