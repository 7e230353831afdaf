/*
 * Turns a project loading state into its translated label for display. The labelled states are
 * NonCharge, ChargementPlanifie, EnCoursDeChargement, Charge and EnErreur, and each maps to its
 * own resource string. Any other value is rejected rather than shown as an empty label.
 */
using MyTranslation.FW;
using System;

namespace MyServer.Service.MyEnum
{
    public static class EnumEtatChargementProjetServeurHelper
    {
        public static string GetFormattedLibelle(this EnumEtatChargementProjetServeur etatIdentityProvider)
        {
            switch (etatIdentityProvider)
            {
                case EnumEtatChargementProjetServeur.NonCharge:
                    return Traduction.rs_ChargementProjetServeur_NonCharge;

                case EnumEtatChargementProjetServeur.ChargementPlanifie:
                    return Traduction.rs_ChargementProjetServeur_ChargementPlanifie;

                case EnumEtatChargementProjetServeur.EnCoursDeChargement:
                    return Traduction.rs_ChargementProjetServeur_EnCoursDeChargement;

                case EnumEtatChargementProjetServeur.Charge:
                    return Traduction.rs_ChargementProjetServeur_Charge;

                case EnumEtatChargementProjetServeur.EnErreur:
                    return Traduction.rs_ChargementProjetServeur_EnErreur;

                default:
                    // A value outside the five cases, such as an integer cast to the enum, throws
                    // with that value attached.
                    throw new ArgumentOutOfRangeException(nameof(etatIdentityProvider), etatIdentityProvider, null);
            }
        }
    }
}
