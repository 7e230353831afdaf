/*
 * Switches a report from one report type to another as a single undoable action. The field moves
 * and property resets are queued as sub-actions when the action is built. The constructor records
 * the old and new types and, when fields are to be moved, calls InitialiserSousActions. That
 * method queues, in order, the emptying of the old type's lists, the re-adding of their fields to
 * the new type's lists, and then the filter, chart, gauge and segment property changes. Do and
 * undo only set the report type and recompute total zones, and the post hooks then refresh the
 * view for whichever type is active.
 */
using System;
using System.Linq;

namespace MyBuilder.RUI.UndoRedo
{
    /// <summary>
    /// Composite undo step. The sub-actions queued through AddSousAction carry the field and
    /// property changes, while the overrides further down switch the type itself. Subclasses can
    /// override InitialiserSousActions, the two empty hooks and MiseAJourInterfaceConcerned to
    /// change what gets queued or refreshed.
    /// </summary>
    public class ChangerReportType : MyKernel.RUI.UndoRedo.UndoRedoBase
    {
        #region Properties

        /// <summary>
        /// The report whose type changes. Every queued sub-action and every redirection setter at
        /// the end of the class targets this same instance.
        /// </summary>
        protected readonly VueModele.ReportVM _Report;
        /// <summary>
        /// Type the report had before the change. InternalUnDo restores it, and
        /// InitialiserSousActions uses it to pick which lists are emptied and which fields are
        /// moved.
        /// </summary>
        protected readonly VueModele.MyEnum.EnumTypeReportVM _OldReportType;
        /// <summary>
        /// Type the report takes on in InternalDo. InternalIsUtile compares it with _OldReportType,
        /// so equal values make the action report itself as not useful.
        /// </summary>
        protected readonly VueModele.MyEnum.EnumTypeReportVM _NewReportType;

        /// <summary>
        /// Builder data context read from the report at construction. MiseAJourInterfaceConcerned
        /// reads it only to refresh the selected report type after do or undo.
        /// </summary>
        private readonly VueModele.BuilderBaseDC fbp;

        #endregion //Properties

        #region PublicMethode

        #region Constructeur

        /// <summary>
        /// The flags are only forwarded. isDeplacerChamps decides whether any sub-action is queued
        /// at all, and the rest go unchanged to InitialiserSousActions. With isDeplacerChamps
        /// false, only the type switch and total-zone update of InternalDo and InternalUnDo take
        /// place: no field moves, no filter, chart or gauge resets, and no throw for unsupported
        /// types.
        /// </summary>
        public ChangerReportType(VueModele.ReportVM report, VueModele.MyEnum.EnumTypeReportVM oldReportType, VueModele.MyEnum.EnumTypeReportVM newReportType, bool isRemplacerChamp, bool isDeplacerChamps = true, bool isConserverChampsLignes = false, bool isConserverChampsColonnes = false, bool isConserverChampsIndicateurs = false, bool isConserverChampsIndicateursGraphiques = false, bool isConserverChampsIndicateursGraphiquesSecondaires = false, bool isConserverChampsIndicateursGraphiquesTertiaires = false, bool isConserverChampsIndicateursInfobulle = false, bool isConserverChampsIndicateursCarte = false)
        {
            _Report = report;

            fbp = report.BuilderDC;

            _NewReportType = newReportType;
            _OldReportType = oldReportType;

            // InitialiserSousActions is virtual and is called from this constructor, so an
            // override runs before the body of any derived constructor. Such an override can rely
            // on the three fields assigned above and on derived field initializers, but not on
            // anything a derived constructor body sets.
            if (isDeplacerChamps)
            {
                InitialiserSousActions(isRemplacerChamp, isConserverChampsLignes, isConserverChampsColonnes, isConserverChampsIndicateurs, isConserverChampsIndicateursGraphiques, isConserverChampsIndicateursGraphiquesSecondaires, isConserverChampsIndicateursGraphiquesTertiaires, isConserverChampsIndicateursInfobulle, isConserverChampsIndicateursCarte);
            }
        }
        #endregion //Constructeur

        #region OverrideMethode

