/*
 * Handles filter refresh, selection clearing and the checks run before a report field is placed in
 * a crosstab's line or column list. ConfirmChampMove is the entry point. For a segment field
 * placed into the line list of a map report when isDeplacement is false, it first enforces
 * location-weight ordering. It then asks CheckSimpleChampMove or ValidateGroupedChampMove which
 * other fields and totals have the field among their parent totals. Those two helpers fill lists
 * supplied by the caller, and ConfirmChampMove turns them into a warning message and TotalUndoRedo
 * sub-actions on the shared undo/redo group before asking the user to continue.
 */
namespace MyBuilder.RUI.VueModele
{
    using MyBuilder.BI.BI.Classe;
    using MyBuilder.Engine.MyEnum;
    using MyBuilder.RUI.VueModele.MyEnum;
    using MyBuilder.RUI.VueModele.Ribbon;
    using MyCore.FW.Helper;
    using GalroVik.FW.Classe;
    using GalroVik.FW.Interface;
    using GalroVik.FW.MyEnum;
    using GalroVik.RUI.VueModele.Interface;
    using MyKernel.BI.BI.Interface;
    using MyKernel.RUI.UndoRedo;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.VueModele.Interface;
    using MyKernel.RUI.Vue.DragAndDropManager;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MyTranslation.FW;

    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IIdentifiable, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, IConteneurDroppable, ISelectionAnnulable 
    {
        #region Méthodes

        /// <summary>
        /// Refreshes the lists of both the WHERE and HAVING builders first, then each FiltreVM
        /// found in their groups. Other node types yielded by Enumerer are skipped by OfType.
        /// </summary>
        public void UpdateListesFiltres()
        {
            FiltreWhereBuilder.UpdateListesFiltresEtVerifier();
            FiltreHavingBuilder.UpdateListesFiltresEtVerifier();
            foreach (var filtre in FiltreWhereBuilder.FiltreGroupe.Enumerer().OfType<FiltreVM>())
            {
                filtre.UpdateListesFiltres();
            }
            foreach (var filtre in FiltreHavingBuilder.FiltreGroupe.Enumerer().OfType<FiltreVM>())
            {
                filtre.UpdateListesFiltres();
            }
        }

        /// <summary>
        /// Clears the filter selection in both builders and in the report-field selector. The
        /// destination selector is cleared only when isAvecChampDestination is true.
        /// </summary>
        public void DeselectionnerTout(bool isAvecChampDestination)
        {
            FiltreWhereBuilder.DeselectionnerFiltre();
            FiltreHavingBuilder.DeselectionnerFiltre();
            if (isAvecChampDestination)
            {
                SelecteurChampDestination.Deselectionner(true);
            }
            SelecteurChampReport.Deselectionner(true);
        }   

        /// <summary>
        /// Returns true with no check for fields whose function is neither crosstab line nor
        /// crosstab column. Otherwise it returns false after a location warning, true when no
        /// grouping is affected, or the user's answer to the confirmation question. Undo
        /// sub-actions for affected totals are added to groupeUndoRedo before the question is
        /// shown.
        /// </summary>
        internal bool ConfirmChampMove(ChampReportVM champVM, bool isDeplacement, UndoRedoBase groupeUndoRedo, MyObservableChampReportCollection conteneur, int indexDestination)
        {
            if ((champVM.Fonction == EnumFonction.ListingTableauCroiseLigne) || (champVM.Fonction == EnumFonction.ListingTableauCroiseColonne))
            {
                //1. [FG_107231] Contrôle des mouvements de champ de localisation
                if (!isDeplacement && (((ReportVM)champVM.Report).SelectedTypeReportVM == EnumTypeReportVM.Carte) && conteneur == ((ReportVM)champVM.Report).ListeChampsLignes && champVM.Type == MyKernel.RUI.VueModele.MyEnum.EnumTypeComposeChampVM.Segment)
                {
                    // Starts valid, so an insert at index 0 into an empty container passes with no
                    // neighbour check.
                    bool isValidDeplacementLoc = true;
                    if (indexDestination == -1)
                    {
                        var champReportLast = conteneur.LastOrDefault(); 
                        // Appending at the end is allowed when the container is empty or
                        // the current last field's location weight is at most the moved field's.
                        // An empty line list therefore always accepts the move.
                        isValidDeplacementLoc = (champReportLast == null) || (champReportLast.ObjetBinded.GetPoidsReferentielLocalisation() <= champVM.ObjetBinded.GetPoidsReferentielLocalisation());
                    }
                    else
                    {
                        if (indexDestination > 0)
                        {
                            var champReportPrev = conteneur.ElementAtOrDefault(indexDestination - 1);
                            // The previous neighbour must exist, must not be the moved field
                            // itself, and must have a weight no greater than the moved field's.
                            // Example: with weights [1, 3, 5] and a moved weight of 4 at index 2,
                            // the previous weight 3 <= 4 passes.
                            isValidDeplacementLoc = (champReportPrev != null && champReportPrev != champVM && champReportPrev.ObjetBinded.GetPoidsReferentielLocalisation() <= champVM.ObjetBinded.GetPoidsReferentielLocalisation());
                        }

                        // The next neighbour is checked only when the previous check passed and
                        // a field exists at the slot. So a drop at Count - 1 is also checked
                        // against the field it pushes down.
                        if (isValidDeplacementLoc && indexDestination < conteneur.Count)
                        {
                            var champReportNext = conteneur.ElementAtOrDefault(indexDestination);
                            // The next neighbour must have a weight no smaller than the moved
                            // field's. Continuing the example, index 2 holds weight 5 >= 4, so the
                            // drop is valid. Index 1 fails because 3 < 4.
                            isValidDeplacementLoc = champReportNext != null && champReportNext != champVM && champReportNext.ObjetBinded.GetPoidsReferentielLocalisation() >= champVM.ObjetBinded.GetPoidsReferentielLocalisation();
                        }
                    }
                    
                    // A rejected location move cancels the action after a warning and never
                    // reaches the totals check.
                    if (!isValidDeplacementLoc)
                    {
                        Prompt.ShowWarning(Traduction.rs_MouvementLocalisationInterditActionAnnuled);
                        return false;
                    }
                }

                //2. [FG_90518] Demande de confirmation de Suppression des totaux par Déplacement du champ
                string message = string.Format(Traduction.rs_LeDeplacementDuChampXDesactiveraLesRegroupements, champVM.Nom);
                List<ChampReport> champReports = new List<ChampReport>();
                List<Total> totaux = new List<Total>();
                ChampReport champReportDestination;
                bool isValid;
                // Moves within the list use the grouped check and other placements use the simple
                // check. Any total on the moved field with PosePresentationLibre makes the grouped
                // path invalid even when no dependent was found.
                if (isDeplacement)
                {
                    isValid = ValidateGroupedChampMove(champVM, champReports, totaux, out champReportDestination);
                    if (champVM.ObjetBinded.ReadOnlyTotaux.Any(e => e.PosePresentationLibre))
                    {
                        isValid = false;
                    }
                }
                else
                {
                    isValid = CheckSimpleChampMove(champVM, champReports, totaux, out champReportDestination);
                }  

                if (!isValid)
                {
                    // For line fields both the line-totals and column-totals headings are
                    // appended, and for column fields only the column heading. Each affected total
                    // gets a TotalUndoRedo sub-action in the shared group.
                    if (totaux.Any())
                    {
                        if (champVM.Fonction == EnumFonction.ListingTableauCroiseLigne)
                        {
                            message += Environment.NewLine + Traduction.rs_LesTotauxDesLignes;
                        }
                        message += Environment.NewLine + Traduction.rs_LesTotauxDesColonnes;
                        foreach (var totalParente in totaux)
                        {
                            groupeUndoRedo.AddSousAction(new TotalUndoRedo(totalParente));
                        }
                    }
                    if (isDeplacement)
                    {
                        if (champVM.ObjetBinded.ReadOnlyTotaux.Any(e => e.PosePresentationLibre))
                        {
                            message += Environment.NewLine + string.Format(Traduction.rs_LesSousTotauxDuChampX, champVM.ObjetBinded.Nom);
                            // Only the moved field's own subtotals flagged PosePresentationLibre
                            // are recorded here.
                            foreach (Total totalParente in champVM.ObjetBinded.SousTotal.Totaux.Where(e => e.PosePresentationLibre))
                            {
                                groupeUndoRedo.AddSousAction(new TotalUndoRedo(totalParente));
                            }
                        }
                    }
                    if (champReports.Any())
                    {
                        // Appends the names of the dependent fields to the message.
                        message = champReports.Aggregate(message, (current, totalReport) => current + totalReport.Nom);
                        foreach (Total totalParente in champReports.SelectMany(e => e.ReadOnlyTotaux))
                        {
                            groupeUndoRedo.AddSousAction(new TotalUndoRedo(totalParente));
                        }
                    }
                    message += Environment.NewLine + Traduction.rs_VoulezVousContinuer;
                    // Only an explicit Oui confirms. Any other dialog result cancels the move.
                    return Prompt.ShowQuestion(message) == EnumDialogResult.Oui;
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Treats the moved field itself as the destination. It collects every other field in a
        /// copy of the matching line or column list whose parent-totals list contains that field's
        /// identifier, and every such total. Returns true only when both lists stay empty.
        /// </summary>
        private bool CheckSimpleChampMove(ChampReportVM champVM, List<ChampReport> ParentesToDeactivate, List<Total> totaux, out ChampReport champReportDestination)
        {
            var tempChampReports = new List<ChampReport>(champVM.Fonction == EnumFonction.ListingTableauCroiseColonne ? ObjetBinded.ChampColonnes : ObjetBinded.ChampLignes);
            List<Total> tempTotaux = null;
            if (champVM.Fonction == EnumFonction.ListingTableauCroiseColonne)
            {
                tempTotaux = ProprieteTableauCroise.ObjetBinded.ProprieteTotalEnColonne.Totaux;
            }
            else if (champVM.Fonction == EnumFonction.ListingTableauCroiseLigne)
            {
                tempTotaux = ProprieteTableauCroise.ObjetBinded.ProprieteTotalEnLigne.Totaux;
            }
            else if (champVM.Fonction == EnumFonction.ListingListing)
            {
                tempTotaux = ProprieteListing.ObjetBinded.ProprieteTotalListing.Totaux;
            }
            champReportDestination = champVM.ObjetBinded;
            // The out parameter is copied to a local because C# lambdas cannot capture out
            // parameters.
            ChampReport destination = champReportDestination;
            ParentesToDeactivate.AddRange(tempChampReports.Where(e => e.Identifiant != destination.Identifiant && e.ReadOnlyParentesTotaux.Contains(destination.Identifiant))); 
            if (tempTotaux != null)
            {
                // Total identifiers are converted to strings before being compared with the field
                // identifier.
                totaux.AddRange(tempTotaux.Where(t => t.Identifiant.ToString() != destination.Identifiant && t.ReadOnlyParentesTotaux.Contains(destination.Identifiant)));
            }
            if (!totaux.Any() && !ParentesToDeactivate.Any())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Works like CheckSimpleChampMove, but the destination shifts when the moved field is last
        /// in its list. Returns true with a null destination for functions outside the crosstab, or
        /// when nothing depends on the moved field.
        /// </summary>
        private bool ValidateGroupedChampMove(ChampReportVM champVM, List<ChampReport> champReports, List<Total> totaux, out ChampReport champReportDestination)
        {
            if ((champVM.Fonction == EnumFonction.ListingTableauCroiseLigne) || (champVM.Fonction == EnumFonction.ListingTableauCroiseColonne))
            {
                var tempChampReports = new List<ChampReport>(champVM.Fonction == EnumFonction.ListingTableauCroiseColonne ? ObjetBinded.ChampColonnes : ObjetBinded.ChampLignes);
                List<Total> tempTotaux = null;
                if (champVM.Fonction == EnumFonction.ListingTableauCroiseColonne)
                {
                    tempTotaux = ProprieteTableauCroise.ObjetBinded.ProprieteTotalEnColonne.Totaux;
                }
                else if (champVM.Fonction == EnumFonction.ListingTableauCroiseLigne)
                {
                    tempTotaux = ProprieteTableauCroise.ObjetBinded.ProprieteTotalEnLigne.Totaux;
                }
                else if (champVM.Fonction == EnumFonction.ListingListing)
                {
                    tempTotaux = ProprieteListing.ObjetBinded.ProprieteTotalListing.Totaux;
                }

                champReportDestination = champVM.ObjetBinded;
                // When the moved field is last, the field before it becomes the destination.
                // Example: with lines [A, B, C, D] and D moved, the destination is C. A list of
                // one or two fields returns true at once and keeps the moved field as the
                // destination.
                if (tempChampReports.Any() && (champVM.Identifiant == tempChampReports.Last().Identifiant))
                {
                    if (tempChampReports.Count <= 2)
                    {
                        return true;
                    }
                    champReportDestination = tempChampReports[tempChampReports.Count - 2];
                }

                ChampReport destination = champReportDestination;
                // Unlike the simple check, fields are excluded by the destination's identifier
                // while dependence is still tested against the moved field's identifier. In the
                // example, C itself is therefore never collected.
                champReports.AddRange(tempChampReports.Where(e => e.Identifiant != destination.Identifiant && e.ReadOnlyParentesTotaux.Contains(champVM.ObjetBinded.Identifiant)));
                if (tempTotaux != null)
                {
                    totaux.AddRange(tempTotaux.Where(e => e.Identifiant.ToString() != destination.Identifiant && e.ReadOnlyParentesTotaux.Contains(champVM.ObjetBinded.Identifiant)));
                }
                if (totaux.Any() || champReports.Any())
                {
                    return false;
                }
            }
            // The normal success path clears the destination. Callers get null here, but the moved
            // field from the early return for short lists.
            champReportDestination = null;
            return true;
        }
        #endregion // Méthodes
    }
}
