/*
 * Holds four persisted boolean flags for a Zone row (Cassure, Deformation, Rayure, Jante), each
 * paired with an [Ignore] color string that its setter keeps in step. A real change to a flag
 * raises its notification, switches its color between the two values the file uses, and flags the
 * linked Zone as modified. The color properties can also be assigned directly, which changes only
 * the color and leaves the flag as it was.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    [Table("Carrosserie")]
    public class Carrosserie : ModelBase
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        [ForeignKey(typeof(Zone))]
        public int ZoneId { get; set; }

        /// <summary>
        /// All four flags start false, and their colors start at the value the setter picks for
        /// false, so the two agree before any assignment.
        /// </summary>
        private bool _cassure;
        public bool Cassure
        {
            get => _cassure;
            set
            {
                if (_cassure != value)
                {
                    _cassure = value;
                    NotifyPropertyChanged(nameof(Cassure));
                    // The flag's notification goes out before the color changes, so a listener on
                    // Cassure reads the old CassureColor; setting Cassure to true then false
                    // restores the starting color.
                    CassureColor = value ? "#ff6600" : "#b3b3b3";

                    // Zone is [Ignore] and starts null, so edits made before a Zone is attached
                    // are not reported to any parent.
                    if (Zone != null)
                        Zone.Modified = true;
                }
            }
        }
        /// <summary>
        /// UI-only state recomputed by the Cassure setter; it is never read back from the database,
        /// so a loaded row keeps this initial value unless the flag's setter changes it.
        /// </summary>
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

        private bool _deformation;
        public bool Deformation
        {
            get => _deformation;
            set
            {
                if (_deformation != value)
                {
                    _deformation = value;
                    NotifyPropertyChanged(nameof(Deformation));
                    DeformationColor = value ? "#ff6600" : "#b3b3b3";

                    // Same rule as Cassure: only a real change marks the Zone, so assigning the
                    // current value again leaves Modified untouched.
                    if (Zone != null)
                        Zone.Modified = true;
                }
            }
        }
        private string _deformationColor = "#b3b3b3";

        [Ignore]
        public string DeformationColor
        {
            get => _deformationColor;
            set
            {
                if (_deformationColor != value)
                {
                    _deformationColor = value;
                    NotifyPropertyChanged(nameof(DeformationColor));
                }
            }
        }

        private bool _rayure;
        public bool Rayure
        {
            get => _rayure;
            set
            {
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

        private bool _jante;
        public bool Jante
        {
            get => _jante;
            set
            {
                if (_jante != value)
                {
                    _jante = value;
                    NotifyPropertyChanged(nameof(Jante));
                    JanteColor = value ? "#ff6600" : "#b3b3b3";

                    if (Zone != null)
                        Zone.Modified = true;
                }
            }
        }
        private string _janteColor = "#b3b3b3";

        [Ignore]
        public string JanteColor
        {
            get => _janteColor;
            set
            {
                if (_janteColor != value)
                {
                    _janteColor = value;
                    NotifyPropertyChanged(nameof(JanteColor));
                }
            }
        }

        /// <summary>
        /// Set only by other code; it is used here solely to flag the parent Zone as modified.
        /// </summary>
        [Ignore]
        public Zone Zone { get; set; } = null;
    }
}
