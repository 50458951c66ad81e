using DorbeNix.Common;
using DorbeNix.Enums;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    /// <summary>
    /// One of the nine zones of the vehicle condition, with its body, tyre and lights marks. The
    /// walk through the zones (Sequence, IsFirst, Next) is set by EtatVehicule and not stored.
    /// </summary>
    [Table("Zone")]
    public class Zone : ModelBase
    {
        /// <summary>
        /// Assigned by the database on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [ForeignKey(typeof(EtatVehicule))]
        public int EtatVehiculeId { get; set; }

        public EtatVehiculeZones Name { get; set; }

        /// <summary>
        /// Reading with children fills each part's Zone from this inverse property, which lets its
        /// edits reach Modified. The cascade also inserts and deletes the three parts with the
        /// zone.
        /// </summary>
        [OneToOne(inverseProperty: nameof(Models.Carrosserie.Zone), CascadeOperations = CascadeOperation.All)]
        public Carrosserie Carrosserie { get; set; }

        [OneToOne(inverseProperty: nameof(Models.Pneu.Zone), CascadeOperations = CascadeOperation.All)]
        public Pneu Pneu { get; set; }

        [OneToOne(inverseProperty: nameof(Models.Feux.Zone), CascadeOperations = CascadeOperation.All)]
        public Feux Feux { get; set; }

        /// <summary>
        /// Set by the zone's parts on every change; each time it also marks the vehicle condition
        /// modified, when attached.
        /// </summary>
        private bool _modified;
        [Ignore]
        public bool Modified
        {
            get => _modified;
            set
            {
                // Notification is sent only on a real change.
                if (_modified != value)
                {
                    _modified = value;
                    NotifyPropertyChanged(nameof(Modified));
                }
                // This check sits outside the equality test. A zone that is already modified still
                // marks the vehicle condition again on each edit, after it has been cleared
                // elsewhere. Setting false never clears it.
                if (value && EtatVehicule != null)
                    EtatVehicule.Modified = true;
            }
        }

        private bool _clicked;
        [Ignore]
        public bool Clicked
        {
            get => _clicked;
            set
            {
                if (_clicked != value)
                {
                    _clicked = value;
                    NotifyPropertyChanged(nameof(Clicked));
                }
            }
        }

        /// <summary>
        /// Position in the walk, from 1; 0 when no walk is set.
        /// </summary>
        private int _sequence;
        [Ignore]
        public int Sequence
        {
            get => _sequence;
            set
            {
                if (_sequence != value)
                {
                    _sequence = value;
                    NotifyPropertyChanged(nameof(Sequence));
                    // IsLast is computed from Sequence, so it is raised here too.
                    NotifyPropertyChanged(nameof(IsLast));
                }
            }
        }

        /// <summary>
        /// IsFirst and Next are plain properties that send no change notification. Setting them
        /// after binding does not refresh a view.
        /// </summary>
        [Ignore]
        public bool IsFirst { get; set; }

        [Ignore]
        public Zone Next { get; set; }

        [Ignore]
        public EtatVehicule EtatVehicule { get; set; } = null;

        public bool IsToit => Name == EtatVehiculeZones.Toit;

        /// <summary>
        /// Only the zone whose Sequence equals the zone count is last. At Sequence 0, outside a
        /// walk, no zone is last.
        /// </summary>
        public bool IsLast => Sequence == ConstantList.EtatVehiculeNbZones;

        /// <summary>
        /// The four corners show the tyre and the lights.
        /// </summary>
        public bool HasPneu => Name == EtatVehiculeZones.AvantGauche || Name == EtatVehiculeZones.AvantDroit
            || Name == EtatVehiculeZones.ArriereDroit || Name == EtatVehiculeZones.ArriereGauche;

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a Name missing from
        /// ZoneNameByType.
        /// </summary>
        public string NameText => ConstantList.ZoneNameByType[Name];

        public string Thumbnail
        {
            get
            {
                switch (Name)
                {
                    case EtatVehiculeZones.AvantGauche:
                        return ConstantList.ZoneThumbnail_1;
                    case EtatVehiculeZones.Avant:
                        return ConstantList.ZoneThumbnail_2;
                    case EtatVehiculeZones.AvantDroit:
                        return ConstantList.ZoneThumbnail_3;
                    case EtatVehiculeZones.CoteDroit:
                        return ConstantList.ZoneThumbnail_4;
                    case EtatVehiculeZones.ArriereDroit:
                        return ConstantList.ZoneThumbnail_5;
                    case EtatVehiculeZones.Arriere:
                        return ConstantList.ZoneThumbnail_6;
                    case EtatVehiculeZones.ArriereGauche:
                        return ConstantList.ZoneThumbnail_7;
                    case EtatVehiculeZones.CoteGauche:
                        return ConstantList.ZoneThumbnail_8;
                    // Every other name, Toit among them, takes the ninth thumbnail.
                    default:
                        return ConstantList.ZoneThumbnail_9;
                }
            }
        }
    }
}
