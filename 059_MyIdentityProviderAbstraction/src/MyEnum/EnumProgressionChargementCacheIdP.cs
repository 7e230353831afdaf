/*
 * Lists the steps of loading the identity provider cache and turns each step into a translated
 * label. The enum is the type of the progress argument taken by the cache loading callback, and
 * GetFormattedLibelle maps a step to its display text.
 */
using System;

namespace MyIdentityProvider.Abstraction.MyEnum
{
    /// <summary>
    /// Declaration order sets the underlying values from 0 to 3, so Initialisation is 0 and
    /// Finalisation is 3.
    /// </summary>
    public enum EnumProgressionChargementCacheIdP
    {
        /// <summary>
        /// Etape Initialisation
        /// </summary>
        Initialisation,

        /// <summary>
        /// Etape Chargement Utilisateurs
        /// </summary>
        ChargementUtilisateurs,

        /// <summary>
        /// Etape Chargement Groupes
        /// </summary>
        ChargementGroupes,

        /// <summary>
        /// Etape Finalisation
        /// </summary>
        Finalisation
    }

    public static class EnumProgressionChargementCacheIdPHelper
    {
        /// <summary>
        /// Obtenir le libellé formaté de l'étape de progression
        /// </summary>
        public static string GetFormattedLibelle(this EnumProgressionChargementCacheIdP progression)
        {
            switch (progression)
            {
                case EnumProgressionChargementCacheIdP.Initialisation:
                    return MyTranslation.FW.Traduction.rs_ProgressionChargementAD_Initialisation;
                case EnumProgressionChargementCacheIdP.ChargementUtilisateurs:
                    return MyTranslation.FW.Traduction.rs_ProgressionChargementAD_Utilisateurs;
                case EnumProgressionChargementCacheIdP.ChargementGroupes:
                    return MyTranslation.FW.Traduction.rs_ProgressionChargementAD_Groupes;
                case EnumProgressionChargementCacheIdP.Finalisation:
                    return MyTranslation.FW.Traduction.rs_ProgressionChargementAD_Finalisation;
                default:
                    // A value that matches none of the four members, such as
                    // (EnumProgressionChargementCacheIdP)7 made by a cast, lands here and throws
                    // ArgumentOutOfRangeException carrying that value.
                    throw new ArgumentOutOfRangeException(nameof(progression), progression, null);
            }
        }
    }
}
