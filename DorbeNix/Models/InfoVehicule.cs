using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    /// <summary>
    /// Vehicle information of a vehicle condition: fuel, windscreen and mileage.
    /// </summary>
    [Table("InfoVehicule")]
    public class InfoVehicule : ModelBase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [ForeignKey(typeof(EtatVehicule))]
        public int EtatVehiculeId { get; set; }

        [OneToOne(inverseProperty: nameof(Models.Carburant.InfoVehicule), CascadeOperations = CascadeOperation.All)]
        public Carburant Carburant { get; set; }

        [OneToOne(inverseProperty: nameof(Models.PareBrise.InfoVehicule), CascadeOperations = CascadeOperation.All)]
        public PareBrise PareBrise { get; set; }

        /// <summary>
        /// The mileage as shown, with a space between thousands ("12 345").
        /// </summary>
        private string _kilometrage;
        public string Kilometrage
        {
            get => _kilometrage;
            set
            {
                if (_kilometrage != value)
                {
                    _kilometrage = value;
                    NotifyPropertyChanged(nameof(Kilometrage));
                    if (EtatVehicule != null)
                        Modified = true;
                }
            }
        }

        /// <summary>
        /// Set by the fuel, the windscreen and the mileage on every change; each time it also marks
        /// the vehicle condition modified, when attached.
        /// </summary>
        private bool _modified;
        [Ignore]
        public bool Modified
        {
            get => _modified;
            set
            {
                if (_modified != value)
                {
                    _modified = value;
                    NotifyPropertyChanged(nameof(Modified));
                }
                if (value && EtatVehicule != null)
                    EtatVehicule.Modified = true;
            }
        }

        [Ignore]
        public EtatVehicule EtatVehicule { get; set; } = null;
    }
}
