/*
 * Stores the five light damage flags of one zone as a SQLite row and exposes, for each flag, a
 * colour string that the views can bind to. A flag's setter keeps its colour in step and, when the
 * part is linked to a zone, marks that zone modified. Neither the colours nor the zone link are
 * stored.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    /// <summary>
    /// Damage marks for the lights of one zone, as Carrosserie: the flags are stored, the colours
    /// follow them, and a change marks the zone modified.
    /// </summary>
    [Table("Feux")]
    public class Feux : ModelBase
    {
        /// <summary>
        /// Row key assigned by SQLite on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Foreign key to the zone row. The Zone object below is a separate link that is not
        /// stored.
        /// </summary>
        [ForeignKey(typeof(Zone))]
        public int ZoneId { get; set; }

        private bool _felure;
        public bool Felure
        {
            get => _felure;
            set
            {
                // A same-value assignment does nothing, so neither the colour nor the zone's
                // Modified moves.
                if (_felure != value)
                {
                    _felure = value;
                    NotifyPropertyChanged(nameof(Felure));
                    // The colour follows the flag: the marked colour for true, back to the default
                    // for false.
                    FelureColor = value ? "#ff6600" : "#b3b3b3";

                    // Any real change marks the zone, including unmarking. Without a zone link,
                    // only the flag and its colour change.
                    if (Zone != null)
                        Zone.Modified = true;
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
                // Same rule as Felure: a real change moves the colour and marks the zone.
                if (_eclat != value)
                {
                    _eclat = value;
                    NotifyPropertyChanged(nameof(Eclat));
                    EclatColor = value ? "#ff6600" : "#b3b3b3";

                    if (Zone != null)
                        Zone.Modified = true;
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

                    if (Zone != null)
                        Zone.Modified = true;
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

                    if (Zone != null)
                        Zone.Modified = true;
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

        private bool _ampoule;
        public bool Ampoule
        {
            get => _ampoule;
            set
            {
                // Same rule as Felure.
                if (_ampoule != value)
                {
                    _ampoule = value;
                    NotifyPropertyChanged(nameof(Ampoule));
                    AmpouleColor = value ? "#ff6600" : "#b3b3b3";

                    if (Zone != null)
                        Zone.Modified = true;
                }
            }
        }
        private string _ampouleColor = "#b3b3b3";

        [Ignore]
        public string AmpouleColor
        {
            get => _ampouleColor;
            set
            {
                if (_ampouleColor != value)
                {
                    _ampouleColor = value;
                    NotifyPropertyChanged(nameof(AmpouleColor));
                }
            }
        }

        /// <summary>
        /// Not stored. EtatVehicule.NewZone sets it, and every flag setter checks it before marking
        /// the zone.
        /// </summary>
        [Ignore]
        public Zone Zone { get; set; } = null;
    }
}
