/// <summary>
/// Declares no members, so every behaviour comes from FormuleBase unchanged.
/// </summary>
internal sealed partial class FormuleAncestry : MyKernel.BI.Execution.Formule.FormuleBase {
}
