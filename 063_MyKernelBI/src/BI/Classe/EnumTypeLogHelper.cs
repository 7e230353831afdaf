using MyCore.FW.Classe;
using MyTranslation.FW;
using System;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Type log helper.
/// </summary>
public static class EnumTypeLogHelper
{
    /// <summary>
    /// Obtenir le libelle.
    /// </summary>
    /// <returns>Le libelle.</returns>
    public static string GetLibelle(this EnumTypeLog typeLog) => typeLog switch
    {
        EnumTypeLog.ETL => Traduction.rs_JournalLogsETL,
        EnumTypeLog.Expedition => Traduction.rs_JournalLogsDiffusions,
        EnumTypeLog.Commande => Traduction.rs_JournalLogsCommandes,
        _ => throw new ArgumentOutOfRangeException(nameof(typeLog), typeLog, "Enum Type log inconnu."),
    };
}
