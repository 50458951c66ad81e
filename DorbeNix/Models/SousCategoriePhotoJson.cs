namespace DorbeNix.Models
{
    /// <summary>
    /// A sub-category of a back-office dossier: Expected photos expected, NbPhotos photos the
    /// back-office already holds.
    /// </summary>
    public class SousCategoriePhotoJson
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int Expected { get; set; }

        public int NbPhotos { get; set; }
    }
}
