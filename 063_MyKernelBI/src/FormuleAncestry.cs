/// <summary>
/// Declares no members, so every behaviour comes from FormuleBase unchanged.
/// </summary>
internal sealed class FormuleAncestry : MyKernel.BI.Execution.Formule.FormuleBase {
}