        /// <summary>
        /// Builds the whole sub-action list in a fixed order: clearing of the old type's lists,
        /// field re-adds for the new type, then property changes. Both the old and the new type
        /// must be one of eight types; any other value throws ArgumentOutOfRangeException out of
        /// the constructor. The re-add loops in the ChangerEn methods iterate the same lists that
        /// the first switch hands to ViderListeChamp, so they depend on those lists still holding
        /// their fields while this method runs.
        /// </summary>
        protected virtual void InitialiserSousActions(bool isRemplacerChamp, bool isConserverChampsLignes, bool isConserverChampsColonnes, bool isConserverChampsIndicateurs, bool isConserverChampsIndicateursGraphiques, bool isConserverChampsIndicateursGraphiquesSecondaires, bool isConserverChampsIndicateursGraphiquesTertiaires, bool isConserverChampsIndicateursInfobulle, bool isConserverChampsIndicateursCarte)
        {
            // Three of the keep flags are folded into one value used for the crosstab and listing
            // lists. Example: only isConserverChampsIndicateursGraphiques true gives true, and
            // that true is passed as the last ViderListeChamp argument for the lines, columns,
            // indicators and listing lists.
            bool isConserverChampsIndicateurs2 = isConserverChampsIndicateurs || isConserverChampsIndicateursGraphiques || isConserverChampsIndicateursGraphiquesSecondaires;

            #region Gestion des champs

            // Queues emptying of every list the old type fills. TableauCroise, TableauCroiseTcd
            // and Waterfall share the lines, columns and indicators lists, and both listing types
            // share the listing list; these lists get the folded keep flag. The cell, threshold,
            // dropdown, invite and break lists always get true.
            switch (_OldReportType)
            {
                case VueModele.MyEnum.EnumTypeReportVM.TableauCroise:
                case VueModele.MyEnum.EnumTypeReportVM.TableauCroiseTcd:
                case VueModele.MyEnum.EnumTypeReportVM.Waterfall:
                    AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsLignes, false, isConserverChampsIndicateurs2));
                    AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsColonnes, false, isConserverChampsIndicateurs2));
                    AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsIndicateurs, false, isConserverChampsIndicateurs2));
                    break;
                case VueModele.MyEnum.EnumTypeReportVM.Listing:
                case VueModele.MyEnum.EnumTypeReportVM.ListingTcd:
                    AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsListing, false, isConserverChampsIndicateurs2));
                    break;
                case VueModele.MyEnum.EnumTypeReportVM.Cellule:
                    // Cellule also owns the high and low threshold lists, which are emptied
                    // alongside its cell fields and are not carried over to any new type below.
                    AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsCellules, false, true));
                    AddSousAction(new ViderListeChamp(_Report, _Report.SeuilHaut, false, true));
                    AddSousAction(new ViderListeChamp(_Report, _Report.SeuilBas, false, true));
                    break;
                case VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante:
                    AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsListeDeroulante, false, true));
                    // ListeDeroulante and Invite each empty the shared break list besides their
                    // own field list.
                    AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsRuptures, false, true));
                    break;
                case VueModele.MyEnum.EnumTypeReportVM.Invite:
                    AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsInvite, false, true));
                    AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsRuptures, false, true));
                    break;
                default:
                    // Reached for any old type outside the eight above, such as a chart or map
                    // type. Construction then fails and nothing further is queued.
                    throw new ArgumentOutOfRangeException();
            }

            // Dispatches on the new type. TableauCroiseTcd and Waterfall share the crosstab path,
            // and ListingTcd shares the listing path. Each ChangerEn method queues re-adds only
            // when isRemplacerChamp is true. The exception is ChangerEnInvite, which also queues
            // removal of all having filters unconditionally.
            switch (_NewReportType)
            {
                case VueModele.MyEnum.EnumTypeReportVM.TableauCroise:
                case VueModele.MyEnum.EnumTypeReportVM.TableauCroiseTcd:
                case VueModele.MyEnum.EnumTypeReportVM.Waterfall:
                    ChangerEnTableauCroiseOuWaterfall(isRemplacerChamp);
                    break;

                case VueModele.MyEnum.EnumTypeReportVM.Listing:
                case VueModele.MyEnum.EnumTypeReportVM.ListingTcd:
                    ChangerEnListing(isRemplacerChamp);
                    break;

                case VueModele.MyEnum.EnumTypeReportVM.Cellule:
                    ChangerEnCellule(isRemplacerChamp);
                    break;

                case VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante:
                    ChangerEnListeDeroulante(isRemplacerChamp);
                    break;

                case VueModele.MyEnum.EnumTypeReportVM.Invite:
                    ChangerEnInvite(isRemplacerChamp);
                    break;

                default:
                    // Same eight-type rule as the first switch, applied here to the new type; a
                    // chart or map target throws.
                    throw new ArgumentOutOfRangeException();
            }

            #endregion //Gestion des champs

            // Both flags start false. isResetRuptureSegment only becomes true in the dropdown,
            // invite and Tcd group. So when the filter is restored for the other group, the
            // reset-segment property is driven to false rather than to true.
            bool isRestaurerFiltre = false;
            bool isResetRuptureSegment = false;

            // The two groups below together cover all eight new types the previous switch lets
            // through, so every accepted target is sorted into exactly one of them.
            switch (_NewReportType)
            {
                case VueModele.MyEnum.EnumTypeReportVM.TableauCroise:
                case VueModele.MyEnum.EnumTypeReportVM.Listing:
                case VueModele.MyEnum.EnumTypeReportVM.Cellule:
                case VueModele.MyEnum.EnumTypeReportVM.Waterfall:

                    // Leaving a dropdown whose original title text starts with the translated list
                    // label, compared case-insensitively, restores the filter without asking.
                    // Example: an old ListeDeroulante titled with that label and a new Listing
                    // give isRestaurerFiltre true, so a change of IsResetRuptureSegment to false
                    // is queued.
                    if (_OldReportType == VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante && _Report.ObjetBinded.ProprieteGenerale.TitreReport.TexteOrigine.StartsWith(MyTranslation.FW.Traduction.rs_Liste, StringComparison.OrdinalIgnoreCase))
                    {
                        isRestaurerFiltre = true;
                    }
                    else if (_OldReportType == VueModele.MyEnum.EnumTypeReportVM.Invite && _Report.ObjetBinded.ProprieteGenerale.TitreReport.TexteOrigine.StartsWith(MyTranslation.FW.Traduction.rs_Invite, StringComparison.OrdinalIgnoreCase))
                    {
                        // Same rule for an old Invite whose original title starts with the
                        // translated invite label.
                        isRestaurerFiltre = true;
                    }
                    else if (_Report.ObjetBinded.ProprieteGenerale.HasZoneReport
                             && (string.IsNullOrEmpty(_Report.ObjetBinded.ProprieteGenerale.NomZoneReport)
                                 ||
                                 GalroVik.FW.Classe.Prompt.ShowQuestion(string.Format(MyTranslation.FW.Traduction.rs_VoulezVousConservezZonePourReport, _Report.ObjetBinded.ProprieteGenerale.NomZoneReport), null) == GalroVik.FW.MyEnum.EnumDialogResult.Ignorer)
                            )
                    {
                        // Reached when the report has a zone and either the zone name is null or
                        // empty, or the user answers the question built from that name with
                        // Ignorer. Because of short-circuit evaluation, the question only appears
                        // when a non-empty zone name exists. It appears while the action is being
                        // constructed, not when it is done or redone. Any other answer leaves the
                        // filter flag false.
                        isRestaurerFiltre = true;
                    }
                    break;

                case VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante:
                case VueModele.MyEnum.EnumTypeReportVM.Invite:
                case VueModele.MyEnum.EnumTypeReportVM.TableauCroiseTcd:
                case VueModele.MyEnum.EnumTypeReportVM.ListingTcd:

                    #region ChangementPrincipaux entre ces types de reports

                    // Among dropdown, invite and the two Tcd types, the filter is restored only
                    // for a report without a zone, and the break and segment reset is then
                    // switched on as well.
                    if (!_Report.ObjetBinded.ProprieteGenerale.HasZoneReport)
                    {
                        isRestaurerFiltre = true;
                        isResetRuptureSegment = true;
                    }

                    #endregion //ChangementPrincipaux entre ces types de reports
                    break;
            }


            // When neither group set isRestaurerFiltre, this action queues no change of
            // IsResetRuptureSegment, and the property keeps whatever value it has.
            if (isRestaurerFiltre)
            {
                AddSousAction(new MyKernel.RUI.UndoRedo.ChangerPropriete<VueModele.ReportVM, bool>(_Report, ChangerIsResetRuptureSegment, _Report.ProprieteGenerale.IsResetRuptureSegment, isResetRuptureSegment, string.Empty, false));
            }
            // Leaving TableauCroise or Waterfall for any target other than Waterfall turns the
            // chart off and then sets its type to Vide, in that order. TableauCroiseTcd is not in
            // the list, so leaving it queues no chart change here.
            if (MyCore.FW.Helper.ExtensionsHelper.IsIn(_OldReportType, new[] { VueModele.MyEnum.EnumTypeReportVM.TableauCroise, VueModele.MyEnum.EnumTypeReportVM.Waterfall }) && _NewReportType != VueModele.MyEnum.EnumTypeReportVM.Waterfall)
            {
                AddSousAction(new MyKernel.RUI.UndoRedo.ChangerPropriete<VueModele.ReportVM, bool>(_Report, ChangerIsActiverGraphique, _Report.ProprieteGraphique.IsActiverGraphique, false, string.Empty, false));
                AddSousAction(new MyKernel.RUI.UndoRedo.ChangerPropriete<VueModele.ReportVM, MyTableur.FW.FW.MyEnum.EnumTypeGraphique>(_Report, ChangerTypeGraphique, _Report.ProprieteGraphique.SelectedTypeGraphique, MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Vide, string.Empty, false));
            }
            else if (_OldReportType == VueModele.MyEnum.EnumTypeReportVM.Cellule)
            {
                // Only a report leaving Cellule has its gauge switched off; the two old-type
                // conditions cannot both hold, so at most one of these branches queues anything.
                AddSousAction(new MyKernel.RUI.UndoRedo.ChangerPropriete<VueModele.ReportVM, bool>(_Report, ChangerIsActiverJauge, _Report.ProprieteJauge.IsActiverJauge, false, string.Empty, false));
            }
            // Dropdown and invite targets always lose their break and segment fields, whatever
            // isRemplacerChamp says. When the old type was also a dropdown or invite, the break
            // list already has a clearing sub-action from the first switch, so a second one is
            // queued for it here.
            if (VueModele.Helper.TypeReportVMHelper.IsDeroulanteOuInvite(_NewReportType))
            {
                AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsRuptures, false, true));
                AddSousAction(new ViderListeChamp(_Report, _Report.ListeChampsSegments, false, true));
            }
            // Entering Waterfall turns the chart on, clears IsAutonomeUndoRedo and selects the
            // Waterfall chart type, in that order. These use the second setter pair, so they are
            // distinct delegates from those queued by the leave-crosstab branch, even though the
            // assignments match.
            if (_NewReportType == VueModele.MyEnum.EnumTypeReportVM.Waterfall)
            {
                AddSousAction(new MyKernel.RUI.UndoRedo.ChangerPropriete<VueModele.ReportVM, bool>(_Report, ChangerIsActiverGraphique2, _Report.ProprieteGraphique.IsActiverGraphique, true, string.Empty, false));
                AddSousAction(new MyKernel.RUI.UndoRedo.ChangerPropriete<VueModele.ReportVM, bool>(_Report, ChangerIsAutonomeUndoRedo, _Report.ProprieteGraphique.IsAutonomeUndoRedo, false, string.Empty, false));
                AddSousAction(new MyKernel.RUI.UndoRedo.ChangerPropriete<VueModele.ReportVM, MyTableur.FW.FW.MyEnum.EnumTypeGraphique>(_Report, ChangerTypeGraphique2, _Report.ProprieteGraphique.SelectedTypeGraphique, MyTableur.FW.FW.MyEnum.EnumTypeGraphique.Waterfall, string.Empty, false));
            }
        }

        /// <summary>
        /// Re-adds the old type's fields into the crosstab lists with Ligne, Colonne or Indicateur
        /// as the field function; with isRemplacerChamp false nothing is queued. The switch has no
        /// default, so old types without a case, such as ListeDeroulante or Invite, add nothing and
        /// leave the lists emptied by the first switch without fields.
        /// </summary>
        protected void ChangerEnTableauCroiseOuWaterfall(bool isRemplacerChamp)
        {
            if (isRemplacerChamp)
            {
                switch (_OldReportType)
                {
                    case VueModele.MyEnum.EnumTypeReportVM.TableauCroise:
                    case VueModele.MyEnum.EnumTypeReportVM.TableauCroiseTcd:
                        #region TableauCroise, TableauCroiseTCD

                        // A crosstab source already used these three lists, and
                        // InitialiserSousActions queued them for emptying. Each field is therefore
                        // queued to go back into the very list it came from.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsLignes)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsLignes, champFrom, Engine.MyEnum.EnumFonction.Ligne, -1));
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsColonnes)
                        {
                            // Each column field gets an AlerteAppliqueAAction before its re-add.
                            // Each indicator field gets a ReferenceFlagsUndo on its bound object
                            // after its re-add.
                            AddSousAction(new AlerteAppliqueAAction(champFrom, true));
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsColonnes, champFrom, Engine.MyEnum.EnumFonction.Colonne, -1));
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsIndicateurs)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champFrom, Engine.MyEnum.EnumFonction.Indicateur, -1));
                            AddSousAction(new ReferenceFlagsUndo(champFrom.ObjetBinded));
                        }
                        #endregion //TableauCroise, TableauCroiseTCD

                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Waterfall:
                        #region Waterfall
                        // A Waterfall source re-adds the same three lists, but without the column
                        // alert or the reference flags step.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsLignes)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsLignes, champFrom, Engine.MyEnum.EnumFonction.Ligne, -1));
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsColonnes)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsColonnes, champFrom, Engine.MyEnum.EnumFonction.Colonne, -1));
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsIndicateurs)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champFrom, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        #endregion //Waterfall

                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Listing:
                    case VueModele.MyEnum.EnumTypeReportVM.ListingTcd:
                        #region Listing

                        // Splits listing fields by aggregation. A field whose bound aggregation
                        // IsAgreged accepts becomes an indicator, and any other field becomes a
                        // row. Example: a listing of three fields with one aggregated queues two
                        // row re-adds and one indicator re-add, in the listing's order.
                        foreach (VueModele.ChampReportVM champListing in _Report.ListeChampsListing)
                        {
                            if (!MyKernel.BI.BI.MyEnum.EnumAgregationHelper.IsAgreged(champListing.ObjetBinded.Agregation))

                            {
                                AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsLignes, champListing, Engine.MyEnum.EnumFonction.Ligne, -1));
                            }
                            else
                            {
                                AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champListing, Engine.MyEnum.EnumFonction.Indicateur, -1));
                            }
                        }
                        break;
                        #endregion //Listing

                    case VueModele.MyEnum.EnumTypeReportVM.Cellule:
                        #region Cellule

                        // Every cell field becomes an indicator with the Indicateur function.
                        foreach (VueModele.ChampReportVM champCellule in _Report.ListeChampsCellules)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champCellule, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        break;
                        #endregion //Cellule

                    case VueModele.MyEnum.EnumTypeReportVM.Histogramme:
                    case VueModele.MyEnum.EnumTypeReportVM.HistogrammeEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.HistogrammeEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Barre:
                    case VueModele.MyEnum.EnumTypeReportVM.BarreEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.BarreEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Courbe:
                    case VueModele.MyEnum.EnumTypeReportVM.CourbeEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.CourbeEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Aire:
                    case VueModele.MyEnum.EnumTypeReportVM.AireEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.AireEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombine:
                    case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombineEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombineEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Radar:
                    case VueModele.MyEnum.EnumTypeReportVM.Pyramide:
                        #region Histogramme, HistogrammeEmpile, HistogrammeEmpile100, Barre, BarreEmpile, BarreEmpile100, Courbe, CourbeEmpile, CourbeEmpile100, Aire, AireEmpile, AireEmpile100, GraphiqueCombine, GraphiqueCombineEmpile, GraphiqueCombineEmpile100, Radar

                        // Primary chart indicators go straight into the indicators list. Secondary
                        // ones first pass through the AjouterSousActionModifierEnPrincipale hook,
                        // so any sub-action an override queues there comes just before that
                        // field's move.
                        foreach (VueModele.ChampReportVM champGraphique in _Report.ListeChampsIndicateursGraphiques)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champGraphique, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        foreach (VueModele.ChampReportVM champGraphiqueSecondaire in _Report.ListeChampsIndicateursGraphiquesSecondaires)
                        {
                            AjouterSousActionModifierEnPrincipale(champGraphiqueSecondaire);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champGraphiqueSecondaire, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }
                        #endregion //Histogramme, HistogrammeEmpile, HistogrammeEmpile100, Barre, BarreEmpile, BarreEmpile100, Courbe, CourbeEmpile, CourbeEmpile100, Aire, AireEmpile, AireEmpile100, GraphiqueCombine, GraphiqueCombineEmpile, GraphiqueCombineEmpile100, Radar
                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Carte:
                        #region Carte
                        //INDICATEURS CHOROPLETHES
                        foreach (VueModele.ChampReportVM champChoroplethe1 in _Report.ListeChampsIndicateursChoroplethe)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champChoroplethe1, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        // Marker and tooltip indicators of a map pass through
                        // AjouterSousActionModifierEnChoropletes before joining the indicators
                        // list, while choropleth indicators are moved as they are.
                        foreach (VueModele.ChampReportVM indicateurMarqueur in _Report.ListeChampsIndicateursMarqueur)
                        {
                            AjouterSousActionModifierEnChoropletes(indicateurMarqueur);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, indicateurMarqueur, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }
                        //INDICATEUR INFOBULLES
                        foreach (VueModele.ChampReportVM indicateurInfobulle in _Report.ListeChampsIndicateursInfobulle)
                        {
                            AjouterSousActionModifierEnChoropletes(indicateurInfobulle);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, indicateurInfobulle, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }
                        #endregion //Carte
                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Bulle:
                    case VueModele.MyEnum.EnumTypeReportVM.Point:
                        #region Bulle
                        // Bubble and point charts also have a tertiary indicator list, which is
                        // handled like the secondary one: hook first, then the move into the
                        // indicators list.
                        foreach (VueModele.ChampReportVM champGraphique in _Report.ListeChampsIndicateursGraphiques)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champGraphique, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        foreach (VueModele.ChampReportVM champGraphiqueSecondaire in _Report.ListeChampsIndicateursGraphiquesSecondaires)
                        {
                            AjouterSousActionModifierEnPrincipale(champGraphiqueSecondaire);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champGraphiqueSecondaire, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        foreach (VueModele.ChampReportVM champGraphiqueTertiaire in _Report.ListeChampsIndicateursGraphiquesTertiaires)
                        {
                            AjouterSousActionModifierEnPrincipale(champGraphiqueTertiaire);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champGraphiqueTertiaire, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        #endregion //Bulle

                        break;
                }

                // Only for a Waterfall target, each column field that is hidden now gets a
                // visibility sub-action with true, and visible columns get none. Visibility is
                // read here at construction, so the check reflects the state when the action is
                // built.
                if (_NewReportType == VueModele.MyEnum.EnumTypeReportVM.Waterfall)
                {
                    foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsColonnes)
                    {
                        if (!champFrom.IsChampVisible)
                        {
                            AddSousAction(new ChampVisibilityUndoAction(_Report, champFrom, true));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues every field of the old type into the listing list with the Listing function, and
        /// only when isRemplacerChamp is true. Old types in the first group, ListingTcd and the
        /// dropdown and invite types among them, queue nothing here.
        /// </summary>
        protected void ChangerEnListing(bool isRemplacerChamp)
        {
            #region Listing

            if (isRemplacerChamp)
            {
                switch (_OldReportType)
                {
                    case VueModele.MyEnum.EnumTypeReportVM.Listing:
                    case VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante:
                    case VueModele.MyEnum.EnumTypeReportVM.Invite:
                    case VueModele.MyEnum.EnumTypeReportVM.ListingTcd:
                    case VueModele.MyEnum.EnumTypeReportVM.KPI:
                    case VueModele.MyEnum.EnumTypeReportVM.Liste:
                    case VueModele.MyEnum.EnumTypeReportVM.SaisieLibre:
                    case VueModele.MyEnum.EnumTypeReportVM.Titre:
                        break;
                    case VueModele.MyEnum.EnumTypeReportVM.TableauCroise:
                    case VueModele.MyEnum.EnumTypeReportVM.TableauCroiseTcd:
                    case VueModele.MyEnum.EnumTypeReportVM.Waterfall:
                        #region TableauCroise, Tcd, Waterfall

                        // Rows, columns and indicators are queued in that order. Example: one row,
                        // two columns and one indicator give four re-add sub-actions queued row,
                        // column, column, indicator, plus two column alerts and one flags step
                        // after the indicator.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsLignes)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champFrom, Engine.MyEnum.EnumFonction.Listing, -1));
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsColonnes)
                        {
                            AddSousAction(new AlerteAppliqueAAction(champFrom, true));
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champFrom, Engine.MyEnum.EnumFonction.Listing, -1));
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsIndicateurs)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champFrom, Engine.MyEnum.EnumFonction.Listing, -1));
                            AddSousAction(new ReferenceFlagsUndo(champFrom.ObjetBinded));
                        }
                        #endregion //TableauCroise, Tcd, Waterfall
                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Cellule:
                        #region Cellule

                        // Cell fields move into the listing with no alert and no flags step.
                        foreach (VueModele.ChampReportVM champCellule in _Report.ListeChampsCellules)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champCellule, Engine.MyEnum.EnumFonction.Listing, -1));
                        }

                        break;
                        #endregion //Cellule

                    case VueModele.MyEnum.EnumTypeReportVM.Histogramme:
                    case VueModele.MyEnum.EnumTypeReportVM.HistogrammeEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.HistogrammeEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Barre:
                    case VueModele.MyEnum.EnumTypeReportVM.BarreEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.BarreEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Courbe:
                    case VueModele.MyEnum.EnumTypeReportVM.CourbeEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.CourbeEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Aire:
                    case VueModele.MyEnum.EnumTypeReportVM.AireEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.AireEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombine:
                    case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombineEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombineEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Radar:
                    case VueModele.MyEnum.EnumTypeReportVM.Pyramide:
                        #region Histogramme, HistogrammeEmpile, HistogrammeEmpile100, Barre, BarreEmpile, BarreEmpile100, Courbe, CourbeEmpile, CourbeEmpile100, Aire, AireEmpile, AireEmpile100, GraphiqueCombine, GraphiqueCombineEmpile, GraphiqueCombineEmpile100, Radar

                        // Chart sources contribute rows, columns, primary indicators and secondary
                        // indicators. Only the indicators carry the ReferenceFlagsUndo step, and
                        // the secondaries pass through the principal hook first.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsLignes)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champFrom, Engine.MyEnum.EnumFonction.Listing, -1));
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsColonnes)
                        {
                            AddSousAction(new AlerteAppliqueAAction(champFrom, true));
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champFrom, Engine.MyEnum.EnumFonction.Listing, -1));
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsIndicateursGraphiques)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champFrom, Engine.MyEnum.EnumFonction.Listing, -1));
                            AddSousAction(new ReferenceFlagsUndo(champFrom.ObjetBinded));
                        }

                        foreach (VueModele.ChampReportVM champGraphiqueSecondaire in _Report.ListeChampsIndicateursGraphiquesSecondaires)
                        {
                            AjouterSousActionModifierEnPrincipale(champGraphiqueSecondaire);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champGraphiqueSecondaire, Engine.MyEnum.EnumFonction.Listing, -1));
                            AddSousAction(new ReferenceFlagsUndo(champGraphiqueSecondaire.ObjetBinded));
                        }
                        #endregion //Histogramme, HistogrammeEmpile, HistogrammeEmpile100, Barre, BarreEmpile, BarreEmpile100, Courbe, CourbeEmpile, CourbeEmpile100, Aire, AireEmpile, AireEmpile100, GraphiqueCombine, GraphiqueCombineEmpile, GraphiqueCombineEmpile100, Radar
                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Camembert:
                    case VueModele.MyEnum.EnumTypeReportVM.Anneau:
                    case VueModele.MyEnum.EnumTypeReportVM.Compartimente:
                        #region Camembert, Anneau, Compartimente

                        // Camembert, Anneau and Compartimente contribute only rows and indicators,
                        // and each indicator is followed by its flags step.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsLignes)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champFrom, Engine.MyEnum.EnumFonction.Listing, -1));
                        }

                        foreach (VueModele.ChampReportVM indicateurGraphique in _Report.ListeChampsIndicateurs)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, indicateurGraphique, Engine.MyEnum.EnumFonction.Listing, -1));
                            AddSousAction(new ReferenceFlagsUndo(indicateurGraphique.ObjetBinded));
                        }

                        break;
                    #endregion //Camembert, Anneau, Compartimente

                    case VueModele.MyEnum.EnumTypeReportVM.Carte:
                        #region Carte
                        // A map contributes rows and its three indicator lists. Marker and tooltip
                        // fields pass through the choropleth hook before their move, and every
                        // indicator gets its flags step after the move.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsLignes)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champFrom, Engine.MyEnum.EnumFonction.Listing, -1));
                        }
                        //INDICATEURS CHOROPLETHES
                        foreach (VueModele.ChampReportVM indicateur in _Report.ListeChampsIndicateursChoroplethe)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, indicateur, Engine.MyEnum.EnumFonction.Listing, -1));
                            AddSousAction(new ReferenceFlagsUndo(indicateur.ObjetBinded));
                        }

                        foreach (VueModele.ChampReportVM indicateurMarqueur in _Report.ListeChampsIndicateursMarqueur)
                        {
                            AjouterSousActionModifierEnChoropletes(indicateurMarqueur);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, indicateurMarqueur, Engine.MyEnum.EnumFonction.Listing, -1));
                            AddSousAction(new ReferenceFlagsUndo(indicateurMarqueur.ObjetBinded));
                        }
                        //INDICATEUR INFOBULLES
                        foreach (VueModele.ChampReportVM indicateurInfobulle in _Report.ListeChampsIndicateursInfobulle)
                        {
                            AjouterSousActionModifierEnChoropletes(indicateurInfobulle);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, indicateurInfobulle, Engine.MyEnum.EnumFonction.Listing, -1));
                            AddSousAction(new ReferenceFlagsUndo(indicateurInfobulle.ObjetBinded));
                        }
                        #endregion //Carte
                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Bulle:
                    case VueModele.MyEnum.EnumTypeReportVM.Point:
                        #region Bulle

                        // For Bulle and Point, primary chart indicators move without a flags step,
                        // while secondary and tertiary ones get both the principal hook and the
                        // flags step.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsLignes)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champFrom, Engine.MyEnum.EnumFonction.Listing, -1));
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsColonnes)
                        {
                            AddSousAction(new AlerteAppliqueAAction(champFrom, true));
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champFrom, Engine.MyEnum.EnumFonction.Listing, -1));
                        }

                        foreach (VueModele.ChampReportVM champGraphique in _Report.ListeChampsIndicateursGraphiques)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champGraphique, Engine.MyEnum.EnumFonction.Listing, -1));
                        }

                        foreach (VueModele.ChampReportVM champGraphiqueSecondaire in _Report.ListeChampsIndicateursGraphiquesSecondaires)
                        {
                            AjouterSousActionModifierEnPrincipale(champGraphiqueSecondaire);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champGraphiqueSecondaire, Engine.MyEnum.EnumFonction.Listing, -1));
                            AddSousAction(new ReferenceFlagsUndo(champGraphiqueSecondaire.ObjetBinded));
                        }

                        foreach (VueModele.ChampReportVM champGraphiqueTertiaire in _Report.ListeChampsIndicateursGraphiquesTertiaires)
                        {
                            AjouterSousActionModifierEnPrincipale(champGraphiqueTertiaire);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListing, champGraphiqueTertiaire, Engine.MyEnum.EnumFonction.Listing, -1));
                            AddSousAction(new ReferenceFlagsUndo(champGraphiqueTertiaire.ObjetBinded));
                        }

                        break;
                        #endregion //Bulle
                }
            }
            #endregion //Listing
        }

        /// <summary>
        /// Only indicator-like fields are carried into Cellule: crosstab indicators, and from a
        /// listing only the aggregated fields. Crosstab rows and columns are not re-added. Old
        /// types without a case, Waterfall among them, queue nothing because the switch has no
        /// default.
        /// </summary>
        private void ChangerEnCellule(bool isRemplacerChamp)
        {
            #region Cellule

            if (isRemplacerChamp)
            {
                switch (_OldReportType)
                {
                    case VueModele.MyEnum.EnumTypeReportVM.Cellule:
                    case VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante:
                    case VueModele.MyEnum.EnumTypeReportVM.Invite:
                        #region Cellule, Liste Deroulante, Invite

                        break;
                    #endregion //Cellule, Liste Deroulante, Invite

                    case VueModele.MyEnum.EnumTypeReportVM.TableauCroise:
                    case VueModele.MyEnum.EnumTypeReportVM.TableauCroiseTcd:
                        #region Tableau Croise, Tcd

                        // Each crosstab indicator becomes a cell field with the Cellule function.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsIndicateurs)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsCellules, champFrom, Engine.MyEnum.EnumFonction.Cellule, -1));
                        }
                        break;
                    #endregion //Tableau Croise, Tcd

                    case VueModele.MyEnum.EnumTypeReportVM.Listing:
                    case VueModele.MyEnum.EnumTypeReportVM.ListingTcd:
                        #region Listing
                        // Filters the listing with the same IsAgreged test used for the crosstab
                        // split. Example: a listing of three fields with one aggregated queues a
                        // single cell re-add, and the other two are dropped.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsListing.Where(c => MyKernel.BI.BI.MyEnum.EnumAgregationHelper.IsAgreged(c.ObjetBinded.Agregation)))
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsCellules, champFrom, Engine.MyEnum.EnumFonction.Cellule, -1));
                        }

                        break;
                        #endregion //Listing

                }
            }
            #endregion //Cellule
        }

        /// <summary>
        /// Copies fields into the dropdown list only from an Invite source. Every other old type,
        /// and isRemplacerChamp false, queue nothing.
        /// </summary>
        private void ChangerEnListeDeroulante(bool isRemplacerChamp)
        {
            #region Liste Deroulante

            if (isRemplacerChamp)
            {
                if (_OldReportType == VueModele.MyEnum.EnumTypeReportVM.Invite)
                {
                    #region Invite

                    foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsInvite)
                    {
                        // Invite fields are queued in their current order with the ListeDeroulante
                        // function; the break list emptied earlier is not refilled.
                        AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsListeDeroulante, champFrom, Engine.MyEnum.EnumFonction.ListeDeroulante, -1));
                    }
                }
                #endregion //Invite
            }

            #endregion //Liste Deroulante
        }

        /// <summary>
        /// Queues removal of every filter in the report's having-filter group before anything else
        /// this method queues. It does so even when isRemplacerChamp is false.
        /// </summary>
        private void ChangerEnInvite(bool isRemplacerChamp)
        {
            AddSousAction(new MyKernel.RUI.UndoRedo.SupprimerToutFiltre(_Report.FiltreHavingBuilder.FiltreGroupe, _Report));

            #region Invite

            if (isRemplacerChamp)
            {
                // Only a ListeDeroulante source has its fields copied into the invite list, with
                // the Invite function.
                if (_OldReportType == VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante)
                {
                    #region Liste Deroulante
                    foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsListeDeroulante)
                    {
                        AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsInvite, champFrom, Engine.MyEnum.EnumFonction.Invite, -1));
                    }
                }
                #endregion //Liste Deroulante
            }
            #endregion //Invite
        }

        #region ChangerType Waterfall

        /// <summary>
        /// Queues Waterfall-specific steps per old type when isRemplacerChamp is true.
        /// TableauCroise and TableauCroiseTcd sources get no field move, only a column alert and,
        /// for hidden columns, a visibility sub-action. The other cases move fields into the lines
        /// or indicators lists.
        /// </summary>
        protected void ChangerEnWaterfall(bool isRemplacerChamp)
        {
            #region Waterfall

            if (isRemplacerChamp)
            {
                switch (_OldReportType)
                {
                    // Old types in this group queue nothing.
                    case VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante:
                    case VueModele.MyEnum.EnumTypeReportVM.Invite:
                    case VueModele.MyEnum.EnumTypeReportVM.KPI:
                    case VueModele.MyEnum.EnumTypeReportVM.Camembert:
                    case VueModele.MyEnum.EnumTypeReportVM.Anneau:
                    case VueModele.MyEnum.EnumTypeReportVM.Compartimente:
                    case VueModele.MyEnum.EnumTypeReportVM.Liste:
                    case VueModele.MyEnum.EnumTypeReportVM.SaisieLibre:
                    case VueModele.MyEnum.EnumTypeReportVM.Titre:
                        break;
                    case VueModele.MyEnum.EnumTypeReportVM.TableauCroise:
                    case VueModele.MyEnum.EnumTypeReportVM.TableauCroiseTcd:
                        #region TableauCroise, Tcd

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsColonnes)
                        {
                            // For each column field, the alert is queued before the visibility
                            // step, and visible columns get only the alert.
                            AddSousAction(new AlerteAppliqueAAction(champFrom, true));

                            if (!champFrom.IsChampVisible)
                            {
                                AddSousAction(new ChampVisibilityUndoAction(_Report, champFrom, true));
                            }
                        }
                        #endregion //TableauCroise, Tcd
                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Listing:
                    case VueModele.MyEnum.EnumTypeReportVM.ListingTcd:
                        #region Listing

                        // Same aggregation split as the listing case of
                        // ChangerEnTableauCroiseOuWaterfall: non-aggregated fields become rows and
                        // aggregated ones become indicators.
                        foreach (VueModele.ChampReportVM champListing in _Report.ListeChampsListing)
                        {
                            if (!MyKernel.BI.BI.MyEnum.EnumAgregationHelper.IsAgreged(champListing.ObjetBinded.Agregation))

                            {
                                AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsLignes, champListing, Engine.MyEnum.EnumFonction.Ligne, -1));
                            }
                            else
                            {
                                AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champListing, Engine.MyEnum.EnumFonction.Indicateur, -1));
                            }
                        }
                        #endregion //Listing
                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Cellule:
                        #region Cellule

                        foreach (VueModele.ChampReportVM champCellule in _Report.ListeChampsCellules)
                        {
                            // Every cell field becomes an indicator.
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champCellule, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }
                        #endregion //Cellule
                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Histogramme:
                    case VueModele.MyEnum.EnumTypeReportVM.HistogrammeEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.HistogrammeEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Barre:
                    case VueModele.MyEnum.EnumTypeReportVM.BarreEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.BarreEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Courbe:
                    case VueModele.MyEnum.EnumTypeReportVM.CourbeEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.CourbeEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Aire:
                    case VueModele.MyEnum.EnumTypeReportVM.AireEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.AireEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombine:
                    case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombineEmpile:
                    case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombineEmpile100:
                    case VueModele.MyEnum.EnumTypeReportVM.Radar:
                    case VueModele.MyEnum.EnumTypeReportVM.Pyramide:
                        #region Histogramme, HistogrammeEmpile, HistogrammeEmpile100, Barre, BarreEmpile, BarreEmpile100, Courbe, CourbeEmpile, CourbeEmpile100, Aire, AireEmpile, AireEmpile100, GraphiqueCombine, GraphiqueCombineEmpile, GraphiqueCombineEmpile100, Radar

                        // Chart sources first queue visibility for hidden columns, then move
                        // primary and secondary indicators into the indicators list, with the
                        // secondaries passing through the principal hook.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsColonnes)
                        {
                            if (!champFrom.IsChampVisible)
                            {
                                AddSousAction(new ChampVisibilityUndoAction(_Report, champFrom, true));
                            }
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsIndicateursGraphiques)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champFrom, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        foreach (VueModele.ChampReportVM champGraphiqueSecondaire in _Report.ListeChampsIndicateursGraphiquesSecondaires)
                        {
                            AjouterSousActionModifierEnPrincipale(champGraphiqueSecondaire);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champGraphiqueSecondaire, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }
                        #endregion //Histogramme, HistogrammeEmpile, HistogrammeEmpile100, Barre, BarreEmpile, BarreEmpile100, Courbe, CourbeEmpile, CourbeEmpile100, Aire, AireEmpile, AireEmpile100, GraphiqueCombine, GraphiqueCombineEmpile, GraphiqueCombineEmpile100, Radar
                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Carte:
                        #region Carte

                        // Choropleth indicators move unchanged, while marker and tooltip ones pass
                        // through the choropleth hook first.
                        foreach (VueModele.ChampReportVM champChoroplethes in _Report.ListeChampsIndicateursChoroplethe)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champChoroplethes, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        foreach (VueModele.ChampReportVM indicateurMarqueur in _Report.ListeChampsIndicateursMarqueur)
                        {
                            AjouterSousActionModifierEnChoropletes(indicateurMarqueur);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, indicateurMarqueur, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        foreach (VueModele.ChampReportVM indicateurInfobulle in _Report.ListeChampsIndicateursInfobulle)
                        {
                            AjouterSousActionModifierEnChoropletes(indicateurInfobulle);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, indicateurInfobulle, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }
                        #endregion //Carte
                        break;

                    case VueModele.MyEnum.EnumTypeReportVM.Bulle:
                    case VueModele.MyEnum.EnumTypeReportVM.Point:
                        #region Bulle

                        // Bubble and point sources do the same as the chart group and additionally
                        // move their tertiary indicators through the principal hook.
                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsColonnes)
                        {
                            if (!champFrom.IsChampVisible)
                            {
                                AddSousAction(new ChampVisibilityUndoAction(_Report, champFrom, true));
                            }
                        }

                        foreach (VueModele.ChampReportVM champFrom in _Report.ListeChampsIndicateursGraphiques)
                        {
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champFrom, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        foreach (VueModele.ChampReportVM champGraphiqueSecondaire in _Report.ListeChampsIndicateursGraphiquesSecondaires)
                        {
                            AjouterSousActionModifierEnPrincipale(champGraphiqueSecondaire);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champGraphiqueSecondaire, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }

                        foreach (VueModele.ChampReportVM champGraphiqueTertiaire in _Report.ListeChampsIndicateursGraphiquesTertiaires)
                        {
                            AjouterSousActionModifierEnPrincipale(champGraphiqueTertiaire);
                            AddSousAction(new AjouterChampDansListe(_Report, _Report.ListeChampsIndicateurs, champGraphiqueTertiaire, Engine.MyEnum.EnumFonction.Indicateur, -1));
                        }
                        #endregion //Bulle
                        break;
                }
            }
            #endregion //Waterfall
        }
        #endregion //ChangerType Waterfall

        /// <summary>
        /// Extension point called just before a map's marker or tooltip field is queued for its
        /// move. This base version queues nothing, so those fields move unchanged unless an
        /// override adds a conversion step.
        /// </summary>
        protected virtual void AjouterSousActionModifierEnChoropletes(VueModele.ChampReportVM champ)
        {
        }

        /// <summary>
        /// Extension point called just before a secondary or tertiary chart indicator is queued for
        /// its move. It is empty here, so the base class moves those fields unchanged.
        /// </summary>
        protected virtual void AjouterSousActionModifierEnPrincipale(VueModele.ChampReportVM champ)
        {
        }

        /// <summary>
        /// Refreshes the view models for the given type after do or undo. Each specific branch
        /// jumps with goto case to the Cellule block, so every accepted type ends with the
        /// required-field rule check, the report rule check and the builder's selected-type update.
        /// Types with no case, Titre among them, throw ArgumentOutOfRangeException.
        /// </summary>
        protected virtual void MiseAJourInterfaceConcerned(VueModele.MyEnum.EnumTypeReportVM typeReport)
        {
            switch (typeReport)
            {
                case VueModele.MyEnum.EnumTypeReportVM.TableauCroise:
                case VueModele.MyEnum.EnumTypeReportVM.TableauCroiseTcd:
                    #region TableauCroise TableauCroiseTcd

                    // The crosstab view model is updated in this order before the field functions
                    // are refreshed, and then the shared tail runs.
                    _Report.TableauCroiseVM.RendreVisibleColonnes();
                    _Report.TableauCroiseVM.JoinTcdIfNecessaire();
                    _Report.TableauCroiseVM.MettreAJourColorationCalculativeRapide();
                    _Report.RefreshFonctionChamps();

                    // goto case is how this section continues into the shared tail; C# does not
                    // allow falling through from a non-empty case section.
                    goto case VueModele.MyEnum.EnumTypeReportVM.Cellule;
                    #endregion

                case VueModele.MyEnum.EnumTypeReportVM.Listing:
                case VueModele.MyEnum.EnumTypeReportVM.ListingTcd:
                    #region Listing

                    // Listing types only raise the listing state change before the shared tail.
                    _Report.ListingVM.RaiseListingStateChanged();

                    goto case VueModele.MyEnum.EnumTypeReportVM.Cellule;
                    #endregion

                case VueModele.MyEnum.EnumTypeReportVM.Waterfall:

                case VueModele.MyEnum.EnumTypeReportVM.Histogramme:
                case VueModele.MyEnum.EnumTypeReportVM.HistogrammeEmpile:
                case VueModele.MyEnum.EnumTypeReportVM.HistogrammeEmpile100:
                case VueModele.MyEnum.EnumTypeReportVM.Barre:
                case VueModele.MyEnum.EnumTypeReportVM.BarreEmpile:
                case VueModele.MyEnum.EnumTypeReportVM.BarreEmpile100:
                case VueModele.MyEnum.EnumTypeReportVM.Courbe:
                case VueModele.MyEnum.EnumTypeReportVM.CourbeEmpile:
                case VueModele.MyEnum.EnumTypeReportVM.CourbeEmpile100:
                case VueModele.MyEnum.EnumTypeReportVM.Aire:
                case VueModele.MyEnum.EnumTypeReportVM.AireEmpile:
                case VueModele.MyEnum.EnumTypeReportVM.AireEmpile100:
                case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombine:
                case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombineEmpile:
                case VueModele.MyEnum.EnumTypeReportVM.GraphiqueCombineEmpile100:
                case VueModele.MyEnum.EnumTypeReportVM.Radar:
                case VueModele.MyEnum.EnumTypeReportVM.Pyramide:
                case VueModele.MyEnum.EnumTypeReportVM.Camembert:
                case VueModele.MyEnum.EnumTypeReportVM.Anneau:
                case VueModele.MyEnum.EnumTypeReportVM.Compartimente:
                case VueModele.MyEnum.EnumTypeReportVM.Bulle:
                case VueModele.MyEnum.EnumTypeReportVM.Point:
                    #region Graphique

                    // Waterfall and the chart types only refresh field functions before the shared
                    // tail.
                    _Report.RefreshFonctionChamps();

                    goto case VueModele.MyEnum.EnumTypeReportVM.Cellule;
                    #endregion

                // Cellule and the other simple types, Carte included, need only the shared checks.
                case VueModele.MyEnum.EnumTypeReportVM.Cellule:
                case VueModele.MyEnum.EnumTypeReportVM.ListeDeroulante:
                case VueModele.MyEnum.EnumTypeReportVM.Invite:
                case VueModele.MyEnum.EnumTypeReportVM.KPI:
                case VueModele.MyEnum.EnumTypeReportVM.Liste:
                case VueModele.MyEnum.EnumTypeReportVM.SaisieLibre:
                case VueModele.MyEnum.EnumTypeReportVM.Carte:
                    #region Autre

                    // Shared tail: both rule sets are checked against the report as it now stands,
                    // and then the builder's report view model updates its selected type.
                    _Report.RegleChampsNecessaires.Verifier();
                    _Report.GetReportPiRules().Verifier();

                    fbp.ReportVM.UpdateSelectedTypeReport();
                    break;
                #endregion

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion //OverrideMethode

        #region OverideUndoRedoBase

        /// <summary>
        /// Only switches the type and recomputes total-zone visibility; the field and property
        /// changes are carried by the queued sub-actions.
        /// </summary>
        protected override void InternalDo()
        {
            _Report.SetTypeReportEtProprietes(_NewReportType);
            // Runs after the type switch, so the recomputation works on the report in its new
            // type.
            _Report.MettreAJourZonesHaveTotalVisible();
        }

        protected override void InternalUnDo()
        {
            // Mirror of InternalDo that puts the old type back and recomputes the total zones for
            // it.
            _Report.SetTypeReportEtProprietes(_OldReportType);
            _Report.MettreAJourZonesHaveTotalVisible();
        }

        protected override void InternalPostDo()
        {
            // Base post-processing runs first, then the view refresh for the type that is now
            // active.
            base.InternalPostDo();
            MiseAJourInterfaceConcerned(_NewReportType);
        }

        protected override void InternalPostUnDo()
        {
            base.InternalPostUnDo();
            // After undo, the view is refreshed for the old type, which the report has again.
            MiseAJourInterfaceConcerned(_OldReportType);
        }

        protected override bool InternalIsUtile()
        {
            // Equal old and new types mark the action as not useful. Example: Listing to Listing
            // returns false, while Listing to ListingTcd returns true.
            return !_OldReportType.Equals(_NewReportType);
        }

        #endregion //OverideUndoRedoBase

        #region GetString

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1506:Éviter les associations de classes excessives", Justification = "<En attente>")]
        public override string GetLibelle()
        {
            // The label always names the new type, whether it is shown for undo or for redo.
            return string.Format(MyTranslation.FW.Traduction.rs_ChangerTypeReport, VueModele.Helper.TypeReportVMHelper.GetLibelle(_NewReportType));
        }

        #endregion //GetString

        #endregion //PublicMethode

        #region RedirectionPropriete

        /// <summary>
        /// Redirection setter handed to ChangerPropriete. Like the other setters below, it ignores
        /// its report argument and writes to _Report, which is the same report passed to every
        /// ChangerPropriete in this class.
        /// </summary>
        private void ChangerIsResetRuptureSegment(VueModele.ReportVM report, bool isResetRuptureSegment)
        {
            _Report.ProprieteGenerale.IsResetRuptureSegment = isResetRuptureSegment;
        }

        private void ChangerIsActiverGraphique(VueModele.ReportVM report, bool isActiverGraphique)
        {
            _Report.ProprieteGraphique.IsActiverGraphique = isActiverGraphique;
        }

        /// <summary>
        /// Receives the target chart type, which is Vide when a TableauCroise or Waterfall report
        /// is left for another type.
        /// </summary>
        private void ChangerTypeGraphique(VueModele.ReportVM report, MyTableur.FW.FW.MyEnum.EnumTypeGraphique interval)
        {
            _Report.ProprieteGraphique.SelectedTypeGraphique = interval;
        }

        /// <summary>
        /// Receives false when a Cellule report is left.
        /// </summary>
        private void ChangerIsActiverJauge(VueModele.ReportVM report, bool isActiverJauge)
        {
            _Report.ProprieteJauge.IsActiverJauge = isActiverJauge;
        }

        /// <summary>
        /// Same assignment as ChangerIsActiverGraphique; a separate method is passed for the
        /// sub-action queued on entering Waterfall.
        /// </summary>
        private void ChangerIsActiverGraphique2(VueModele.ReportVM report, bool isActiverGraphique)
        {
            _Report.ProprieteGraphique.IsActiverGraphique = isActiverGraphique;
        }

        /// <summary>
        /// Writes IsAutonomeUndoRedo despite the parameter name, and is queued with false when
        /// entering Waterfall.
        /// </summary>
        private void ChangerIsAutonomeUndoRedo(VueModele.ReportVM report, bool isActiverGraphique)
        {
            _Report.ProprieteGraphique.IsAutonomeUndoRedo = isActiverGraphique;
        }


        /// <summary>
        /// Same assignment as ChangerTypeGraphique; it is the one used to select the Waterfall
        /// chart type.
        /// </summary>
        private void ChangerTypeGraphique2(VueModele.ReportVM report, MyTableur.FW.FW.MyEnum.EnumTypeGraphique interval)
        {
            _Report.ProprieteGraphique.SelectedTypeGraphique = interval;
        }

        #endregion //RedirectionPropriete
    }
}
