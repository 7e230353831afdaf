using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele;

/// <summary>
/// A copy of a dashboard report's field put in another report's cells (a KPI's comparison report takes its main
/// report's fields): the copy, named as the field, gets an identifier in the destination report and a view model in
/// its cells; undo takes it out again.
/// </summary>
internal sealed class AjouterChampReport : UndoRedoBase
{
    private readonly ChampReportVM _champ;
    private readonly ReportCenterVM _destination;

    internal AjouterChampReport(ChampReportVM champ, ReportCenterVM origine, ReportCenterVM destination)
    {
        _destination = destination;
        ChampReport copie = FabriqueChampReport.Fabriquer<ChampReport>(destination.ObjetBinded, champ.ObjetBinded.Qualification);
        copie.Copy(champ.ObjetBinded, CopyArgs.Defaut);
        GenerateurIdentifiant.GenererEtModifierId<IChampBase>(destination.ObjetBinded, copie, true, champ.Nom);
        _champ = new ChampReportVM(copie, EnumFonction.Cellule, destination.GetBuilderPageDC().UndoRedoManager, destination.ListeChampsCellules, destination.SelecteurChampReport, false, destination);
        AddSousAction(new AjouterChampDansListe(destination, destination.ListeChampsCellules, _champ, EnumFonction.Cellule, -1));
    }

    /// <summary>Whether the designer's cell preferences are applied to the destination once the field is in (a copy keeps the origin's settings).</summary>
    internal bool AjouterChampPreference { get; init; } = true;

    protected override void InternalDo()
    {
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        if (AjouterChampPreference)
        {
            _destination.GetBuilderPageDC().Preference.AppliquerPreferenceProprieteCellule(_destination.ObjetBinded);
        }
    }

    protected override void InternalUnDo()
    {
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => string.Format(Traduction.rs_AjouterChamp, _champ.Nom);
}
