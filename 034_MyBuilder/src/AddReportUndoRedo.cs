/*
 * Adds a sub-report to a multi-report as an undoable action. The constructor prepares everything
 * once: it gives the new report instance an identifier under the final report, applies
 * preferences, builds its view model and builds a destination group field that holds the report's
 * fields. InternalDo adds the report to SousReports, selects it, adds the destination field to the
 * final report's selected complement model and appends a link detail to every existing link.
 * InternalUnDo removes those same pieces and reselects the report that was current when the action
 * was built.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.RPC.Client.Interface;
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.Interface;
using System.Windows;
using MyCore.FW.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyTranslation.FW;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyTableur.FW.VueModele.Classe.MyTableauBase;
using MyBuilder.Engine.Interface.Classe.TelbeZa;
using MyIdentity.BI;


internal sealed class AddReportUndoRedo : UndoRedoBase
{
    #region Fields

    private readonly MultiReportDC _multiReportVM;

    private readonly ReportVM _reportVM;

    // Pour l'Undo
    private readonly ReportVM _oldReportVM;

    /// <summary>
    /// Built once in the constructor, so Do and UnDo add and remove the very same instance, which
    /// Remove needs in order to find it.
    /// </summary>
    private readonly ChampGroupeComplementVM _champDestination;

    #endregion

    #region Protected Methods

    protected override void InternalDo()
    {
        _multiReportVM.SousReports.Add(_reportVM);
        _multiReportVM.SelectionnerReportEtRegenererLiaisons(_reportVM);

        // On ajoute un champ destination au grand Report
        _multiReportVM.ReportFinalVM
            .SelectedComplementModeleVM
            .ChampsDestinations.Add(_champDestination);

        // on ajoute un détail LiaisonDetail pour le nouveau report
        foreach (LiaisonVM l in _multiReportVM.Liaisons)
            l.LiaisonDetails.Add(new LiaisonDetailVM(l, new LiaisonDetail(_reportVM.ObjetBinded, _reportVM.ObjetBinded.GetChamps().GetByNomOrDefault(l.Nom)), _multiReportVM, _multiReportVM.SelecteurMultiReport));
    }

    protected override void InternalUnDo()
    {
        _multiReportVM.SousReports.Remove(_reportVM);
        // Reselects the report captured from builderBaseVM at construction, not whichever report
        // happened to be selected just before Do.
        _multiReportVM.SelectionnerReportEtRegenererLiaisons(_oldReportVM);

        // On enlève le champ destination au grand Report
        _multiReportVM.ReportFinalVM
            .SelectedComplementModeleVM
            .ChampsDestinations.Remove(_champDestination);

        // on enlève le détail LiaisonDetail pour le nouveau report
        foreach (LiaisonVM l in _multiReportVM.Liaisons)
        {
            // Matched by the bound report object, because Do creates a fresh LiaisonDetailVM each
            // time and keeps no reference to it; links with no matching detail are left untouched.
            var detail = l.LiaisonDetails.FirstOrDefault(d => d.Report == _reportVM.ObjetBinded);
            if (detail != null)
                l.LiaisonDetails.Remove(detail);
        }
    }

    protected override bool InternalIsUtile() => true;

    #endregion

    #region Public Methods

    public override string GetLibelle()
    {
        // The label is a translated format string filled with the new report's name.
        return string.Format(Traduction.rs_AjoutReport, _reportVM.Nom);
    }

    #endregion

    #region Constructors

    internal AddReportUndoRedo(MultiReportDC multiReportVM, BuilderBaseDC builderBaseVM, ReportExecutableBase reportInstance)
    {
        _multiReportVM = multiReportVM;

        // Read before the new report view model is created, so undo can go back to the report
        // selected at that moment.
        _oldReportVM = builderBaseVM.ReportVM;
        // On met un identifiant seulement au final
        MyKernel.BI.BI.Helper.GenerateurIdentifiant.GenererEtModifierId<ReportExecutableBase>(
            multiReportVM.ReportFinalVM.ObjetBinded,       // On parent pas sous le sous report car il va etre clone plusieur foi
            reportInstance, 
            true, 
            string.Empty);

        // Preferences are applied to the instance before its view model is created from it.
        builderBaseVM.Preference.AppliquerPreference(reportInstance, false, false);

        _reportVM = builderBaseVM.CreerReportVM(
            reportInstance,
            builderBaseVM,
            builderBaseVM.UndoRedoManager,
            builderBaseVM.ManagerReport,
            builderBaseVM.SelecteurReport,
            false);

        // On ajoute a la collection que apres avoir initialisé l'UndoRedo

        var reportFinalVM = multiReportVM.ReportFinalVM;

        // On prépare un champ destination
        var champDestination = new ChampGroupe(reportInstance.Identifiant, reportInstance.Nom, null, reportInstance);
        // The group is filled with the report's fields before it is wrapped, so the destination
        // field carries them when Do adds it to the final report.
        champDestination.Liste.AddRange(reportInstance.GetChampsReport(true, false, true));
        _champDestination = new ChampGroupeComplementVM(champDestination, reportFinalVM.SelectedComplementModeleVM, reportFinalVM.SelectedComplementModeleVM.GetSelecteur());
    }

    #endregion
}
