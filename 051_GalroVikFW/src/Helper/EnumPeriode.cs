/*
 * Time units from second to year, in increasing order of length.
 */
using MyCore.FW;

namespace GalroVik.FW.Helper
{
    public enum EnumPeriode
    {
        Seconde,
        Minute,
        Heure,
        Jour,
        Mois,
        Annee
    }
}
