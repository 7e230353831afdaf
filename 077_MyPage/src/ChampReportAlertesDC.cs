/*
 * Supplies the data context of the alert editor for a report field. The base class manages the
 * alert list, and this class decides how an alert and its view model are created and which undo
 * action records a change.
 */
using Dialogs;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Interface.Theme;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class ChampReportAlertesDC : ProprieteAlertesDC
{
    private readonly IThemeDashboard _theme;

    internal ChampReportAlertesDC(
        ChampReportVM sourceDonneesReportCenterVM,
        UndoRedoManager undoRedoManager,
        ElementsTableur elementsTableur,
        IThemeDashboard theme) : base(sourceDonneesReportCenterVM, undoRedoManager, elementsTableur)
    {
        _theme = theme;
    }

    protected override AlerteVM CreerAlerteVM(Alerte alerteBase, bool allowNew)
    {
        // The cast expects every alert passed in to be an AlerteCenter; any other type throws
        // InvalidCastException.
        return new AlerteColorViewModel((AlerteCenter)alerteBase, base._SelecteurAlerte, base._ElementsTableur, allowNew, _theme);
    }

    protected override Alerte CreerAlerte()
    {
        return FabriqueAlerte.Fabriquer<AlerteCenter>(base.ChampReportVM.ObjetBinded);
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        return new AlertPropertiesUndoAction(base.ChampReportVM, this);
    }
}
