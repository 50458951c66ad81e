/*
 * Lists nine zones: eight in order from AvantGauche round to CoteGauche, then Toit.
 */
namespace DorbeNix.Enums
{
    public enum EtatVehiculeZones
    {
        AvantGauche,
        Avant,
        AvantDroit,
        CoteDroit,
        ArriereDroit,
        Arriere,
        ArriereGauche,
        CoteGauche,
        Toit
    }

}
