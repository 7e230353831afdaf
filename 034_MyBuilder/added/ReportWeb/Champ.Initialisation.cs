using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

/// <summary>
/// When a field's formula is to be initialised.
/// </summary>
internal enum EnumTypeInitialisation
{
    /// <summary>Before an execution: a calculated field whose execution formula is not generated from its text.</summary>
    ChampExecution
}

internal static class ChampInitialisationHelper
{
    /// <summary>
    /// A calculated field is to be initialised before an execution when it has no execution formula, or one generated
    /// from another text.
    /// </summary>
    internal static bool ChampAInitialiser(this Champ p_Champ, EnumTypeInitialisation p_Type) =>
        p_Type == EnumTypeInitialisation.ChampExecution
        && p_Champ.Calcul != EnumCalcul.NonCalcule
        && !string.IsNullOrEmpty(p_Champ.TexteFormule?.TexteOrigine)
        && (p_Champ.FormuleTelbeZa == null || ((IChampFormule)p_Champ).DernierFormuleCreer != p_Champ.TexteFormule.TexteOrigine);
}
