using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    /// <summary>
    /// A photo of a dossier: a file taken on the phone (Nom is its file name), or an entry without
    /// a file standing for a photo the back-office already holds.
    /// </summary>
    [Table("Photo")]
    public class Photo : ModelBase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [ForeignKey(typeof(Dossier))]
        public int DossierId { get; set; }

        public string Nom { get; set; }

        public string Md5 { get; set; }

        public System.DateTime Dateprisevue { get; set; }

        public long Size { get; set; }

        [ForeignKey(typeof(CategoriePhoto))]
        public int CategorieId { get; set; }

        [ForeignKey(typeof(SousCategoriePhoto))]
        public int SousCategorieId { get; set; }

        /// <summary>
        /// Setting it also sets CategorieId, which the category counts read.
        /// </summary>
        private CategoriePhoto _categorie;
        [ManyToOne]
        public CategoriePhoto Categorie
        {
            get => _categorie;
            set
            {
                if (_categorie != value)
                {
                    _categorie = value;
                    if (value != null)
                        CategorieId = value.Id;
                    NotifyPropertyChanged(nameof(Categorie));
                    NotifyPropertyChanged(nameof(HasCategorie));
                }
            }
        }

        private SousCategoriePhoto _sousCategorie;
        [ManyToOne]
        public SousCategoriePhoto SousCategorie
        {
            get => _sousCategorie;
            set
            {
                if (_sousCategorie != value)
                {
                    _sousCategorie = value;
                    if (value != null)
                        SousCategorieId = value.Id;
                    NotifyPropertyChanged(nameof(SousCategorie));
                }
            }
        }

        [Ignore]
        public Dossier Dossier { get; set; } = null;

        /// <summary>
        /// The image file, where PhotoService.WritePhoto writes it.
        /// </summary>
        public string Url => System.IO.Path.Combine(Dossier.Path, "images", Nom);

        public string ThumbnailUrl => System.IO.Path.Combine(Dossier.Path, "images", "thumbnail", Nom);

        public bool HasCategorie => Categorie != null;
    }
}
