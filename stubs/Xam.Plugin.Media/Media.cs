// Stands in for the platform implementation of IMedia (Xam.Plugin.Media): the device gives an image file,
// which is copied to a file of the plug-in's own, as the camera and the gallery do.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    class Media : IMedia
    {
        private static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        private static int _photoNumber;

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        /// <summary>
        /// The photo is written under a new name in the plug-in's folder the options name, and with SaveToAlbum
        /// also in the gallery's folder of that name.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken))
        {
            var source = AskFile("camera: path of the photo to take");
            if (source == null)
            {
                return Task.FromResult<MediaFile>(null);
            }

            var folder = Path.Combine(DataFolder, "Pictures", options.Directory ?? string.Empty);
            Directory.CreateDirectory(folder);
            string target;
            do
            {
                var number = Interlocked.Increment(ref _photoNumber);
                target = Path.Combine(folder, $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}_{number}.jpg");
            }
            while (File.Exists(target));

            File.Copy(source, target);
            if (options.SaveToAlbum)
            {
                var album = Path.Combine(DataFolder, "DCIM", options.Directory ?? string.Empty);
                Directory.CreateDirectory(album);
                File.Copy(source, Path.Combine(album, Path.GetFileName(target)), true);
            }
            return Task.FromResult(new MediaFile(target));
        }

        /// <summary>
        /// The picked image is copied into the plug-in's cache folder under its own file name.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken))
        {
            var source = AskFile("gallery: path of the image to pick");
            if (source == null)
            {
                return Task.FromResult<MediaFile>(null);
            }

            var folder = Path.Combine(DataFolder, "MediaCache");
            Directory.CreateDirectory(folder);
            var target = Path.Combine(folder, Path.GetFileName(source));
            File.Copy(source, target, true);
            return Task.FromResult(new MediaFile(target));
        }

        /// <summary>
        /// Null when the device gives no path or a path with no file behind it.
        /// </summary>
        private static string AskFile(string prompt)
        {
            var path = CrossMedia.AskFile(prompt);
            return string.IsNullOrWhiteSpace(path) || !File.Exists(path) ? null : path;
        }
    }
}
