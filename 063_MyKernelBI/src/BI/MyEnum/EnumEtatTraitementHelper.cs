/*
 * Converts a processing state into a translated label or into the matching progression state; both
 * switches cover the same four values and throw ArgumentOutOfRangeException for any other.
 */
using System;
using MyCore.FW.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class EnumEtatTraitementHelper
{
    public static string GetLibelle(this EnumEtatTraitement etatTraitement)
    {
        return etatTraitement switch
        {
            EnumEtatTraitement.PasLanced => Traduction.rs_Termine,
            EnumEtatTraitement.EnCours => Traduction.rs_EnCours,
            EnumEtatTraitement.EnPause => Traduction.rs_EnPause,
            EnumEtatTraitement.EnAttente => Traduction.rs_EnAttente,
            _ => throw new ArgumentOutOfRangeException("etatTraitement", etatTraitement, "Valeur non géré")
        };
    }

    public static EnumEtatProgression ToEtatProgression(this EnumEtatTraitement etatTraitement)
    {
        // PasLanced has no progression counterpart of the same name and maps to Inconnu; the other
        // three map to progression values of the same name.
        return etatTraitement switch
        {
            EnumEtatTraitement.PasLanced => EnumEtatProgression.Inconnu,
            EnumEtatTraitement.EnCours => EnumEtatProgression.EnCours,
            EnumEtatTraitement.EnPause => EnumEtatProgression.EnPause,
            EnumEtatTraitement.EnAttente => EnumEtatProgression.EnAttente,
            _ => throw new ArgumentOutOfRangeException("etatTraitement", etatTraitement, null)
        };
    }
}
