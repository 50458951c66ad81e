// Stands in for Plugin.Media.Abstractions.MediaFile (Xam.Plugin.Media): a photo file the plug-in wrote.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// A new stream on the file at each call; the file is already upright.
        /// </summary>
        public Stream GetStreamWithImageRotatedForExternalStorage()
        {
            return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }

        /// <summary>
        /// The streams belong to their callers, so nothing is held here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
