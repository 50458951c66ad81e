/*
 * Stores the four windscreen damage flags of the vehicle information as a SQLite row, each with a
 * colour string that its setter keeps in step for the views. A real change of a flag sets
 * InfoVehicule.Modified, which in turn sets the owning condition's Modified when that link is set.
 * One tap on the windscreen therefore reaches the top of the tree.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    /// <summary>
    /// Damage marks for the windscreen, as Carrosserie: the flags are stored, the colours follow
    /// them, and a change marks the vehicle information modified.
    /// </summary>
    [Table("PareBrise")]
    public class PareBrise : ModelBase
    {
        /// <summary>
        /// Row key assigned by SQLite on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Foreign key to the information row. The InfoVehicule object below is a separate link
        /// that is not stored.
        /// </summary>
        [ForeignKey(typeof(InfoVehicule))]
        public int InfoVehiculeId { get; set; }

        private bool _felure;
        public bool Felure
        {
            get => _felure;
            set
            {
                // Only a real change acts. Assigning the same value again leaves both the colour
                // and Modified untouched.
                if (_felure != value)
                {
                    _felure = value;
                    NotifyPropertyChanged(nameof(Felure));
                    // The colour follows the flag: the marked colour for true, back to the default
                    // for false.
                    FelureColor = value ? "#ff6600" : "#b3b3b3";

                    // Through InfoVehicule.Modified, the change also reaches
                    // EtatVehicule.Modified. With no information linked, nothing is marked.
                    if (InfoVehicule != null)
                        InfoVehicule.Modified = true;
                }
            }
        }
        /// <summary>
        /// Starts at the default colour to match the flag's false default.
        /// </summary>
        private string _felureColor = "#b3b3b3";

        [Ignore]
        public string FelureColor
        {
            get => _felureColor;
            set
            {
                if (_felureColor != value)
                {
                    _felureColor = value;
                    NotifyPropertyChanged(nameof(FelureColor));
                }
            }
        }

        private bool _eclat;
        public bool Eclat
        {
            get => _eclat;
            set
            {
                // Same rule as Felure: a real change moves the colour and marks the information.
                if (_eclat != value)
                {
                    _eclat = value;
                    NotifyPropertyChanged(nameof(Eclat));
                    EclatColor = value ? "#ff6600" : "#b3b3b3";

                    if (InfoVehicule != null)
                        InfoVehicule.Modified = true;
                }
            }
        }
        private string _eclatColor = "#b3b3b3";

        [Ignore]
        public string EclatColor
        {
            get => _eclatColor;
            set
            {
                if (_eclatColor != value)
                {
                    _eclatColor = value;
                    NotifyPropertyChanged(nameof(EclatColor));
                }
            }
        }

        private bool _cassure;
        public bool Cassure
        {
            get => _cassure;
            set
            {
                // Same rule as Felure.
                if (_cassure != value)
                {
                    _cassure = value;
                    NotifyPropertyChanged(nameof(Cassure));
                    CassureColor = value ? "#ff6600" : "#b3b3b3";

                    if (InfoVehicule != null)
                        InfoVehicule.Modified = true;
                }
            }
        }
        private string _cassureColor = "#b3b3b3";

        [Ignore]
        public string CassureColor
        {
            get => _cassureColor;
            set
            {
                if (_cassureColor != value)
                {
                    _cassureColor = value;
                    NotifyPropertyChanged(nameof(CassureColor));
                }
            }
        }

        private bool _rayure;
        public bool Rayure
        {
            get => _rayure;
            set
            {
                // Same rule as Felure.
                if (_rayure != value)
                {
                    _rayure = value;
                    NotifyPropertyChanged(nameof(Rayure));
                    RayureColor = value ? "#ff6600" : "#b3b3b3";

                    if (InfoVehicule != null)
                        InfoVehicule.Modified = true;
                }
            }
        }
        private string _rayureColor = "#b3b3b3";

        [Ignore]
        public string RayureColor
        {
            get => _rayureColor;
            set
            {
                if (_rayureColor != value)
                {
                    _rayureColor = value;
                    NotifyPropertyChanged(nameof(RayureColor));
                }
            }
        }

        /// <summary>
        /// Not stored. The EtatVehicule constructor sets it, and every flag setter checks it before
        /// marking.
        /// </summary>
        [Ignore]
        public InfoVehicule InfoVehicule { get; set; } = null;
    }
}
