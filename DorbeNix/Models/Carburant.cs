/*
 * Stores NiveauCarburant for an InfoVehicule row as a persisted column, and derives from it six
 * UI-only boxes (NonPrecise, Val0, Val25, Val50, Val75, Val100), each with a selected flag, a
 * color string and a corner radius. Setting NiveauCarburant runs UpdateCheckBox, which first calls
 * ResetCheckBox to clear every box and then selects at most one box by matching the value against
 * ConstantList constants. Every setter raises a change notification only when the value really
 * changes, and a real change to NiveauCarburant also flags the linked InfoVehicule as modified.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using DorbeNix.Common;

namespace DorbeNix.Models
{
    [Table("Carburant")]
    public class Carburant : ModelBase
    {
        /// <summary>
        /// Database-generated key; it stays 0 until the row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Links this row to its InfoVehicule row by id; the InfoVehicule navigation property below
        /// is not filled from this column by any code here.
        /// </summary>
        [ForeignKey(typeof(InfoVehicule))]
        public int InfoVehiculeId { get; set; }

        private string _carburant = null;
        /// <summary>
        /// The only persisted value besides the keys; every [Ignore] property below is recomputed
        /// from it and is never stored.
        /// </summary>
        public string NiveauCarburant
        {
            get => _carburant;
            set
            {
                // Assigning the same string again does nothing, so it neither rebuilds the boxes
                // nor marks the parent as modified.
                if (_carburant != value)
                {
                    _carburant = value;
                    // The boxes are rebuilt before the notification, so a listener reacting to
                    // NiveauCarburant already sees the matching box state.
                    UpdateCheckBox();

                    NotifyPropertyChanged(nameof(NiveauCarburant));
                    // InfoVehicule is [Ignore] and starts null, so the parent is flagged only when
                    // it has been assigned; otherwise the change is not reported to it.
                    if (InfoVehicule != null)
                        InfoVehicule.Modified = true;
                }
            }
        }

        /// <summary>
        /// Starts true with the same color the switch gives a chosen box, so a fresh instance shows
        /// NonPrecise as selected until UpdateCheckBox runs; its starting radius of 5 is a literal,
        /// not a ConstantList value.
        /// </summary>
        private bool _nonPrecise = true;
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
        /// Val0 through Val100 follow one pattern: a false flag, the reset color and a radius of 0,
        /// until the first ResetCheckBox replaces the radius with
        /// ConstantList.CarburantSquareRadius.
        /// </summary>
        private bool _val0;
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
        /// Only set by other code; nothing in this class ever assigns it.
        /// </summary>
        [Ignore]
        public InfoVehicule InfoVehicule { get; set; } = null;

        /// <summary>
        /// Puts all six boxes into the unselected state: flag false, reset color and the square
        /// radius from ConstantList.
        /// </summary>
        void ResetCheckBox()
        {
            // Because each setter compares before notifying, only boxes that were actually
            // selected raise notifications here.
            NonPrecise = false;
            Val0 = false;
            Val25 = false;
            Val50 = false;
            Val75 = false;
            Val100 = false;

            NonPreciseColor = "#b3b3b3";
            NonPreciseRadius = ConstantList.CarburantSquareRadius;

            Val0Color = "#b3b3b3";
            Val0Radius = ConstantList.CarburantSquareRadius;

            Val25Color = "#b3b3b3";
            Val25Radius = ConstantList.CarburantSquareRadius;

            Val50Color = "#b3b3b3";
            Val50Radius = ConstantList.CarburantSquareRadius;

            Val75Color = "#b3b3b3";
            Val75Radius = ConstantList.CarburantSquareRadius;

            Val100Color = "#b3b3b3";
            Val100Radius = ConstantList.CarburantSquareRadius;
        }

        /// <summary>
        /// Public so callers can rebuild the boxes without changing the level; each call clears and
        /// then reselects, so calling it twice with Val50 selected raises a false-then-true pair of
        /// notifications for Val50, Val50Color and Val50Radius.
        /// </summary>
        public void UpdateCheckBox()
        {
            // Clearing first keeps at most one box selected; without it, moving from a 25 value to
            // a 50 value would leave both Val25 and Val50 marked.
            ResetCheckBox();
            // A null or unmatched NiveauCarburant hits no case, so every box stays in the reset
            // state.
            switch (NiveauCarburant)
            {
                case ConstantList.Carburant0:
                    Val0 = true;
                    Val0Color = "#ff6600";
                    Val0Radius = ConstantList.CarburantRoundedRadius;
                    break;
                // Each Bis constant selects the same box as its plain counterpart, so two stored
                // strings can map to one box; Carburant0 and CarburantNonPrecise have no Bis
                // variant.
                case ConstantList.Carburant25:
                case ConstantList.Carburant25Bis:
                    Val25 = true;
                    Val25Color = "#ff6600";
                    Val25Radius = ConstantList.CarburantRoundedRadius;
                    break;
                case ConstantList.Carburant50:
                case ConstantList.Carburant50Bis:
                    Val50 = true;
                    Val50Color = "#ff6600";
                    Val50Radius = ConstantList.CarburantRoundedRadius;
                    break;
                case ConstantList.Carburant75:
                case ConstantList.Carburant75Bis:
                    Val75 = true;
                    Val75Color = "#ff6600";
                    Val75Radius = ConstantList.CarburantRoundedRadius;
                    break;
                case ConstantList.Carburant100:
                case ConstantList.Carburant100Bis:
                    Val100 = true;
                    Val100Color = "#ff6600";
                    Val100Radius = ConstantList.CarburantRoundedRadius;
                    break;
                // The NonPrecise box is chosen only by its own constant, never as a fallback for
                // unknown values.
                case ConstantList.CarburantNonPrecise:
                    NonPrecise = true;
                    NonPreciseColor = "#ff6600";
                    NonPreciseRadius = ConstantList.CarburantRoundedRadius;
                    break;
            }
        }
    }
}
