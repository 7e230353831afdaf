/// <summary>
/// Declares no members, so every behaviour comes from FormuleBase unchanged.
/// </summary>
internal sealed class FormulaFieldResolver : MyKernel.BI.Execution.Formule.FormuleBase {
}
