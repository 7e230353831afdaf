internal sealed partial class ReportFormulaFieldEditor
{
    /// <summary>
    /// The fields that the formula names changed: the field's formula rule is checked again.
    /// </summary>
    private void Result_MiseAJourChamp(object sender, System.EventArgs e) => _CalculatedFieldRule?.Verifier();
}
