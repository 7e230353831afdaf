using System.Linq;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;

internal sealed partial class AddChampUndo
{
    /// <summary>
    /// Adds the field to the list of its function, at index (-1 appends), as a sub-action; a
    /// sub-report that is not a KPI sub-report also gets the field's complement in the final
    /// report's group of that sub-report. The label, when given, names the action.
    /// </summary>
    internal AddChampUndo(ChampReportVM champReportVM, int index, ReportVM reportVM, string libelle = null)
    {
        _ChampReportVM = champReportVM;
        _ReportVM = reportVM;
        _Libelle = libelle;
        AddSousAction(new InsertionChamp(champReportVM.GetListeChamps(), champReportVM, index));

        if (reportVM.IsSousReport && !reportVM.IsSousReportKPI)
        {
            var complementModele = reportVM.GetReportFinalVM().SelectedComplementModeleVM;
            _ChampGroupeComplementVM = IdentifiableHelper.GetByIdentifiant(complementModele.ChampsDestinations.OfType<ChampGroupeComplementVM>(), reportVM.Identifiant);
            _ChampComplementVM = new ChampComplementVM(champReportVM.ObjetBinded, complementModele, null) { Parent = _ChampGroupeComplementVM };
        }
    }

    /// <summary>
    /// The report's rules read the field lists: they are checked again after each change.
    /// </summary>
    private void UpdateMapping()
    {
        _ReportVM.RegleChampsNecessaires.Verifier();
        _ReportVM.GetReportRules()?.Verifier();
    }

    /// <summary>
    /// Inserts the field in its list at the index (-1 appends); undo takes it out again.
    /// </summary>
    private sealed class InsertionChamp : UndoRedoBase
    {
        private readonly MyObservableChampReportCollection _Liste;
        private readonly ChampReportVM _Champ;
        private readonly int _Index;

        internal InsertionChamp(MyObservableChampReportCollection liste, ChampReportVM champ, int index)
        {
            _Liste = liste;
            _Champ = champ;
            _Index = index;
        }

        protected override void InternalDo()
        {
            if (_Index == -1)
                _Liste.Add(_Champ);
            else
                _Liste.Insert(_Index, _Champ);
        }

        protected override void InternalUnDo() => _Liste.Remove(_Champ);

        protected override bool InternalIsUtile() => true;

        public override string GetLibelle() => _Champ.Nom;
    }
}
