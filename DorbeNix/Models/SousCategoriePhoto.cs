using DorbeNix.Common;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    /// <summary>
    /// A sub-category (Ids 1 to 17) and the number of photos it expects. NbPhotosMobile is this
    /// dossier's count and is not stored.
    /// </summary>
    [Table("SousCategoriePhoto")]
    public class SousCategoriePhoto : ModelBase
    {
        /// <summary>
        /// Kept for the SQLite mapper, which creates rows through a parameterless constructor.
        /// </summary>
        public SousCategoriePhoto()
        {
        }

        public SousCategoriePhoto(SousCategoriePhotoJson sousCategoriePhotoJson)
        {
            // CategoriePhotoId is not copied here and stays 0 until the caller sets it.
            Id = sousCategoriePhotoJson.Id;
            Name = sousCategoriePhotoJson.Name;
            Expected = sousCategoriePhotoJson.Expected;
        }

        /// <summary>
        /// Not AutoIncrement: the Id comes from the sub-category JSON.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        [ForeignKey(typeof(CategoriePhoto))]
        public int CategoriePhotoId { get; set; }

        public string Name { get; set; }

        public int Expected { get; set; }

        private int _nbPhotosMobile;
        [Ignore]
        public int NbPhotosMobile
        {
            get => _nbPhotosMobile;
            set
            {
                if (_nbPhotosMobile != value)
                {
                    _nbPhotosMobile = value;
                    NotifyPropertyChanged(nameof(NbPhotosMobile));
                    // ExpectedFormatted and StatusColor are computed from this count. They must be
                    // raised here, or bound views keep the old text and colour.
                    NotifyPropertyChanged(nameof(ExpectedFormatted));
                    NotifyPropertyChanged(nameof(StatusColor));
                }
            }
        }

        /// <summary>
        /// Example: 2 of 3 expected photos gives "2/3".
        /// </summary>
        public string ExpectedFormatted => string.Format("{0}/{1}", NbPhotosMobile, Expected);

        /// <summary>
        /// Orange while photos are missing.
        /// </summary>
        public string StatusColor => NbPhotosMobile >= Expected ? ConstantList.CategorieColorGreen : ConstantList.ColorOrange;
    }
}
