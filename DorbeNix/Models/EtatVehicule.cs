/*
 * Holds one dossier's vehicle condition as a tree of bindable objects stored through SQLite with
 * cascading relations: zones with their body, tyre and light marks, and vehicle information with
 * its fuel and windscreen. The constructors set each child's back-reference to its parent, which
 * lets a change climb the tree: a light mark sets its zone's Modified, and a windscreen mark sets
 * the information's Modified, which sets the condition's. Filling from a back-office DTO runs
 * those same setters, so it ends by clearing every flag. InitWorkflowSequence links the zones into
 * a walk, and ResetSequence undoes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorbeNix.Enums;
using DorbeNix.Models.Dto;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DorbeNix.Models
{
    /// <summary>
    /// The vehicle condition of a dossier: nine zones, the vehicle information, the other parts,
    /// the alarm code and a comment. Modified tells of changes not saved yet: any change of a zone,
    /// of the information, of an other part or of the comment sets it.
    /// </summary>
    [Table("EtatVehicule")]
    public class EtatVehicule : ModelBase
    {
        /// <summary>
        /// A new condition already holds its nine zones, in the order of EtatVehiculeZones, and its
        /// vehicle information.
        /// </summary>
        public EtatVehicule()
        {
            // Builds one zone per value that Enum.GetValues returns. NewZone gives each zone its
            // name and its back-reference, so the zones can take marks straight away.
            Zones = Enum.GetValues(typeof(EtatVehiculeZones)).Cast<EtatVehiculeZones>().Select(NewZone).ToList();
            // The setters test these back-references before marking: the windscreen marks the
            // information, and the information marks this condition. Without them, changes would
            // never raise Modified.
            InfoVehicule = new InfoVehicule { EtatVehicule = this };
            InfoVehicule.Carburant = new Carburant { InfoVehicule = InfoVehicule };
            InfoVehicule.PareBrise = new PareBrise { InfoVehicule = InfoVehicule };
        }

        /// <summary>
        /// A condition holding the values the back-office sent; without any, a new one.
        /// </summary>
        public EtatVehicule(EtatVehiculeDto etatVehiculeDto) : this()
        {
            // A null DTO leaves the condition exactly as this() built it, with all its zones and
            // its information.
            if (etatVehiculeDto == null)
                return;

            // A null zone list is read as empty. Each DTO zone is matched by the text of the enum
            // name, so "Toit" finds the roof zone. A name with no match is skipped, and when two
            // DTO zones share a name, the later one's values win.
            foreach (var zoneDto in etatVehiculeDto.Zones ?? new List<EtatVehiculeDto.ZoneDto>())
            {
                var zone = Zones.Find(z => z.Name.ToString() == zoneDto.Name);
                if (zone == null)
                    continue;
                // These assignments go through the setters, so they update the colours and mark
                // the zone modified. ClearModified below undoes that marking.
                zone.Carrosserie.Cassure = zoneDto.Carrosserie.Cassure;
                zone.Carrosserie.Deformation = zoneDto.Carrosserie.Deformation;
                zone.Carrosserie.Rayure = zoneDto.Carrosserie.Rayure;
                zone.Carrosserie.Jante = zoneDto.Carrosserie.Jante;
                zone.Pneu.Usure = zoneDto.Pneu.Usure;
                zone.Pneu.Deformation = zoneDto.Pneu.Deformation;
                zone.Feux.Felure = zoneDto.Feux.Felure;
                zone.Feux.Eclat = zoneDto.Feux.Eclat;
                zone.Feux.Cassure = zoneDto.Feux.Cassure;
                zone.Feux.Rayure = zoneDto.Feux.Rayure;
                zone.Feux.Ampoule = zoneDto.Feux.Ampoule;
            }

            // Without vehicle information in the DTO, the fuel, mileage and windscreen keep the
            // defaults of a new condition.
            if (etatVehiculeDto.InfoVehicule != null)
            {
                InfoVehicule.Carburant.NiveauCarburant = etatVehiculeDto.InfoVehicule.Carburant;
                // EtatVehicule is already attached, so this mileage setter marks the information
                // modified, and the information marks this condition.
                InfoVehicule.Kilometrage = etatVehiculeDto.InfoVehicule.Kilometrage;
                InfoVehicule.PareBrise.Felure = etatVehiculeDto.InfoVehicule.PareBrise.Felure;
                InfoVehicule.PareBrise.Eclat = etatVehiculeDto.InfoVehicule.PareBrise.Eclat;
                InfoVehicule.PareBrise.Cassure = etatVehiculeDto.InfoVehicule.PareBrise.Cassure;
                InfoVehicule.PareBrise.Rayure = etatVehiculeDto.InfoVehicule.PareBrise.Rayure;
            }

            // When a value differs from the default, each of these setters sets
            // AutresPiecesModified, or CommentaireModified for the comment.
            Antenne = etatVehiculeDto.Antenne;
            GiletEtTriangle = etatVehiculeDto.GiletEtTriangle;
            EcrousAntivol = etatVehiculeDto.EcrousAntivol;
            RoueSecoursOuKitCrevaison = etatVehiculeDto.RoueSecoursOuKitCrevaison;
            CarteSDNavigation = etatVehiculeDto.CarteSDNavigation;
            CodeAlarme = etatVehiculeDto.CodeAlarme;
            Commentaire = etatVehiculeDto.Commentaire;

            // Clearing comes last, so the copied values count as the saved state and not as user
            // changes.
            ClearModified();
        }

        /// <summary>
        /// Row key assigned by SQLite on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Foreign key to the dossier row this condition belongs to.
        /// </summary>
        [ForeignKey(typeof(Dossier))]
        public int DossierId { get; set; }

        private bool _toBeSent;
        /// <summary>
        /// Stored with the row, unlike Modified. As with every setter here, PropertyChanged is
        /// raised only on a real change, so assigning the same value refreshes no view.
        /// </summary>
        public bool ToBeSent
        {
            get => _toBeSent;
            set
            {
                if (_toBeSent != value)
                {
                    _toBeSent = value;
                    NotifyPropertyChanged(nameof(ToBeSent));
                }
            }
        }

        private bool _modified;
        /// <summary>
        /// Not stored, so it only describes changes made since the object was built or last
        /// cleared. Nothing in this class sets it back to false except ClearModified.
        /// </summary>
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
            }
        }

        /// <summary>
        /// The zone on screen; null on the exploded view and the extra pages.
        /// </summary>
        private Zone _currentZone;
        /// <summary>
        /// Not stored; it is view state only.
        /// </summary>
        [Ignore]
        public Zone CurrentZone
        {
            get => _currentZone;
            set
            {
                if (_currentZone != value)
                {
                    _currentZone = value;
                    NotifyPropertyChanged(nameof(CurrentZone));
                }
            }
        }

        /// <summary>
        /// Cascade All lets SQLiteNetExtensions insert, read and delete the zones together with the
        /// condition, matched back through Zone.EtatVehicule.
        /// </summary>
        [OneToMany(inverseProperty: nameof(Zone.EtatVehicule), CascadeOperations = CascadeOperation.All)]
        public List<Zone> Zones { get; set; }

        /// <summary>
        /// With cascading, the information row, and through it its fuel and windscreen, follows the
        /// condition in every database operation.
        /// </summary>
        [OneToOne(inverseProperty: nameof(Models.InfoVehicule.EtatVehicule), CascadeOperations = CascadeOperation.All)]
        public InfoVehicule InfoVehicule { get; set; }

        /// <summary>
        /// Each shortcut searches Zones by name on every read. It follows whatever list Zones holds
        /// and gives null when no zone of that name is in it.
        /// </summary>
        public Zone ZoneAVG => Zones.Find(z => z.Name == EtatVehiculeZones.AvantGauche);

        public Zone ZoneAV => Zones.Find(z => z.Name == EtatVehiculeZones.Avant);

        public Zone ZoneAVD => Zones.Find(z => z.Name == EtatVehiculeZones.AvantDroit);

        public Zone ZoneCD => Zones.Find(z => z.Name == EtatVehiculeZones.CoteDroit);

        public Zone ZoneARD => Zones.Find(z => z.Name == EtatVehiculeZones.ArriereDroit);

        public Zone ZoneAR => Zones.Find(z => z.Name == EtatVehiculeZones.Arriere);

        public Zone ZoneARG => Zones.Find(z => z.Name == EtatVehiculeZones.ArriereGauche);

        public Zone ZoneCG => Zones.Find(z => z.Name == EtatVehiculeZones.CoteGauche);

        public Zone ZoneT => Zones.Find(z => z.Name == EtatVehiculeZones.Toit);

        private bool _antenne;
        public bool Antenne
        {
            get => _antenne;
            set
            {
                // Only a real change updates the colour and sets AutresPiecesModified, which in
                // turn sets Modified. Assigning the current value again marks nothing.
                if (_antenne != value)
                {
                    _antenne = value;
                    NotifyPropertyChanged(nameof(Antenne));
                    // The colour follows the flag: the marked colour for true, back to the default
                    // for false.
                    AntenneColor = value ? "#ff6600" : "#b3b3b3";

                    AutresPiecesModified = true;
                }
            }
        }
        /// <summary>
        /// Starts at the default colour to match the flag's false default.
        /// </summary>
        private string _antenneColor = "#b3b3b3";

        [Ignore]
        public string AntenneColor
        {
            get => _antenneColor;
            set
            {
                if (_antenneColor != value)
                {
                    _antenneColor = value;
                    NotifyPropertyChanged(nameof(AntenneColor));
                }
            }
        }

        private bool _giletEtTriangle;
        public bool GiletEtTriangle
        {
            get => _giletEtTriangle;
            set
            {
                // Same rule as Antenne: a real change moves the colour and marks the other parts.
                if (_giletEtTriangle != value)
                {
                    _giletEtTriangle = value;
                    NotifyPropertyChanged(nameof(GiletEtTriangle));
                    GiletEtTriangleColor = value ? "#ff6600" : "#b3b3b3";

                    AutresPiecesModified = true;
                }
            }
        }
        private string _giletEtTriangleColor = "#b3b3b3";

        [Ignore]
        public string GiletEtTriangleColor
        {
            get => _giletEtTriangleColor;
            set
            {
                if (_giletEtTriangleColor != value)
                {
                    _giletEtTriangleColor = value;
                    NotifyPropertyChanged(nameof(GiletEtTriangleColor));
                }
            }
        }

        private bool _ecrousAntivol;
        public bool EcrousAntivol
        {
            get => _ecrousAntivol;
            set
            {
                // Same rule as Antenne.
                if (_ecrousAntivol != value)
                {
                    _ecrousAntivol = value;
                    NotifyPropertyChanged(nameof(EcrousAntivol));
                    EcrousAntivolColor = value ? "#ff6600" : "#b3b3b3";

                    AutresPiecesModified = true;
                }
            }
        }
        private string _ecrousAntivolColor = "#b3b3b3";

        [Ignore]
        public string EcrousAntivolColor
        {
            get => _ecrousAntivolColor;
            set
            {
                if (_ecrousAntivolColor != value)
                {
                    _ecrousAntivolColor = value;
                    NotifyPropertyChanged(nameof(EcrousAntivolColor));
                }
            }
        }

        private bool _roueSecoursOuKitCrevaison;
        public bool RoueSecoursOuKitCrevaison
        {
            get => _roueSecoursOuKitCrevaison;
            set
            {
                // Same rule as Antenne.
                if (_roueSecoursOuKitCrevaison != value)
                {
                    _roueSecoursOuKitCrevaison = value;
                    NotifyPropertyChanged(nameof(RoueSecoursOuKitCrevaison));
                    RoueSecoursOuKitCrevaisonColor = value ? "#ff6600" : "#b3b3b3";

                    AutresPiecesModified = true;
                }
            }
        }
        private string _roueSecoursOuKitCrevaisonColor = "#b3b3b3";

        [Ignore]
        public string RoueSecoursOuKitCrevaisonColor
        {
            get => _roueSecoursOuKitCrevaisonColor;
            set
            {
                if (_roueSecoursOuKitCrevaisonColor != value)
                {
                    _roueSecoursOuKitCrevaisonColor = value;
                    NotifyPropertyChanged(nameof(RoueSecoursOuKitCrevaisonColor));
                }
            }
        }

        private bool _carteSDNavigation;
        public bool CarteSDNavigation
        {
            get => _carteSDNavigation;
            set
            {
                // Same rule as Antenne.
                if (_carteSDNavigation != value)
                {
                    _carteSDNavigation = value;
                    NotifyPropertyChanged(nameof(CarteSDNavigation));
                    CarteSDNavigationColor = value ? "#ff6600" : "#b3b3b3";

                    AutresPiecesModified = true;
                }
            }
        }
        private string _carteSDNavigationColor = "#b3b3b3";

        [Ignore]
        public string CarteSDNavigationColor
        {
            get => _carteSDNavigationColor;
            set
            {
                if (_carteSDNavigationColor != value)
                {
                    _carteSDNavigationColor = value;
                    NotifyPropertyChanged(nameof(CarteSDNavigationColor));
                }
            }
        }

        private string _codeAlarme;
        public string CodeAlarme
        {
            get => _codeAlarme;
            set
            {
                // This is a plain string comparison, so null and "" differ. Clearing a null code
                // to an empty string still counts as a change and marks the other parts.
                if (_codeAlarme != value)
                {
                    _codeAlarme = value;
                    NotifyPropertyChanged(nameof(CodeAlarme));
                    // The alarm code has no colour, but it shares the other parts' flag.
                    AutresPiecesModified = true;
                }
            }
        }

        private string _commentaire;
        public string Commentaire
        {
            get => _commentaire;
            set
            {
                if (_commentaire != value)
                {
                    _commentaire = value;
                    NotifyPropertyChanged(nameof(Commentaire));
                    // CommentaireLength has no setter of its own, so its change is raised here to
                    // refresh the counter.
                    NotifyPropertyChanged(nameof(CommentaireLength));
                    CommentaireModified = true;
                }
            }
        }

        /// <summary>
        /// Characters used out of the 800 allowed, as "12/800".
        /// </summary>
        public string CommentaireLength => string.Format("{0}/{1}", Commentaire?.Length ?? 0, Common.ConstantList.CommentaireMaxLength);

        /// <summary>
        /// Height of the comment box.
        /// </summary>
        public int CommentaireHeight => 150;

        /// <summary>
        /// Set when an other part or the alarm code changes; also sets Modified.
        /// </summary>
        private bool _autresPiecesModified;
        [Ignore]
        public bool AutresPiecesModified
        {
            get => _autresPiecesModified;
            set
            {
                if (_autresPiecesModified != value)
                {
                    _autresPiecesModified = value;
                    NotifyPropertyChanged(nameof(AutresPiecesModified));
                }
                // Setting true reaches Modified even when this flag was already true, so a later
                // change still marks the condition after Modified alone was cleared. Setting false
                // never clears Modified.
                if (value)
                    Modified = true;
            }
        }

        /// <summary>
        /// Set when the comment changes; also sets Modified.
        /// </summary>
        private bool _commentaireModified;
        [Ignore]
        public bool CommentaireModified
        {
            get => _commentaireModified;
            set
            {
                if (_commentaireModified != value)
                {
                    _commentaireModified = value;
                    NotifyPropertyChanged(nameof(CommentaireModified));
                }
                // Same rule as AutresPiecesModified: true always reaches Modified, and false
                // leaves it as it is.
                if (value)
                    Modified = true;
            }
        }

        /// <summary>
        /// Sets the walk through the zones from the zone tapped first: round the vehicle in the
        /// order of EtatVehiculeZones, then the roof. When the roof comes first, the walk goes
        /// round the vehicle after it from the front left.
        /// </summary>
        public void InitWorkflowSequence(Zone first)
        {
            // The tour holds every zone that is not the roof, sorted by the enum's underlying
            // value.
            var tour = Zones.Where(z => !z.IsToit).OrderBy(z => z.Name).ToList();
            var walk = new List<Zone>();
            if (first.IsToit)
            {
                walk.Add(first);
                walk.AddRange(tour);
            }
            else
            {
                // Rotates the tour to start at the tapped zone. With tour zones t0 to t7 and t3
                // tapped, the walk is t3 to t7, then t0, t1, t2, then the roof. A zone not in the
                // tour gives -1, where Skip(-1) keeps everything and Take(-1) keeps nothing, so
                // the walk becomes the tour in order followed by the roof.
                var start = tour.IndexOf(first);
                walk.AddRange(tour.Skip(start));
                walk.AddRange(tour.Take(start));
                walk.Add(ZoneT);
            }

            // Numbering starts at 1, while ResetSequence uses 0 for a zone outside any walk. Only
            // the first zone gets IsFirst. Each zone points to the next, and the last points to
            // null.
            for (int i = 0; i < walk.Count; i++)
            {
                walk[i].Sequence = i + 1;
                walk[i].IsFirst = i == 0;
                walk[i].Next = i + 1 < walk.Count ? walk[i + 1] : null;
            }
        }

        public void ResetSequence()
        {
            // Puts every zone back to no number, not first and no next, which is the state before
            // InitWorkflowSequence.
            foreach (var zone in Zones)
            {
                zone.Sequence = 0;
                zone.IsFirst = false;
                zone.Next = null;
            }
        }

        /// <summary>
        /// Clears every modified flag: a condition just built or read from the database holds no
        /// change to save.
        /// </summary>
        internal void ClearModified()
        {
            // Modified is cleared on its own at the end, because setting any of the shown section
            // flags to false never clears it.
            Zones.ForEach(z => z.Modified = false);
            InfoVehicule.Modified = false;
            AutresPiecesModified = false;
            CommentaireModified = false;
            Modified = false;
        }

        private Zone NewZone(EtatVehiculeZones name)
        {
            // Each part gets its zone as a back-reference so its setters can mark the zone
            // modified. Without it, a mark would change the colour but not the zone.
            var zone = new Zone { Name = name, EtatVehicule = this };
            zone.Carrosserie = new Carrosserie { Zone = zone };
            zone.Pneu = new Pneu { Zone = zone };
            zone.Feux = new Feux { Zone = zone };
            return zone;
        }
    }
}
