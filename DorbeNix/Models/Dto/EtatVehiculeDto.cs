/*
 * Flattens a vehicle condition into plain serializable classes, one nested class per stored part.
 * The copying constructor walks the zones and the vehicle information once and copies values only,
 * never the stored objects. The parameterless constructor leaves everything null or false for a
 * deserializer to fill. The nested classes start with empty part objects, so a zone or the vehicle
 * information built without parts still has non-null members.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorbeNix.Models.Dto
{
    /// <summary>
    /// A vehicle condition as it is uploaded in DocCtrl.json and as the back-office gives it back
    /// with a dossier: a plain copy of the stored values. Zones holds the nine zones, each named
    /// after EtatVehiculeZones ("AvantGauche" … "Toit"); Usure and Carburant are the stored codes
    /// (null when not given).
    /// </summary>
    public class EtatVehiculeDto
    {
        public EtatVehiculeDto()
        {
        }

        /// <summary>
        /// Requires Zones, each zone's Carrosserie, Pneu and Feux, and InfoVehicule with its
        /// Carburant and PareBrise to be non-null; any missing part throws NullReferenceException.
        /// </summary>
        public EtatVehiculeDto(EtatVehicule etatVehicule)
        {
            // Zone order follows etatVehicule.Zones, and every zone produces one ZoneDto.
            Zones = etatVehicule.Zones.Select(z => new ZoneDto
            {
                Name = z.Name.ToString(),
                Carrosserie = new CarrosserieDto
                {
                    Cassure = z.Carrosserie.Cassure,
                    Deformation = z.Carrosserie.Deformation,
                    Rayure = z.Carrosserie.Rayure,
                    Jante = z.Carrosserie.Jante
                },
                Pneu = new PneuDto
                {
                    Usure = z.Pneu.Usure,
                    Deformation = z.Pneu.Deformation
                },
                Feux = new FeuxDto
                {
                    Felure = z.Feux.Felure,
                    Eclat = z.Feux.Eclat,
                    Cassure = z.Feux.Cassure,
                    Rayure = z.Feux.Rayure,
                    Ampoule = z.Feux.Ampoule
                }
            }).ToList();
            // Keeps only the fuel level code, not the whole Carburant object.
            InfoVehicule = new InfoVehiculeDto
            {
                Carburant = etatVehicule.InfoVehicule.Carburant.NiveauCarburant,
                Kilometrage = etatVehicule.InfoVehicule.Kilometrage,
                PareBrise = new PareBriseDto
                {
                    Felure = etatVehicule.InfoVehicule.PareBrise.Felure,
                    Eclat = etatVehicule.InfoVehicule.PareBrise.Eclat,
                    Cassure = etatVehicule.InfoVehicule.PareBrise.Cassure,
                    Rayure = etatVehicule.InfoVehicule.PareBrise.Rayure
                }
            };
            // The remaining checks and texts are copied as they are; null texts stay null.
            Antenne = etatVehicule.Antenne;
            GiletEtTriangle = etatVehicule.GiletEtTriangle;
            EcrousAntivol = etatVehicule.EcrousAntivol;
            RoueSecoursOuKitCrevaison = etatVehicule.RoueSecoursOuKitCrevaison;
            CarteSDNavigation = etatVehicule.CarteSDNavigation;
            CodeAlarme = etatVehicule.CodeAlarme;
            Commentaire = etatVehicule.Commentaire;
        }

        /// <summary>
        /// Null after the parameterless constructor, unlike the nested part objects, which start
        /// empty.
        /// </summary>
        public List<ZoneDto> Zones { get; set; }

        public InfoVehiculeDto InfoVehicule { get; set; }

        public bool Antenne { get; set; }

        public bool GiletEtTriangle { get; set; }

        public bool EcrousAntivol { get; set; }

        public bool RoueSecoursOuKitCrevaison { get; set; }

        public bool CarteSDNavigation { get; set; }

        public string CodeAlarme { get; set; }

        public string Commentaire { get; set; }

        public class ZoneDto
        {
            public string Name { get; set; }

            /// <summary>
            /// The defaults give a ZoneDto non-null parts even when it is built without them.
            /// </summary>
            public CarrosserieDto Carrosserie { get; set; } = new CarrosserieDto();

            public PneuDto Pneu { get; set; } = new PneuDto();

            public FeuxDto Feux { get; set; } = new FeuxDto();
        }

        public class CarrosserieDto
        {
            public bool Cassure { get; set; }

            public bool Deformation { get; set; }

            public bool Rayure { get; set; }

            public bool Jante { get; set; }
        }

        public class PneuDto
        {
            /// <summary>
            /// A text code rather than a flag; null when no wear was recorded.
            /// </summary>
            public string Usure { get; set; }

            public bool Deformation { get; set; }
        }

        public class FeuxDto
        {
            public bool Felure { get; set; }

            public bool Eclat { get; set; }

            public bool Cassure { get; set; }

            public bool Rayure { get; set; }

            public bool Ampoule { get; set; }
        }

        public class InfoVehiculeDto
        {
            public string Carburant { get; set; }

            /// <summary>
            /// Kept as text, so it is copied without any number parsing.
            /// </summary>
            public string Kilometrage { get; set; }

            /// <summary>
            /// Starts empty, so PareBrise is never null on a new InfoVehiculeDto.
            /// </summary>
            public PareBriseDto PareBrise { get; set; } = new PareBriseDto();
        }

        public class PareBriseDto
        {
            public bool Felure { get; set; }

            public bool Eclat { get; set; }

            public bool Cassure { get; set; }

            public bool Rayure { get; set; }
        }
    }
}
