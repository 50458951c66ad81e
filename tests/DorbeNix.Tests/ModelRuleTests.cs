/*
 * Checks rules the model classes keep without any screen. It covers the order EtatVehicule walks
 * its zones from a chosen start, how a tyre's wear value selects exactly one box and that box's
 * look, and how a Dossier splits its photos. Walk follows each zone's Next link until null. The
 * walk test therefore relies on InitWorkflowSequence setting those links, and on ResetSequence
 * clearing the sequence before a second start.
 */
using System.Collections.Generic;
using System.Linq;
using DorbeNix.Enums;
using DorbeNix.Models;
using Xunit;

namespace DorbeNix.Tests
{
    public class ModelRuleTests
    {
        [Fact]
        public void ZoneWalkGoesRoundFromTheFirstZoneAndEndsOnTheRoof()
        {
            var etatVehicule = new EtatVehicule();

            etatVehicule.InitWorkflowSequence(etatVehicule.ZoneCD);

            // Starting at CoteDroit, the walk goes round the eight outer zones and puts the roof
            // last. Only the start is IsFirst, and only Toit is IsLast.
            Assert.Equal(new[] { EtatVehiculeZones.CoteDroit, EtatVehiculeZones.ArriereDroit, EtatVehiculeZones.Arriere,
                EtatVehiculeZones.ArriereGauche, EtatVehiculeZones.CoteGauche, EtatVehiculeZones.AvantGauche,
                EtatVehiculeZones.Avant, EtatVehiculeZones.AvantDroit, EtatVehiculeZones.Toit }, Walk(etatVehicule.ZoneCD));
            Assert.True(etatVehicule.ZoneCD.IsFirst);
            Assert.Equal(new[] { EtatVehiculeZones.Toit }, etatVehicule.Zones.Where(z => z.IsLast).Select(z => z.Name));

            etatVehicule.ResetSequence();
            // ResetSequence sets every zone's Sequence to 0, so a different start can then be
            // chosen.
            Assert.All(etatVehicule.Zones, z => Assert.Equal(0, z.Sequence));

            etatVehicule.InitWorkflowSequence(etatVehicule.ZoneT);

            // Starting at the roof puts Toit first, then the outer zones from AvantGauche, and
            // CoteGauche becomes the only last zone.
            Assert.Equal(new[] { EtatVehiculeZones.Toit, EtatVehiculeZones.AvantGauche, EtatVehiculeZones.Avant,
                EtatVehiculeZones.AvantDroit, EtatVehiculeZones.CoteDroit, EtatVehiculeZones.ArriereDroit,
                EtatVehiculeZones.Arriere, EtatVehiculeZones.ArriereGauche, EtatVehiculeZones.CoteGauche }, Walk(etatVehicule.ZoneT));
            Assert.True(etatVehicule.ZoneT.IsFirst);
            Assert.Equal(new[] { EtatVehiculeZones.CoteGauche }, etatVehicule.Zones.Where(z => z.IsLast).Select(z => z.Name));
        }

        [Fact]
        public void TyreWearChecksItsOneBoxAndMarksTheConditionModified()
        {
            var etatVehicule = new EtatVehicule();
            var pneu = etatVehicule.ZoneAVG.Pneu;

            // null is included: it must check the NonPrecise box, which is keyed below by the
            // empty string.
            foreach (var usure in new[] { "0", "25", "50", "75", "100", null })
            {
                pneu.Usure = usure;

                var boxes = new Dictionary<string, (bool Checked, string Color, int Radius)>
                {
                    [""] = (pneu.NonPrecise, pneu.NonPreciseColor, pneu.NonPreciseRadius),
                    ["0"] = (pneu.Val0, pneu.Val0Color, pneu.Val0Radius),
                    ["25"] = (pneu.Val25, pneu.Val25Color, pneu.Val25Radius),
                    ["50"] = (pneu.Val50, pneu.Val50Color, pneu.Val50Radius),
                    ["75"] = (pneu.Val75, pneu.Val75Color, pneu.Val75Radius),
                    ["100"] = (pneu.Val100, pneu.Val100Color, pneu.Val100Radius),
                };
                foreach (var box in boxes)
                {
                    var expected = box.Key == (usure ?? "");
                    // Only the box matching the wear is checked, coloured #ff6600 with radius 5,
                    // and every other box is #b3b3b3 with radius 0. For example, with Usure "50"
                    // only Val50 is checked.
                    Assert.Equal((expected, expected ? "#ff6600" : "#b3b3b3", expected ? 5 : 0), box.Value);
                }
            }
            // Setting the wear marks both the zone and the whole condition as modified.
            Assert.True(etatVehicule.ZoneAVG.Modified);
            Assert.True(etatVehicule.Modified);
        }

        [Fact]
        public void PhotosWithAFileAreMobileAndTheOthersStandForTheBackOfficeOnes()
        {
            var dossier = new Dossier
            {
                Photos = new List<Photo> { new Photo { Nom = "a.jpg" }, new Photo(), new Photo { Nom = "b.jpg" }, new Photo { Nom = "" } }
            };

            // A photo counts as mobile only when its Nom is neither null nor empty, and the list
            // keeps the given order.
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, dossier.PhotosMobile.Select(p => p.Nom));
            Assert.Equal(2, dossier.PhotosAriane.Count());
            // The two photos with no name or an empty name make up the Ariane list.
            Assert.All(dossier.PhotosAriane, p => Assert.True(string.IsNullOrEmpty(p.Nom)));
        }

        private static IEnumerable<EtatVehiculeZones> Walk(Zone first)
        {
            // Yields zone names from the given zone onward until a zone has no Next.
            for (var zone = first; zone != null; zone = zone.Next)
                yield return zone.Name;
        }
    }
}
