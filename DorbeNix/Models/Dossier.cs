/*
 * Holds one vehicle file for data binding and SQLite storage. Stored fields raise change
 * notifications through ModelBase, and several setters also notify the computed properties that
 * read them, such as the name-and-plate label and the condition flag. The displayed photo count,
 * thumbnail and condition flag are not stored: NbPhotos is derived from the two stored counts,
 * while Thumbnail and FlagImageEV fall back to values computed from the photos and the vehicle
 * condition. The per-category counts come from RefreshNbPhotosByCategorie, which must run after
 * both CategoriePhotos and Photos are filled.
 */
using System.Collections.Generic;
using System.Linq;
using DorbeNix.Common;
using Plugin.Media.Abstractions;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    /// <summary>
    /// A vehicle file: imported from the back-office (DossierMobile false) or created on the phone
    /// (Code "M{n}"). It is stored with its photos and its vehicle condition.
    /// </summary>
    [Table("Dossier")]
    public class Dossier : ModelBase
    {
        /// <summary>
        /// AutoIncrement: zero until the dossier is first inserted, when the insert assigns the
        /// key.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        private string _code;
        /// <summary>
        /// Code also names the dossier's folder through Path, and Path raises no change
        /// notification of its own.
        /// </summary>
        public string Code
        {
            get => _code;
            set
            {
                // Like every setter below, this raises PropertyChanged only when the value
                // differs, so assigning the same value again is silent.
                if (_code != value)
                {
                    _code = value;
                    NotifyPropertyChanged(nameof(Code));
                }
            }
        }

        private string _codeGarage;
        public string CodeGarage
        {
            get => _codeGarage;
            set
            {
                if (_codeGarage != value)
                {
                    _codeGarage = value;
                    NotifyPropertyChanged(nameof(CodeGarage));
                }
            }
        }

        private string _immatriculation;
        public string Immatriculation
        {
            get => _immatriculation;
            set
            {
                if (_immatriculation != value)
                {
                    _immatriculation = value;
                    NotifyPropertyChanged(nameof(Immatriculation));
                    // FormattedNomImmat reads this field, so it must be notified here too.
                    NotifyPropertyChanged(nameof(FormattedNomImmat));
                }
            }
        }

        private string _marque;
        public string Marque
        {
            get => _marque;
            set
            {
                if (_marque != value)
                {
                    _marque = value;
                    NotifyPropertyChanged(nameof(Marque));
                }
            }
        }

        private string _groupeModel;
        public string GroupeModel
        {
            get => _groupeModel;
            set
            {
                if (_groupeModel != value)
                {
                    _groupeModel = value;
                    NotifyPropertyChanged(nameof(GroupeModel));
                }
            }
        }

        private string _libelleGroupeModeleMarque;
        public string LibelleGroupeModeleMarque
        {
            get => _libelleGroupeModeleMarque;
            set
            {
                if (_libelleGroupeModeleMarque != value)
                {
                    _libelleGroupeModeleMarque = value;
                    NotifyPropertyChanged(nameof(LibelleGroupeModeleMarque));
                }
            }
        }

        private string _libelleGroupeModeleMarqueTruncated;
        public string LibelleGroupeModeleMarqueTruncated
        {
            get => _libelleGroupeModeleMarqueTruncated;
            set
            {
                if (_libelleGroupeModeleMarqueTruncated != value)
                {
                    _libelleGroupeModeleMarqueTruncated = value;
                    NotifyPropertyChanged(nameof(LibelleGroupeModeleMarqueTruncated));
                }
            }
        }

        private string _nomclient;
        public string Nomclient
        {
            get => _nomclient;
            set
            {
                if (_nomclient != value)
                {
                    _nomclient = value;
                    NotifyPropertyChanged(nameof(Nomclient));
                    // The client name is also part of FormattedNomImmat.
                    NotifyPropertyChanged(nameof(FormattedNomImmat));
                }
            }
        }

        private string _prenomclient;
        public string Prenomclient
        {
            get => _prenomclient;
            set
            {
                if (_prenomclient != value)
                {
                    _prenomclient = value;
                    NotifyPropertyChanged(nameof(Prenomclient));
                }
            }
        }

        private string _fullName;
        public string FullName
        {
            get => _fullName;
            set
            {
                if (_fullName != value)
                {
                    _fullName = value;
                    NotifyPropertyChanged(nameof(FullName));
                }
            }
        }

        private string _telephoneFixe;
        public string TelephoneFixe
        {
            get => _telephoneFixe;
            set
            {
                if (_telephoneFixe != value)
                {
                    _telephoneFixe = value;
                    NotifyPropertyChanged(nameof(TelephoneFixe));
                }
            }
        }

        private string _telephonePortable;
        public string TelephonePortable
        {
            get => _telephonePortable;
            set
            {
                if (_telephonePortable != value)
                {
                    _telephonePortable = value;
                    NotifyPropertyChanged(nameof(TelephonePortable));
                }
            }
        }

        private System.DateTime _dateModification;
        public System.DateTime DateModification
        {
            get => _dateModification;
            set
            {
                if (_dateModification != value)
                {
                    _dateModification = value;
                    NotifyPropertyChanged(nameof(DateModification));
                }
            }
        }

        private bool _dossierMobile;
        /// <summary>
        /// DossierDao reads this flag to split phone-created dossiers from back-office ones.
        /// </summary>
        public bool DossierMobile
        {
            get => _dossierMobile;
            set
            {
                if (_dossierMobile != value)
                {
                    _dossierMobile = value;
                    NotifyPropertyChanged(nameof(DossierMobile));
                }
            }
        }

        private bool _isSelnetec;
        public bool IsSelnetec
        {
            get => _isSelnetec;
            set
            {
                if (_isSelnetec != value)
                {
                    _isSelnetec = value;
                    NotifyPropertyChanged(nameof(IsSelnetec));
                }
            }
        }

        private int _nbPhotosAriane;
        public int NbPhotosAriane
        {
            get => _nbPhotosAriane;
            set
            {
                if (_nbPhotosAriane != value)
                {
                    _nbPhotosAriane = value;
                    NotifyPropertyChanged(nameof(NbPhotosAriane));
                    // Recomputes NbPhotos. For example, with Ariane 4 and Mobile 0 it becomes 4;
                    // once Mobile becomes 2 it becomes 2.
                    NbPhotos = NbPhotosMobile > 0 ? NbPhotosMobile : NbPhotosAriane;
                }
            }
        }

        private int _nbPhotosMobile;
        public int NbPhotosMobile
        {
            get => _nbPhotosMobile;
            set
            {
                if (_nbPhotosMobile != value)
                {
                    _nbPhotosMobile = value;
                    NotifyPropertyChanged(nameof(NbPhotosMobile));
                    // Same rule as the Ariane setter: any positive mobile count hides the
                    // back-office count.
                    NbPhotos = NbPhotosMobile > 0 ? NbPhotosMobile : NbPhotosAriane;
                }
            }
        }

        private string _uploadSessionToken;
        public string UploadSessionToken
        {
            get => _uploadSessionToken;
            set
            {
                if (_uploadSessionToken != value)
                {
                    _uploadSessionToken = value;
                    NotifyPropertyChanged(nameof(UploadSessionToken));
                }
            }
        }

        /// <summary>
        /// The count shown on the row: the mobile photos when there are any, else the back-office
        /// ones. It follows both counts and is not stored.
        /// </summary>

        private int _nbPhotos;
        /// <summary>
        /// Not stored; only the two count setters write it, and only when one of those counts
        /// changes.
        /// </summary>
        [Ignore]
        public int NbPhotos
        {
            get => _nbPhotos;
            set
            {
                if (_nbPhotos != value)
                {
                    _nbPhotos = value;
                    NotifyPropertyChanged(nameof(NbPhotos));
                }
            }
        }

        private bool _isUploading;
        /// <summary>
        /// Not stored, so a dossier read back from the database starts with false.
        /// </summary>
        [Ignore]
        public bool IsUploading
        {
            get => _isUploading;
            set
            {
                if (_isUploading != value)
                {
                    _isUploading = value;
                    NotifyPropertyChanged(nameof(IsUploading));
                }
            }
        }

        /// <summary>
        /// Null until set: the row then shows the last mobile photo, or the default image.
        /// </summary>

        private string _thumbnail;
        [Ignore]
        public string Thumbnail
        {
            // With no value set, falls back to the Url of the last named photo in Photos order, or
            // to the default image when no photo has a name.
            get => _thumbnail ?? (PhotosMobile.Count > 0 ? PhotosMobile.Last().Url : ConstantList.DefaultThumbnail);
            set
            {
                if (_thumbnail != value)
                {
                    _thumbnail = value;
                    NotifyPropertyChanged(nameof(Thumbnail));
                    // ShowDefaultThumbnail compares against this getter, so it must be refreshed
                    // as well, also when the value is set back to null.
                    NotifyPropertyChanged(nameof(ShowDefaultThumbnail));
                }
            }
        }

        /// <summary>
        /// Null until set: the flag then tells whether the vehicle condition waits to be sent.
        /// </summary>

        private string _flagImageEV;
        [Ignore]
        public string FlagImageEV
        {
            // With no value set, the flag depends on the condition's ToBeSent; a dossier with no
            // condition shows the empty flag.
            get => _flagImageEV ?? (EtatVehicule != null && EtatVehicule.ToBeSent ? ConstantList.FlagEtatVehicule : ConstantList.FlagEtatVehiculeEmpty);
            set
            {
                if (_flagImageEV != value)
                {
                    _flagImageEV = value;
                    NotifyPropertyChanged(nameof(FlagImageEV));
                }
            }
        }

        /// <summary>
        /// Cascade All with the inverse Photo.Dossier: recursive inserts, reads and deletes of the
        /// dossier reach its photos.
        /// </summary>
        [OneToMany(inverseProperty: nameof(Photo.Dossier), CascadeOperations = CascadeOperation.All)]
        public List<Photo> Photos { get; set; } = new List<Photo>();

        private EtatVehicule _etatVehicule;
        /// <summary>
        /// One-to-one with full cascade, so the condition is saved and deleted together with the
        /// dossier.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public EtatVehicule EtatVehicule
        {
            get => _etatVehicule;
            set
            {
                if (_etatVehicule != value)
                {
                    _etatVehicule = value;
                    NotifyPropertyChanged(nameof(EtatVehicule));
                    // ShowFlagEV and FlagImageEV both read EtatVehicule, so replacing it must
                    // refresh both.
                    NotifyPropertyChanged(nameof(ShowFlagEV));
                    NotifyPropertyChanged(nameof(FlagImageEV));
                }
            }
        }

        /// <summary>
        /// The photo categories with their counts for this dossier (Selnetec dossiers); filled from
        /// the categories store, not stored with the dossier.
        /// </summary>
        [Ignore]
        public List<CategoriePhoto> CategoriePhotos { get; set; } = new List<CategoriePhoto>();

        /// <summary>
        /// The dossier's folder: its images go to Path/images, their thumbnails to
        /// Path/images/thumbnail.
        /// </summary>
        public string Path => System.IO.Path.Combine(ConstantList.RootFolder, Code);

        /// <summary>
        /// The photos taken on the phone: those with a file name.
        /// </summary>
        public List<Photo> PhotosMobile => Photos.FindAll(p => !string.IsNullOrEmpty(p.Nom));

        /// <summary>
        /// The entries without a file that stand for the photos the back-office already holds.
        /// </summary>
        public IEnumerable<Photo> PhotosAriane => Photos.Where(p => string.IsNullOrEmpty(p.Nom));

        /// <summary>
        /// True both when the default image is set explicitly and when it is the fallback.
        /// </summary>
        public bool ShowDefaultThumbnail => Thumbnail == ConstantList.DefaultThumbnail;

        /// <summary>
        /// Only named photos count, so back-office entries alone give the empty flag.
        /// </summary>
        public string FlagImageEAD => PhotosMobile.Count > 0 ? ConstantList.FlagPhoto : ConstantList.FlagPhotoEmpty;

        /// <summary>
        /// Shows the condition flag only when a vehicle condition is attached.
        /// </summary>
        public bool ShowFlagEV => EtatVehicule != null;

        /// <summary>
        /// True when every sub-category holds at least the photos it expects.
        /// </summary>
        public bool Complete => CategoriePhotos.All(c => c.SousCategories.All(s => s.NbPhotosMobile >= s.Expected));

        /// <summary>
        /// Null parts format as empty text and Trim drops the gap: a null Nomclient with plate
        /// "AB-123-CD" gives "AB-123-CD".
        /// </summary>
        public string FormattedNomImmat => string.Format("{0} {1}", Nomclient, Immatriculation).Trim();

        /// <summary>
        /// True when the dossier already holds a photo of that file name.
        /// </summary>
        public bool ContainsPhoto(MediaFile media)
        {
            // Compares the file name only, not the folder, so a photo with the same name taken
            // from another path also counts as present.
            return Photos.Any(p => p.Nom == System.IO.Path.GetFileName(media.Path));
        }

        /// <summary>
        /// Counts the dossier's photos, back-office entries included, per category and
        /// sub-category.
        /// </summary>
        public void RefreshNbPhotosByCategorie()
        {
            // Every photo must have a Categorie and a SousCategorie, or the counts below throw
            // NullReferenceException.
            foreach (var categorie in CategoriePhotos)
            {
                foreach (var sousCategorie in categorie.SousCategories)
                {
                    // For example, two photos in sub-category 5 and one in sub-category 7 of the
                    // same category give counts 2 and 1, and the category count below is 3.
                    sousCategorie.NbPhotosMobile = Photos.Count(p => p.SousCategorie.Id == sousCategorie.Id);
                }
                categorie.NbPhotosMobile = Photos.Count(p => p.Categorie.Id == categorie.Id);
            }
            // Complete is computed, so it is notified after the counts change; with no categories
            // loaded it is true.
            NotifyPropertyChanged(nameof(Complete));
        }
    }
}
