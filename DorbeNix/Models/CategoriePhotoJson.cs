using System.Collections.Generic;

namespace DorbeNix.Models
{
    /// <summary>
    /// A category of a back-office dossier, as the dossier list (E5) sends it.
    /// </summary>
    public class CategoriePhotoJson
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public List<SousCategoriePhotoJson> SousCategories { get; set; }
    }
}
