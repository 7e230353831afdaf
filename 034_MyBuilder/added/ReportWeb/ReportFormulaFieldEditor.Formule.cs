using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyTranslation.FW;

internal sealed partial class ReportFormulaFieldEditor
{
    /// <summary>
    /// The formula of a report's calculated field: the report's fields come first, then the model's, and the field's
    /// formula rule checks the report's conditions on it.
    /// </summary>
    internal ReportFormulaFieldEditor(ReportVM reportVM, ChampReportVM champ, ReportExecutableBase rapport, ComplementModele complement, UndoRedoManager undoRedoManager,
        ElementsTableur elementsTableur, IReadOnlyTableCorrespondanceOwner projet)
        : base(null, champ, null, true, rapport.Modele, undoRedoManager, elementsTableur, true, projet, true, false, false)
    {
        _ReportVM = reportVM;
        _ReportExecutable = rapport;
        GenerateurIdentifiantChamp = complement != null ? new ContainerGenerateurIdentifiantChamp(rapport, complement, (IChampOwner)rapport.Modele) : new ContainerGenerateurIdentifiantChamp(rapport, (IChampOwner)rapport.Modele);
        HeaderChamps1 = Traduction.rs_Report;
        _Champs1.AddRange(rapport.GetChampsReport(true, true, true).FindAll(c => c.Identifiant != champ.Identifiant).ConvertAll(c => (ChampBase)c).ConvertirToSelectedChampBaseVMCollection());
        _CalculatedFieldRule = new CalculatedFieldRule(rapport, champ.ObjetBinded, rapport.Modele as Modele);
        Regles.Add(_CalculatedFieldRule);
        RemplirChamps(true, true);
    }

    /// <summary>
    /// The fields that the formula names changed: the field's formula rule is checked again.
    /// </summary>
    private void Result_MiseAJourChamp(object sender, System.EventArgs e) => _CalculatedFieldRule?.Verifier();
}
