using System.Collections.Generic;
using System.Linq;
using DorbeNix.Common;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    /// <summary>
    /// A photo category (1 Identification, 2 État du véhicule, 3 Sinistre, 4 Administratif) with
    /// its sub-categories. Ids are fixed, so storing one again replaces it. The counts are this
    /// dossier's and are not stored.
    /// </summary>
    [Table("CategoriePhoto")]
    public class CategoriePhoto : ModelBase
    {
        public CategoriePhoto()
        {
        }

        public CategoriePhoto(CategoriePhotoJson categoriePhotoJson)
        {
            Id = categoriePhotoJson.Id;
            Name = categoriePhotoJson.Name;
        }

        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<SousCategoriePhoto> SousCategories { get; set; } = new List<SousCategoriePhoto>();

        /// <summary>
        /// Categories are listed in the order of their Id.
        /// </summary>
        public int Order => Id;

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
                    NotifyPropertyChanged(nameof(NbPhotosFormatted));
                    NotifyPropertyChanged(nameof(ExpectedFormatted));
                    NotifyPropertyChanged(nameof(StatusColor));
                }
            }
        }

        private bool _expanded;
        [Ignore]
        public bool Expanded
        {
            get => _expanded;
            set
            {
                if (_expanded != value)
                {
                    _expanded = value;
                    NotifyPropertyChanged(nameof(Expanded));
                }
            }
        }

        public string Color
        {
            get
            {
                switch (Id)
                {
                    case 1:
                        return ConstantList.CategorieColorBlue;
                    case 2:
                        return ConstantList.CategorieColorGreen;
                    case 3:
                        return ConstantList.CategorieColorRed;
                    case 4:
                        return ConstantList.CategorieColorYellow;
                    default:
                        return ConstantList.CategorieColorBlack;
                }
            }
        }

        public string CategorieLetter => Name.Substring(0, 1);

        public string NbPhotosFormatted => string.Format("({0})", NbPhotosMobile);

        public string ExpectedFormatted => string.Format("{0}/{1}", NbPhotosMobile, SousCategories.Sum(s => s.Expected));

        /// <summary>
        /// Orange while a sub-category lacks expected photos.
        /// </summary>
        public string StatusColor => SousCategories.All(s => s.NbPhotosMobile >= s.Expected) ? ConstantList.CategorieColorGreen : ConstantList.ColorOrange;

        public IEnumerable<SousCategoriePhoto> SousCategoriesList => SousCategories;

        /// <summary>
        /// The sub-category list does not scroll: its rows of 40 and the footer line of 1.
        /// </summary>
        public int SousCategoriesHeight => SousCategories.Count * 40 + 1;
    }
}
