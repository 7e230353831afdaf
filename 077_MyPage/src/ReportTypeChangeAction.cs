/*
 * Runs a report type change as an undoable action. It has two paths: changes into or out of the
 * KPI type, and changes between ordinary types. The constructor works out which path applies and
 * builds the replacement object ahead of time. Entering KPI builds a KPI holder converted from the
 * current report. Leaving KPI builds a fresh report center from the KPI's data. For ordinary
 * changes, the base class gets one flag per chart family, and InitialiserSousActions uses those
 * flags to choose which field lists to clear and which conversion to run. InternalDo and
 * InternalUnDo swap the page's KPI holder and displayed report for KPI changes, and hand
 * everything else to the base class.
 */
using System;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using VelmeRex.BI.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class ReportTypeChangeAction : ChangerReportType
{
    #region Propriétés
    /// <summary>
    /// True when the target type is KPI. It selects the KPI branch in the constructor, InternalDo,
    /// InternalUnDo and MiseAJourInterfaceConcerned.
    /// </summary>
    private readonly bool _DoingEnterKPI;
    /// <summary>
    /// KPI holder built in the constructor, only when entering KPI. InternalDo installs it on the
    /// page, so a redo reuses the same object.
    /// </summary>
    private readonly ReportKPIDC _NewKPIDC;
    /// <summary>
    /// True when the type being left is KPI. It mirrors _DoingEnterKPI for the opposite direction.
    /// </summary>
    private readonly bool _DoingExitKPI;
    /// <summary>
    /// Report built in the constructor, only when leaving KPI. InternalDo displays it in place of
    /// the KPI.
    /// </summary>
    private readonly VelmeRex.BI.Classe.ReportCenter _NewReportListing;
    /// <summary>
    /// The page's KPI holder as it was at construction. It is captured only when leaving KPI and is
    /// put back by InternalUnDo.
    /// </summary>
    private readonly ReportKPIDC? _OldKPIDC;
    /// <summary>
    /// Page context read once from the report view model. Do and Undo both act on this same
    /// instance.
    /// </summary>
    private readonly BuilderPageDC _BuilderPageDC;
    #endregion ///Propriétés.

    #region Constructeur
    /// <summary>
    /// Each family flag passed to the base is true only when the old and new types both belong to
    /// that family. For example, going between two pie types makes the pie flag true, and that flag
    /// keeps the graph indicator list from being cleared. The eighth flag is passed as a constant
    /// false.
    /// </summary>
    internal ReportTypeChangeAction(ReportCenterVM r,
        EnumTypeReportVM oldReportType,
        EnumTypeReportVM newReportType,
        bool isSource)
        : base(r, oldReportType, newReportType, isSource,
            isReportKPI(oldReportType, newReportType, r.IsSousReportKPI),
            SuperTypeReportValues.IsTableau(newReportType) && SuperTypeReportValues.IsTableau(oldReportType),
            SuperTypeReportValues.IsWaterfall(newReportType) && SuperTypeReportValues.IsWaterfall(oldReportType),
            SuperTypeReportValues.IsScatter(newReportType) && SuperTypeReportValues.IsScatter(oldReportType),
            SuperTypeReportValues.IsPie(newReportType) && SuperTypeReportValues.IsPie(oldReportType),
            SuperTypeReportValues.IsSecondaryAxisGraph(newReportType) &&
            SuperTypeReportValues.IsSecondaryAxisGraph(oldReportType),
            SuperTypeReportValues.IsTertiaryAxisGraph(newReportType) &&
            SuperTypeReportValues.IsTertiaryAxisGraph(oldReportType),
            false,
            SuperTypeReportValues.IsGeo(newReportType) && SuperTypeReportValues.IsGeo(oldReportType))
    {
        _DoingExitKPI = oldReportType == EnumTypeReportVM.KPI;
        _DoingEnterKPI = newReportType == EnumTypeReportVM.KPI;
        _BuilderPageDC = r.GetBuilderPageDC();

        // The KPI conversion is done here, not in InternalDo, so that Do only has to swap
        // references.
        if (_DoingEnterKPI)
        {
            // Converts the bound report into a KPI report through the page's report manager.
            // isSource is passed along to the conversion.
            var reportKPI = ReportCenterHelper.ConvertirReportEnKPI(
                _BuilderPageDC.ManagerReport, r.ObjetBinded, isSource);
            var titreReportOld = r.ObjetBinded.ProprieteGenerale.TitreReport;
            // Carries the old report's title text and its language over to the KPI report.
            reportKPI.ProprieteGenerale.TitreReport.SetTexteOrigine(titreReportOld.TexteOrigine,
                titreReportOld.Langue);
            // The KPI report takes the format object bound to the report's title-format view
            // model.
            reportKPI.FormatTitre = r.FormatTitreReportVM.ObjetBinded;
            // Checked conditions are carried over only when the report is a source.
            if (isSource)
            {
                // The checked conditions are materialised with ToList before the loop. Each entry
                // is a pair whose first part is ignored, and its second part is a collection added
                // whole.
                var listCheckedConds = r.ProprietesConditionVM.ObjetBinded.GetConditionsChecked().ToList();
                foreach (var (_, cond) in listCheckedConds)
                {
                    reportKPI.ReportPrincipal.ConditionsDuReport.AddRange(cond);
                }
            }

            // Wraps the converted KPI report in its own holder for this page.
            _NewKPIDC = new ReportKPIDC(_BuilderPageDC, reportKPI);
        }

        // Leaving KPI starts from a newly made report center, filled from the current report and
        // from the KPI holder being replaced.
        if (_DoingExitKPI)
        {
            var builder = _BuilderPageDC;
            // Keeps the current KPI holder so that undo can reinstall it.
            _OldKPIDC = builder.ReportKPIDC;
            // Builds an empty report center from the page's report manager, using the current
            // project language and an empty string as the third argument.
            _NewReportListing = FabriqueReportAndCo.Fabriquer<VelmeRex.BI.Classe.ReportCenter>(
                builder.ManagerReport, _Report.ObjetBinded.IdentifiantLangueProjetEnCours, string.Empty);
            // A multi-report keeps its consolidation flag and gets a new multi-report source
            // pointing at the new report. Its sub-reports are added as Cloner copies of the old
            // ones.
            if (_Report.ObjetBinded.IsMultiReport)
            {
                _NewReportListing.IsMultiReport = true;
                _NewReportListing.IsConsolidation = _Report.ObjetBinded.IsConsolidation;
                _NewReportListing.AffecterSource(
                    new SourceMultiReport(_NewReportListing));
                _NewReportListing.SousReportList.AddRange(
                    _Report.ObjetBinded.SousReportList.Select(x => x.Cloner<ReportExecutableBase>()));
                // Links between sub-reports are copied, through Cloner, only when the report is a
                // source.
                if (isSource)
                {
                    _NewReportListing.ProprieteMultiReport.Liaisons.AddRange(
                        _Report.ObjetBinded.ProprieteMultiReport.Liaisons.Select(x => x.Cloner<Liaison>()));
                }
            }
            else
            {
                // A single report gets its source and model folder set up from the current report
                // by MultiReportDC.
                _NewReportListing.IsMultiReport = false;
                MultiReportDC.InitialiserSourceDossierModele(_NewReportListing, _Report.ObjetBinded);
            }

            SuperTypeReportValues.GetTypeReportVM(newReportType, _NewReportListing);
            // The title is read from the old KPI holder's report, not from _Report.
            var titreReportKPI = _OldKPIDC.ObjetBinded.ProprieteGenerale.TitreReport;
            _NewReportListing.ProprieteGenerale.TitreReport.SetTexteOrigine(titreReportKPI.TexteOrigine,
                titreReportKPI.Langue);
            // The title format comes from the old KPI holder's title-format view model.
            _NewReportListing.FormatTitre = _OldKPIDC.FormatTitreReportVM.ObjetBinded;
            // Fields, filters and conditions are transferred only when the report is a source.
            // Otherwise the new report keeps only its title and source setup.
            if (isSource)
            {
                // A Listing target takes the cell fields as listing columns. Every other target
                // takes them as indicators.
                if (newReportType == EnumTypeReportVM.Listing)
                {
                    // The fields must be added before the two ForEach passes below, because those
                    // passes only touch what is already in the list.
                    _NewReportListing.ChampListings.AddRange(
                        _Report.ObjetBinded.ChampCellules.Select(x => x.Cloner<ChampReport>()));
                    // Every transferred field has its calculation reset to NonCalcule.
                    _NewReportListing.ChampListings.ForEach(x => x.Calcul = MyKernel.BI.BI.MyEnum.EnumCalcul.NonCalcule);
                    // Each field's model folder is looked up again in the new report's
                    // multi-report property, so the field points at the new report's folders.
                    _NewReportListing.ChampListings.ForEach(
                        champ => champ.DossierModele = _NewReportListing.ProprieteMultiReport.GetDossier(champ)!);
                    // WHERE and HAVING filters are copied from the current report.
                    _NewReportListing.SetFiltreWhere(_Report.ObjetBinded.FiltreWhere);
                    _NewReportListing.SetFiltreHaving(_Report.ObjetBinded.FiltreHaving);
                }
                else
                {
                    // Same transfer as the listing branch, but into the indicator list: clone,
                    // reset the calculation, then look up the folder again.
                    _NewReportListing.ChampIndicateurs.AddRange(
                        _Report.ObjetBinded.ChampCellules.Select(x => x.Cloner<ChampReport>()));
                    _NewReportListing.ChampIndicateurs.ForEach(x => x.Calcul = MyKernel.BI.BI.MyEnum.EnumCalcul.NonCalcule);
                    _NewReportListing.ChampIndicateurs.ForEach(
                        champ => champ.DossierModele = _NewReportListing.ProprieteMultiReport.GetDossier(champ)!);
                    _NewReportListing.SetFiltreWhere(_Report.ObjetBinded.FiltreWhere);
                    _NewReportListing.SetFiltreHaving(_Report.ObjetBinded.FiltreHaving);
                }

                // Checked conditions come from the old KPI holder's bound object, cast to a report
                // center. Each condition collection is appended to the new report.
                var listCheckedConds = ((VelmeRex.BI.Classe.ReportCenter)_OldKPIDC.ObjetBinded).GetConditionsChecked().ToList();
                foreach (var (_, cond) in listCheckedConds)
                {
                    _NewReportListing.ConditionsDuReport.AddRange(cond);
                }
            }
        }

        // When the target is the combined chart, a sub-action records the current
        // secondary-axis-for-curve setting and switches it to true, so undo can restore the
        // earlier value.
        if (newReportType == EnumTypeReportVM.GraphiqueCombine)
        {
            var newPortionUndo = new ChangerPropriete<ProprieteGraphiqueCenterVM, bool>(
                r.ProprieteGraphiqueCenter,
                (pv, v) => pv.SetGraphiqueCombinedCourbeAxeSecondaire(v),
                r.ProprieteGraphiqueCenter.GetGraphiqueCombinedCourbeAxeSecondaire(), true,
                Traduction.rs_AxeSecondairePourCourbe
                , false);
            AddSousAction(
                newPortionUndo);
        }

        // Funnel types reset the axis label display to None, and only when it is currently automatic. The
        // null-conditional chain makes a missing graph property or undo value count as "not automatic",
        // so no sub-action is added.
        if (SuperTypeReportValues.IsFunnel(newReportType))
        {
            var affichageLabelsAxeGraphiqueUndoRedo = r.ProprieteGraphiqueCenter?.AffichageLabelsAxeGraphiqueUndoRedo
                                                      ?.Valeur ==
                                                      VelmeRex.BI.MyEnum.EnumAffichageLabelsAxeGraphique.Auto;
            if (affichageLabelsAxeGraphiqueUndoRedo)
            {
                // The undo value is the current display read through the getter, and NonAffiched
                // is the value applied. No label text is passed.
                var newPortionUndo =
                    new ChangerPropriete<ProprieteGraphiqueCenterVM, VelmeRex.BI.MyEnum.
                        EnumAffichageLabelsAxeGraphique>(r.ProprieteGraphiqueCenter,
                        (pv, v) =>
                            pv.SetAffichageLabelsAxeGraphique(v),
                        r.ProprieteGraphiqueCenter.GetAffichageLabelsAxeGraphique(),
                        VelmeRex.BI.MyEnum.EnumAffichageLabelsAxeGraphique.NonAffiched, string.Empty,
                        false);
                AddSousAction(newPortionUndo);
            }
        }
    }
    #endregion ///Constructeur.

    #region Méthodes
    /// <summary>
    /// Works in two steps. The first switch queues a clearing sub-action for each field list of the
    /// old type that the new type cannot keep. The second switch runs the conversion for the new
    /// type. Every ViderListeChamp gets the same shouldDeleteChamps value.
    /// </summary>
    protected override void InitialiserSousActions(bool isReportKPI, bool isTableau, bool isWaterfall,
        bool isScatter, bool isPie, bool isSecondaryAxisGraph, bool isTertiaryAxisGraph, bool isTooltip,
        bool isGeo)
    {
        // True when any of the scatter, pie, secondary-axis or tertiary-axis flags is set. For
        // example, a change between two scatter types makes it true for every list cleared here.
        var shouldDeleteChamps = isScatter || isPie || isSecondaryAxisGraph || isTertiaryAxisGraph;
        // Lists are chosen by the old type's family. Any old type not named in the cases throws.
        switch (_OldReportType)
        {
            // Pivot table and waterfall: rows are kept only within the table family, columns only
            // within the waterfall family, and indicators only within the scatter family.
            case (EnumTypeReportVM.TableauCroise) or (EnumTypeReportVM.Waterfall):
                if (!isTableau)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsLignes, false, shouldDeleteChamps));
                }

                if (!isWaterfall)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsColonnes, false, shouldDeleteChamps));
                }

                if (!isScatter)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateurs, false, shouldDeleteChamps));
                }

                break;
            // A listing's fields are always cleared, whatever the new type.
            case EnumTypeReportVM.Listing:
                AddSousAction(
                    new ViderListeChamp(_Report, _Report.ListeChampsListing, false, shouldDeleteChamps));
                break;
            // Single-axis charts: rows, columns and graph indicators are each cleared unless the
            // matching family flag holds.
            case (EnumTypeReportVM.Graphe) or (EnumTypeReportVM.Barre) or
                (EnumTypeReportVM.Histogramme) or (EnumTypeReportVM.Camembert) or
                (EnumTypeReportVM.Courbe) or (EnumTypeReportVM.GrapheDot) or (EnumTypeReportVM.GrapheDot3D)
                or (EnumTypeReportVM.GrapheEntonnoirHorizontal) or (EnumTypeReportVM.Pyramide) or
                (EnumTypeReportVM.Radar) or (EnumTypeReportVM.Graphe3DCamemberte) or
                (EnumTypeReportVM.GrapheHeatMap) or (EnumTypeReportVM.Aire) or
                (EnumTypeReportVM.BarreEmpile) or
                EnumTypeReportVM.HistogrammeEmpile or EnumTypeReportVM.HistogrammeEmpile100 or EnumTypeReportVM.BarreEmpile100 or
                EnumTypeReportVM.CourbeEmpile or EnumTypeReportVM.CourbeEmpile100 or EnumTypeReportVM.AireEmpile or
                EnumTypeReportVM.AireEmpile100 or EnumTypeReportVM.Anneau or EnumTypeReportVM.Compartimente:
                if (!isTableau)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsLignes, false, shouldDeleteChamps));
                }

                if (!isWaterfall)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsColonnes, false, shouldDeleteChamps));
                }

                if (!isPie)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursGraphiques, false,
                            shouldDeleteChamps));
                }

                break;
            // Multi-axis charts add the secondary indicator list to the single-axis set. That list
            // is kept only when both types use a secondary axis.
            case (EnumTypeReportVM.GrapheCourbeSecondaire) or (EnumTypeReportVM.GrapheCourbeTertiaire)
                or (EnumTypeReportVM.GraphiqueCombine) or
                EnumTypeReportVM.GraphiqueCombineEmpile or EnumTypeReportVM.GraphiqueCombineEmpile100:
                if (!isTableau)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsLignes, false, shouldDeleteChamps));
                }

                if (!isWaterfall)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsColonnes, false, shouldDeleteChamps));
                }

                if (!isPie)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursGraphiques, false,
                            shouldDeleteChamps));
                }

                if (!isSecondaryAxisGraph)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursGraphiquesSecondaires, false,
                            shouldDeleteChamps));
                }

                break;
            // Maps clear rows unless the table flag holds. They clear both marker and choropleth
            // indicators unless both types are geographic.
            case EnumTypeReportVM.Carte:
                if (!isTableau)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsLignes, false, shouldDeleteChamps));
                }

                if (!isGeo)
                {
                    //on peut passer d'une cartes à point ou à choroplethe sans avoir à enlever les champs indicateurs
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursChoroplethe, false,
                            shouldDeleteChamps));
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursMarqueur, false,
                            shouldDeleteChamps));
                }

                //les indicateurs infobulle peuvent ne pas être supprimées
                if (!isTooltip)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursInfobulle, false,
                            shouldDeleteChamps));
                }

                break;
            // Scatter-style types hold only rows and indicators, and each is cleared under its own
            // flag.
            case EnumTypeReportVM.Scatter or EnumTypeReportVM.BulleCenter or EnumTypeReportVM.Funnel3D:
                if (!isTableau)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsLignes, false, shouldDeleteChamps));
                }

                if (!isScatter)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateurs, false, shouldDeleteChamps));
                }

                break;
            // Interactive maps always clear their indicators and have no flag that keeps them.
            case EnumTypeReportVM.Leaflet or EnumTypeReportVM.Ol or EnumTypeReportVM.Mapbox:
                AddSousAction(
                    new ViderListeChamp(_Report, _Report.ListeChampsIndicateurs, false, shouldDeleteChamps));
                break;
            // Point charts may lose rows, columns, graph, secondary and tooltip indicators, each
            // cleared under its own flag.
            case EnumTypeReportVM.Point:
                if (!isTableau)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsLignes, false, shouldDeleteChamps));
                }

                if (!isWaterfall)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsColonnes, false, shouldDeleteChamps));
                }

                if (!isPie)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursGraphiques, false,
                            shouldDeleteChamps));
                }

                if (!isSecondaryAxisGraph)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursGraphiquesSecondaires, false,
                            shouldDeleteChamps));
                }

                if (!isTooltip)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursInfobulle, false,
                            shouldDeleteChamps));
                }

                break;
            // Bubble charts check the same lists as Point charts, plus the tertiary indicator list
            // under the tertiary flag.
            case EnumTypeReportVM.Bulle:
                if (!isTableau)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsLignes, false, shouldDeleteChamps));
                }

                if (!isWaterfall)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsColonnes, false, shouldDeleteChamps));
                }

                if (!isPie)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursGraphiques, false,
                            shouldDeleteChamps));
                }

                if (!isSecondaryAxisGraph)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursGraphiquesSecondaires, false,
                            shouldDeleteChamps));
                }

                if (!isTertiaryAxisGraph)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursGraphiquesTertiaires, false,
                            shouldDeleteChamps));
                }

                if (!isTooltip)
                {
                    AddSousAction(
                        new ViderListeChamp(_Report, _Report.ListeChampsIndicateursInfobulle, false,
                            shouldDeleteChamps));
                }

                break;
            // An old type outside every case stops the setup with ArgumentOutOfRangeException.
            default: throw new ArgumentOutOfRangeException();
        }

        // Once clearing is queued, the new type's family picks one conversion, and isReportKPI is
        // passed through unchanged.
        switch (_NewReportType)
        {
            case EnumTypeReportVM.TableauCroise or EnumTypeReportVM.Waterfall:
                ChangerEnTableauCroiseOuWaterfall(isReportKPI);
                break;
            case EnumTypeReportVM.Listing:
                ChangerEnListing(isReportKPI);
                break;
            case (EnumTypeReportVM.Graphe) or (EnumTypeReportVM.Barre) or
                (EnumTypeReportVM.Histogramme) or (EnumTypeReportVM.Camembert) or
                (EnumTypeReportVM.Courbe) or (EnumTypeReportVM.GrapheDot) or (EnumTypeReportVM.GrapheDot3D)
                or (EnumTypeReportVM.GrapheEntonnoirHorizontal) or (EnumTypeReportVM.Pyramide) or
                (EnumTypeReportVM.Radar) or (EnumTypeReportVM.Graphe3DCamemberte) or
                (EnumTypeReportVM.GrapheHeatMap) or (EnumTypeReportVM.Aire) or
                (EnumTypeReportVM.BarreEmpile) or
                EnumTypeReportVM.HistogrammeEmpile or EnumTypeReportVM.HistogrammeEmpile100 or EnumTypeReportVM.BarreEmpile100 or
                EnumTypeReportVM.CourbeEmpile or EnumTypeReportVM.CourbeEmpile100 or EnumTypeReportVM.AireEmpile or
                EnumTypeReportVM.AireEmpile100 or EnumTypeReportVM.Anneau or EnumTypeReportVM.Compartimente or
                (EnumTypeReportVM.GrapheCourbeSecondaire) or (EnumTypeReportVM.GrapheCourbeTertiaire)
                or (EnumTypeReportVM.GraphiqueCombine) or
                EnumTypeReportVM.GraphiqueCombineEmpile or EnumTypeReportVM.GraphiqueCombineEmpile100:
                ChangerEnGraphe(isReportKPI);
                break;
            case EnumTypeReportVM.Carte: ChangerEnCarte(isReportKPI); break;
            case EnumTypeReportVM.Scatter or EnumTypeReportVM.BulleCenter or EnumTypeReportVM.Funnel3D:
                ChangerEnScatter(isReportKPI);
                break;
            case EnumTypeReportVM.Leaflet or EnumTypeReportVM.Ol or EnumTypeReportVM.Mapbox:
                ChangerEnCarteInteractive(isReportKPI);
                break;
            // Bubble and Point share the multi-axis conversion, even though they clear different
            // lists above.
            case EnumTypeReportVM.Bulle or EnumTypeReportVM.Point:
                ChangerEnGrapheMultiAxes(isReportKPI);
                break;
            default:
                // A new type outside every case throws, as the first switch does.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Queues an undoable change that sets the field's map representation to Choroplethe. The undo
    /// value is read from the bound field, cast through object to a report-center field.
    /// </summary>
    protected override void AjouterSousActionModifierEnChoropletes(ChampReportVM portion)
    {
        AddSousAction(
            new ChangerPropriete<ChampReportVM, EnumRepresentationCarte>(portion,
                (pv, v) =>
                    pv.ChangerRepresentationCarte(v),
                ((VelmeRex.BI.Classe.ChampReportCenter)(object)portion.ObjetBinded).ProprieteChampCarte.RepresentationCarte,
                EnumRepresentationCarte.Choroplethe,
                string.Empty,
                false));
    }

    /// <summary>
    /// Queues an undoable change that moves the field to the main indicator position. The undo
    /// value is read through the same cast as the choropleth version.
    /// </summary>
    protected override void AjouterSousActionModifierEnPrincipale(ChampReportVM portion)
    {
        AddSousAction(
            new ChangerPropriete<ChampReportVM, EnumPositionIndicateurGraphique>(portion,
                (pv, v) =>
                    pv.ChangerPositionIndicateurGraphique(
                        v),
                ((VelmeRex.BI.Classe.ChampReportCenter)(object)portion.ObjetBinded).PositionIndicateurGraphiqueCenter,
                EnumPositionIndicateurGraphique.IndicateurPrincipal,
                string.Empty,
                false));
    }

    /// <summary>
    /// For KPI changes the base interface refresh is skipped. InternalDo and InternalUnDo call
    /// UpdateSelectedTypeReport themselves on those paths.
    /// </summary>
    protected override void MiseAJourInterfaceConcerned(EnumTypeReportVM e)
    {
        if (_DoingExitKPI || _DoingEnterKPI)
            return;
        base.MiseAJourInterfaceConcerned(e);
    }

    /// <summary>
    /// KPI changes return early, so the base Do runs only for changes between ordinary types.
    /// </summary>
    protected override void InternalDo()
    {
        if (_DoingEnterKPI)
        {
            // Entering KPI installs the prepared holder, shows its KPI report, and updates the
            // selected type.
            _BuilderPageDC.ReportKPIDC = _NewKPIDC;
            _BuilderPageDC.AfficherKPI(_NewKPIDC.ObjetBinded);
            _BuilderPageDC.ReportVM.UpdateSelectedTypeReport();
            return;
        }

        if (_DoingExitKPI)
        {
            // Leaving KPI clears the holder and displays the prepared report. It then updates the
            // totals-model flag and the selected type.
            _BuilderPageDC.ReportKPIDC = null;
            _BuilderPageDC.AfficherReport(_NewReportListing,false,  null);
            _BuilderPageDC.ReportVM.MettreAJourHasTotauxModeles();
            _BuilderPageDC.ReportVM.UpdateSelectedTypeReport();
            return;
        }

        base.InternalDo();
    }

    /// <summary>
    /// Reverses InternalDo and uses the same early return, so the base Undo runs only for changes
    /// between ordinary types.
    /// </summary>
    protected override void InternalUnDo()
    {
        if (_DoingEnterKPI)
        {
            // Undoing an entry into KPI drops the holder and shows the original bound report
            // again. The same refresh steps as leaving KPI follow.
            _BuilderPageDC.ReportKPIDC = null;
            _BuilderPageDC.AfficherReport(_Report.ObjetBinded,false, null);
            _BuilderPageDC.ReportVM.MettreAJourHasTotauxModeles();
            _BuilderPageDC.ReportVM.UpdateSelectedTypeReport();
            return;
        }

        if (_DoingExitKPI)
        {
            // Undoing an exit from KPI reinstalls the saved holder and applies its main report
            // again before the selected type is updated.
            _BuilderPageDC.ReportKPIDC = _OldKPIDC;
            _BuilderPageDC.ReportKPIDC!.ApplySelectedReport(_OldKPIDC!.GetReportPrincipal());
            _BuilderPageDC.ReportVM.UpdateSelectedTypeReport();
            return;
        }

        base.InternalUnDo();
    }
    #endregion ///Méthodes.
}
