using System.Linq;
using GalroVik.FW.Classe;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.Commun;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;

/// <summary>
/// The zoom's export to the spreadsheet: its workbook, its report and the spreadsheet shown while it is written.
/// </summary>
internal sealed partial class ReportZoomVM
{
    private TableurBase _TableurExport;

    /// <summary>
    /// A new workbook whose sheet bears the export's name, frozen while the report is written, or the workbook open in
    /// the spreadsheet program; null (the error shown) when the spreadsheet cannot be reached.
    /// </summary>
    private TableurBase InitialiserClasseur(string p_NomFeuille)
    {
        if (IsNouveauClasseur)
        {
            _TableurExport = FabriqueTableur.CreerClasseur(TableurRUI.TableurPourExecution, p_NomFeuille, true);
            _TableurExport?.Figer();
            return _TableurExport;
        }
        var lConnexion = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.NeRienFaire, true, false);
        if (!lConnexion.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(lConnexion, string.Empty);
            return null;
        }
        return _TableurExport = lConnexion.Retour;
    }

    /// <summary>
    /// The spreadsheet program is shown, maximised, while the zoom's report is written into it.
    /// </summary>
    private void SetPleinEcranApplicationPendantLExport()
    {
        _TableurExport.AfficherTableur();
        _TableurExport.SetMaximized();
    }

    /// <summary>
    /// The zoom's report: a listing of the report's model over the fields that the zoom uses, with the report's
    /// filters, which hold the selected cell's.
    /// </summary>
    private ReportBuilder GenererReportZoom()
    {
        var lReport = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, _ReportBuilder.ManagerReport, _ReportBuilder.IdentifiantLangueProjetEnCours);
        lReport.TypeReport = EnumTypeReport.Listing;
        lReport.Modele = _ReportBuilder.Modele;
        lReport.AffecterSource(_ReportBuilder.Source);
        lReport.SetFiltreWhere(_ReportBuilder.FiltreWhere.Cloner());
        lReport.SetFiltreHaving(_ReportBuilder.FiltreHaving.Cloner());
        lReport.ChampListings.AddRange(_ChampsUtilised.Select(x_Champ => lReport.CreerChampReport(x_Champ, EnumFonction.Listing)));
        return lReport;
    }
}
