/*
 * Returns the translated label for a connection state, connected or not; any other value throws
 * ArgumentOutOfRangeException with the parameter name and value.
 */
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class EnumEtatConnexionHelper
{
    public static string GetLibelle(this EnumEtatConnexion etat)
    {
        return etat switch
        {
            EnumEtatConnexion.NonConnected => Traduction.rs_NonConnecte,
            EnumEtatConnexion.Connected => Traduction.rs_Connecte,
            _ => throw new ArgumentOutOfRangeException("etat", etat, null)
        };
    }
}
