using DorbeNix.Common;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    /// <summary>
    /// Tyre of a zone: its wear and a deformation mark. Only Id, ZoneId, Usure and Deformation are
    /// stored. The other [Ignore] properties are display state rebuilt from Usure by
    /// UpdateCheckBox, as in Carburant.
    /// </summary>
    [Table("Pneu")]
    public class Pneu : ModelBase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [ForeignKey(typeof(Zone))]
        public int ZoneId { get; set; }

        /// <summary>
        /// One of ConstantList's UsurePneu values; null means not given.
        /// </summary>
        private string _usure = ConstantList.UsurePneuNonPrecise;
        public string Usure
        {
            get => _usure;
            set
            {
                // Equal values return early, so a reassigned wear neither rebuilds the options nor
                // marks the zone.
                if (_usure != value)
                {
                    _usure = value;
                    // The options are rebuilt before Usure is notified, so a listener on Usure
                    // already sees the new highlighted option.
                    UpdateCheckBox();

                    NotifyPropertyChanged(nameof(Usure));
                    // While no Zone is attached, as during a read, the options still rebuild but
                    // nothing is marked modified.
                    if (Zone != null)
                        Zone.Modified = true;
                }
            }
        }

        private bool _deformation;
        public bool Deformation
        {
            get => _deformation;
            set
            {
                // Same rule as the wear: only a real change recolours and marks the zone.
                if (_deformation != value)
                {
                    _deformation = value;
                    NotifyPropertyChanged(nameof(Deformation));
                    DeformationColor = value ? "#ff6600" : "#b3b3b3";

                    if (Zone != null)
                        Zone.Modified = true;
                }
            }
        }

        /// <summary>
        /// Grey matches Deformation's default of false. Not stored.
        /// </summary>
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

        /// <summary>
        /// Starts true to match the initial null wear. UpdateCheckBox turns it off for any other
        /// value.
        /// </summary>
        private bool _nonPrecise = true;
        /// <summary>
        /// The initial wear is ConstantList.UsurePneuNonPrecise. UpdateCheckBox first runs when
        /// Usure changes, so these initial values stand in for that option until then.
        /// </summary>
        [Ignore]
        public bool NonPrecise
        {
            get => _nonPrecise;
            set
            {
                if (_nonPrecise != value)
                {
                    _nonPrecise = value;
                    NotifyPropertyChanged(nameof(NonPrecise));
                }
            }
        }

        /// <summary>
        /// Orange with radius 5 are the initial display of the highlighted NonPrecise option.
        /// </summary>
        private string _nonPreciseColor = "#ff6600";
        [Ignore]
        public string NonPreciseColor
        {
            get => _nonPreciseColor;
            set
            {
                if (_nonPreciseColor != value)
                {
                    _nonPreciseColor = value;
                    NotifyPropertyChanged(nameof(NonPreciseColor));
                }
            }
        }

        private int _nonPreciseRadius = 5;
        [Ignore]
        public int NonPreciseRadius
        {
            get => _nonPreciseRadius;
            set
            {
                if (_nonPreciseRadius != value)
                {
                    _nonPreciseRadius = value;
                    NotifyPropertyChanged(nameof(NonPreciseRadius));
                }
            }
        }

        /// <summary>
        /// Each ValN flag goes with ValNColor and ValNRadius. UpdateCheckBox rewrites all of them
        /// on every wear change, so values set directly last only until the next change.
        /// </summary>
        private bool _val0;
        /// <summary>
        /// Setting a ValN flag here does not change Usure. Display only flows from Usure to the
        /// flags, never back.
        /// </summary>
        [Ignore]
        public bool Val0
        {
            get => _val0;
            set
            {
                if (_val0 != value)
                {
                    _val0 = value;
                    NotifyPropertyChanged(nameof(Val0));
                }
            }
        }

        private string _val0Color = "#b3b3b3";
        [Ignore]
        public string Val0Color
        {
            get => _val0Color;
            set
            {
                if (_val0Color != value)
                {
                    _val0Color = value;
                    NotifyPropertyChanged(nameof(Val0Color));
                }
            }
        }

        /// <summary>
        /// The radius stays 0 until the first UpdateCheckBox, which sets every option to
        /// UsurePneuSquareRadius or UsurePneuRoundedRadius.
        /// </summary>
        private int _val0Radius = 0;
        [Ignore]
        public int Val0Radius
        {
            get => _val0Radius;
            set
            {
                if (_val0Radius != value)
                {
                    _val0Radius = value;
                    NotifyPropertyChanged(nameof(Val0Radius));
                }
            }
        }

        private bool _val25;
        [Ignore]
        public bool Val25
        {
            get => _val25;
            set
            {
                if (_val25 != value)
                {
                    _val25 = value;
                    NotifyPropertyChanged(nameof(Val25));
                }
            }
        }

        private string _val25Color = "#b3b3b3";
        [Ignore]
        public string Val25Color
        {
            get => _val25Color;
            set
            {
                if (_val25Color != value)
                {
                    _val25Color = value;
                    NotifyPropertyChanged(nameof(Val25Color));
                }
            }
        }

        private int _val25Radius = 0;
        [Ignore]
        public int Val25Radius
        {
            get => _val25Radius;
            set
            {
                if (_val25Radius != value)
                {
                    _val25Radius = value;
                    NotifyPropertyChanged(nameof(Val25Radius));
                }
            }
        }

        private bool _val50;
        [Ignore]
        public bool Val50
        {
            get => _val50;
            set
            {
                if (_val50 != value)
                {
                    _val50 = value;
                    NotifyPropertyChanged(nameof(Val50));
                }
            }

        }

        private string _val50Color = "#b3b3b3";
        [Ignore]
        public string Val50Color
        {
            get => _val50Color;
            set
            {
                if (_val50Color != value)
                {
                    _val50Color = value;
                    NotifyPropertyChanged(nameof(Val50Color));
                }
            }
        }

        private int _val50Radius = 0;
        [Ignore]
        public int Val50Radius
        {
            get => _val50Radius;
            set
            {
                if (_val50Radius != value)
                {
                    _val50Radius = value;
                    NotifyPropertyChanged(nameof(Val50Radius));
                }
            }
        }

        private bool _val75;
        [Ignore]
        public bool Val75
        {
            get => _val75;
            set
            {
                if (_val75 != value)
                {
                    _val75 = value;
                    NotifyPropertyChanged(nameof(Val75));
                }
            }
        }

        private string _val75Color = "#b3b3b3";
        [Ignore]
        public string Val75Color
        {
            get => _val75Color;
            set
            {
                if (_val75Color != value)
                {
                    _val75Color = value;
                    NotifyPropertyChanged(nameof(Val75Color));
                }
            }
        }

        private int _val75Radius = 0;
        [Ignore]
        public int Val75Radius
        {
            get => _val75Radius;
            set
            {
                if (_val75Radius != value)
                {
                    _val75Radius = value;
                    NotifyPropertyChanged(nameof(Val75Radius));
                }
            }
        }

        private bool _val100;
        [Ignore]
        public bool Val100
        {
            get => _val100;
            set
            {
                if (_val100 != value)
                {
                    _val100 = value;
                    NotifyPropertyChanged(nameof(Val100));
                }
            }
        }

        private string _val100Color = "#b3b3b3";
        [Ignore]
        public string Val100Color
        {
            get => _val100Color;
            set
            {
                if (_val100Color != value)
                {
                    _val100Color = value;
                    NotifyPropertyChanged(nameof(Val100Color));
                }
            }
        }

        private int _val100Radius = 0;
        [Ignore]
        public int Val100Radius
        {
            get => _val100Radius;
            set
            {
                if (_val100Radius != value)
                {
                    _val100Radius = value;
                    NotifyPropertyChanged(nameof(Val100Radius));
                }
            }
        }

        /// <summary>
        /// Not a column. It must be attached for wear or deformation changes to reach
        /// Zone.Modified.
        /// </summary>
        [Ignore]
        public Zone Zone { get; set; } = null;

        /// <summary>
        /// Turns every option off and grey first, so UpdateCheckBox leaves at most one option
        /// highlighted.
        /// </summary>
        void ResetCheckBox()
        {
            NonPrecise = false;
            Val0 = false;
            Val25 = false;
            Val50 = false;
            Val75 = false;
            Val100 = false;

            NonPreciseColor = "#b3b3b3";
            NonPreciseRadius = ConstantList.UsurePneuSquareRadius;

            Val0Color = "#b3b3b3";
            Val0Radius = ConstantList.UsurePneuSquareRadius;

            Val25Color = "#b3b3b3";
            Val25Radius = ConstantList.UsurePneuSquareRadius;

            Val50Color = "#b3b3b3";
            Val50Radius = ConstantList.UsurePneuSquareRadius;

            Val75Color = "#b3b3b3";
            Val75Radius = ConstantList.UsurePneuSquareRadius;

            Val100Color = "#b3b3b3";
            Val100Radius = ConstantList.UsurePneuSquareRadius;
        }

        /// <summary>
        /// Rebuilds every option's flag, colour and radius from Usure. Example: Usure set to
        /// UsurePneu50 leaves only Val50 true, orange and rounded, and the other five options grey
        /// and square.
        /// </summary>
        public void UpdateCheckBox()
        {
            // The reset must come first. Otherwise the option of the previous wear would stay
            // highlighted next to the new one. Each setter notifies only on change, so
            // re-selecting the same option raises false then true.
            ResetCheckBox();
            // A wear matching no case keeps every option off, grey and square after the reset.
            switch (Usure)
            {
                case ConstantList.UsurePneu0:
                    Val0 = true;
                    Val0Color = "#ff6600";
                    Val0Radius = ConstantList.UsurePneuRoundedRadius;
                    break;
                case ConstantList.UsurePneu25:
                    Val25 = true;
                    Val25Color = "#ff6600";
                    Val25Radius = ConstantList.UsurePneuRoundedRadius;
                    break;
                case ConstantList.UsurePneu50:
                    Val50 = true;
                    Val50Color = "#ff6600";
                    Val50Radius = ConstantList.UsurePneuRoundedRadius;
                    break;
                case ConstantList.UsurePneu75:
                    Val75 = true;
                    Val75Color = "#ff6600";
                    Val75Radius = ConstantList.UsurePneuRoundedRadius;
                    break;
                case ConstantList.UsurePneu100:
                    Val100 = true;
                    Val100Color = "#ff6600";
                    Val100Radius = ConstantList.UsurePneuRoundedRadius;
                    break;
                case ConstantList.UsurePneuNonPrecise:
                    NonPrecise = true;
                    NonPreciseColor = "#ff6600";
                    NonPreciseRadius = ConstantList.UsurePneuRoundedRadius;
                    break;
            }
        }
    }
}
