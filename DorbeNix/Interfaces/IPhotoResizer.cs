namespace DorbeNix.Interfaces
{
    /// <summary>
    /// Writes resized images to a file path rather than returning the bytes.
    /// </summary>
    public interface IPhotoResizer
    {
        /// <summary>
        /// Enregistre un thumbnail de l'image passée en paramètre au path
        /// </summary>
        /// <param name="imageData">Données de l'image à redimenssionner</param>
        /// <param name="path">Chemin de redimenssionnement de l'image</param>
        /// <param name="thumbnailSize">taille du thumbnail</param>
        void CreateThumbnail(byte[] imageData, string path, int thumbnailSize);

        /// <summary>
        /// Enregistre un thumbnail de l'image passée en paramètre au path
        /// </summary>
        /// <param name="imageData">Données de l'image à redimenssionner</param>
        /// <param name="path">Chemin de redimenssionnement de l'image</param>
        /// <param name="thumbnail">>indique s'il s'agit d'un thumbnail</param>
        /// <param name="thumbnailSize">taille du thumbnail(si thumbnail = true)</param>
        void ResizeImage(byte[] imageData, string path, bool thumbnail = false, int thumbnailSize = 0);
    }
}
