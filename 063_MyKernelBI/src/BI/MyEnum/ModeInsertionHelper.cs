/*
 * Maps each of the four EnumModeInsertion values to its translated label from Traduction; any
 * other value throws ArgumentOutOfRangeException.
 */
using System;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class ModeInsertionHelper
{
    public static string GetLibelle(this EnumModeInsertion mode)
    {
        return mode switch
        {
            EnumModeInsertion.SuppressionTable => Traduction.rs_SuppressionTableCreationTableInsertionDonnees,
            EnumModeInsertion.Cumul => Traduction.rs_InsertionDonnees,
            EnumModeInsertion.MiseAJourLigneInsertion => Traduction.rs_MajDonneesInsertionDonnees,
            EnumModeInsertion.InsertUpdate => Traduction.rs_SuppressionDonneesMiseJourDonneesInsertionDonnees,
            _ => throw new ArgumentOutOfRangeException("Cas non prevu"),
        };
    }
}
