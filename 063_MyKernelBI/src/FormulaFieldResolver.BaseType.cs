/// <summary>
/// Declares no members, so every behaviour comes from FormuleBase unchanged.
/// </summary>
internal sealed partial class FormulaFieldResolver : MyKernel.BI.Execution.Formule.FormuleBase {
}
