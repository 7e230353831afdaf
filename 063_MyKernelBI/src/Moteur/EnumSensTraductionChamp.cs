/*
 * Directions for translating a field reference between its identifier form and its name form.
 */
namespace MyKernel.BI.Moteur
{
    public enum EnumSensTraductionChamp
    {
        IdentifiantVersNom,
        NomVersIdentifiant,
        IdentifiantVersIdentifiantNom
    }
}
