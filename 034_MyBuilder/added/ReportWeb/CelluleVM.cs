using System.Linq;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele;

/// <summary>
/// View model of a cell or KPI report: the gauge's value bands and the two KPI thresholds (the high one
/// in SeuilHaut, the low one in SeuilBas), bound to the report's own object like the listing and
/// cross-tab models.
/// </summary>
public sealed class CelluleVM : VueModeleBase<ReportExecutableBase>
{
    private static readonly string JaugeDCPropertyName = ReflexionHelper<CelluleVM>.GetNomMembreAvecAjout(x => x.JaugeDC);

    private readonly ReportVM _reportVM;
    private readonly UndoRedoManager _undoRedoManager;
    private JaugeDC _jaugeDC;

    internal CelluleVM(ReportVM reportVM, UndoRedoManager undoRedoManager)
        : base(reportVM.ObjetBinded)
    {
        _reportVM = reportVM;
        _undoRedoManager = undoRedoManager;
    }

    /// <summary>
    /// The gauge's bands; null until gauges are turned on for the report.
    /// </summary>
    public JaugeDC JaugeDC
    {
        get => _jaugeDC;
        set
        {
            _jaugeDC = value;
            OnPropertyChanged(JaugeDCPropertyName);
        }
    }

    /// <summary>
    /// Adds the missing threshold of the given KPI function (SeuilHaut or SeuilBas) through
    /// the report's own command, which refuses a second threshold.
    /// </summary>
    internal void AjouterSeuil(EnumFonction fonction)
    {
        ICommand commande = fonction == EnumFonction.SeuilHaut ? _reportVM.NouveauSeuilHautCommand : _reportVM.NouveauSeuilBasCommand;
        if (commande.CanExecute(null))
            commande.Execute(null);
    }

    /// <summary>
    /// Opens the properties of the existing threshold field of the given KPI function.
    /// </summary>
    internal void EditerSeuil(EnumFonction fonction)
    {
        var seuil = (fonction == EnumFonction.SeuilHaut ? _reportVM.SeuilHaut : _reportVM.SeuilBas).FirstOrDefault();
        if (seuil != null)
            _reportVM.EditerChampReport(seuil);
    }
}
