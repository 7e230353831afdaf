/*
 * Handles the confirmations for switching a report's type, and two display flags of a report view
 * model. Each ConfirmChangeTo method looks at the current SelectedTypeReportVM. When the field
 * lists that type uses are not all empty, it asks a Yes/No/Cancel question through Prompt. A Yes
 * calls UpdateSelectedTypeReport and stops. Any other answer goes on to get a ChangerReportType
 * action from BuilderDC, with the No answer passed as a flag, and hands it to
 * UndoRedoManager.AjouterEtDo. The two display flags also go through the undo manager, as
 * ChangerPropriete actions that hold the old and new values, while read-only properties expose the
 * consolidation, sub-report and final-report status of the bound report.
 */
namespace MyBuilder.RUI.VueModele
{
    using MyBuilder.BI.BI.Classe;
    using MyBuilder.RUI.Dialog;
    using MyBuilder.RUI.Form;
    using MyBuilder.RUI.UndoRedo;
    using MyBuilder.RUI.VueModele.Helper;
    using MyBuilder.RUI.VueModele.Interface;
    using MyBuilder.RUI.VueModele.MyEnum;
    using MyCore.FW.Helper;
    using GalroVik.FW;
    using GalroVik.FW.Classe;
    using GalroVik.FW.Interface;
    using GalroVik.FW.MyEnum;
    using GalroVik.RUI.VueModele.Interface;
    using MyKernel.BI.BI.Interface;
    using MyKernel.RUI.Ribbon.Vue;
    using MyKernel.RUI.UndoRedo;
    using MyKernel.RUI.Vue.DragAndDropManager;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.VueModele.Interface;
    using MyTranslation.FW;
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Windows;

    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IIdentifiable, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, IConteneurDroppable, ISelectionAnnulable
    {
        #region Properties

        /// <summary>
        /// Indique si le rapport est un rapport de consolidation.
        /// </summary>
        public bool IsConsolidation
        {
            // True when the report itself is flagged as consolidation, or when it is a sub-report
            // whose parent in MultiReportDC is; because of short-circuit evaluation, MultiReportDC
            // is read only when IsSousReport is true.
            get { return ObjetBinded.IsConsolidation || (ObjetBinded.IsSousReport && MultiReportDC.ObjetBinded.IsConsolidation); }
        }

        /// <summary>
        /// Indique si le rapport est un sous rapport.
        /// </summary>
        public bool IsSousReport
        {
            get { return ObjetBinded.IsSousReport; }
        }

        /// <summary>
        /// Indique si le rapport est le rapport final.
        /// </summary>
        public bool IsReportFinal
        {
            // The final report is the bound object flagged IsMultiReport; the value is read from
            // the model on every access, never cached.
            get { return ObjetBinded.IsMultiReport; }
        }

        /// <summary>
        /// Détermine si la case "Afficher cette valeur" du "Regroupement de ligne ou colonne" peut être éditée
        /// </summary>
        public bool IsValeurToutEnabled
        {
            get
            {
                // Editable only when LireNbValeursSelectionnable returns zero; a count of one or
                // more disables the checkbox.
                return LireNbValeursSelectionnable() == 0;
            }
        }

        /// <summary>
        /// Reads straight from the list properties of the bound report, so the getter always
        /// reflects the model rather than a copy held by the view model.
        /// </summary>
        private bool GetAfficherValeurTout()
        {
            return ObjetBinded.ProprieteListe.IsAfficherValeurTout;
        }

        private void SetAfficherValeurTout(bool c)
        {
            // Writes the model first and then raises the change notification, so bound views
            // re-read a value that is already updated.
            ObjetBinded.ProprieteListe.IsAfficherValeurTout = c;

            OnPropertyChanged(AfficherValeurToutPropertyName);
        }

        /// <summary>
        /// Propriété edition
        /// </summary>
        public bool IsAfficherValeurToutUndoRedo
        {
            get
            {
                return GetAfficherValeurTout();
            }
            set
            {
                // The old value is taken from the model before the action is built, so the action
                // holds both sides of the change; ApplyReportFlag is the callback handed to the
                // action, and the final false argument is passed through unchanged.
                ChangerPropriete<ReportVM, bool> action = new ChangerPropriete<ReportVM, bool>(this, ApplyReportFlag, GetAfficherValeurTout(), value, Traduction.rs_ModificationProprieteAffichage, false);
                // AjouterEtDo records the action in the undo history and performs it in one call,
                // so this setter never writes ProprieteListe itself.
                UndoRedoManager.AjouterEtDo(action);
            }
        }

        private bool GetAfficherValeurVide()
        {
            return ObjetBinded.ProprieteListe.IsAfficherValeurVide;
        }

        private void SetAfficherValeurVide(bool c)
        {
            // Same write-then-notify order as SetAfficherValeurTout, here for the empty-value flag
            // and its own property name.
            ObjetBinded.ProprieteListe.IsAfficherValeurVide = c;

            OnPropertyChanged(AfficherValeurVidePropertyName);
        }

        /// <summary>
        /// Propriété edition
        /// </summary>
        public bool IsAfficherValeurVideUndoRedo
        {
            get
            {
                return GetAfficherValeurVide();
            }
            set
            {
                // Mirrors the setter of IsAfficherValeurToutUndoRedo, with the same message label,
                // but passes ApplyReportFlagB as the callback and reads the old value through
                // GetAfficherValeurVide.
                ChangerPropriete<ReportVM, bool> action = new ChangerPropriete<ReportVM, bool>(this, ApplyReportFlagB, GetAfficherValeurVide(), value, Traduction.rs_ModificationProprieteAffichage, false);
                UndoRedoManager.AjouterEtDo(action);
            }
        }

        private void ConfirmChangeToTableauCroise()
        {
            // Stays false unless the user answers No; a Cancel answer, or no prompt at all, leaves
            // it false and still reaches the type change at the end of the method.
            bool reponseNon = false;

            // IsIn checks whether the current type is in the given array, so plain and Tcd
            // listings are both handled by this branch.
            if (ExtensionsHelper.IsIn(SelectedTypeReportVM, new[] { EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd }))
            {
                if (ListeChampsListing.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampTableauListing, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    // A Yes answer re-syncs the selected type through UpdateSelectedTypeReport and
                    // returns, so no ChangerReportType action is recorded for this call.
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    // Only an explicit No sets the flag that is later passed to
                    // GetActionChangerReportType.
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (EnumTypeReportVM.Cellule == SelectedTypeReportVM)
            {
                // A cell report asks only when its cell field list is non-empty; with no cells the
                // method goes straight to the type change.
                if (ListeChampsCellules.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampTableauCellule, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (IsGraphiqueOuPointCenter)
            {
                // Chart and point types keep fields in five lists; a single non-empty one is
                // enough to trigger the question.
                if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateursGraphiques.Any() || ListeChampsIndicateursGraphiquesSecondaires.Any() || ListeChampsIndicateursGraphiquesTertiaires.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampTableauGraphique, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (IsTypeCarte)
            {
                // Map types are checked on their rows and their choropleth, marker and tooltip
                // indicator lists.
                if (ListeChampsLignes.Any() || ListeChampsIndicateursChoroplethe.Any() || ListeChampsIndicateursMarqueur.Any() || ListeChampsIndicateursInfobulle.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampTableauCarte, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (IsTypeSecteurAnneau)
            {
                if (ListeChampsLignes.Any() || ListeChampsIndicateurs.Any())
                {
                    // Sector and ring types use a generic message, filled with the lower-cased
                    // labels of the target type and of the current type.
                    EnumDialogResult reponse = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, TypeReportVMHelper.GetLibelle(EnumTypeReportVM.TableauCroise).ToLower(), TypeReportVMHelper.GetLibelle(SelectedTypeReportVM).ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (SelectedTypeReportVM == EnumTypeReportVM.KPI)
            {
                if (ListeChampsCellules.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, TypeReportVMHelper.GetLibelle(EnumTypeReportVM.Listing).ToLower(), TypeReportVMHelper.GetLibelle(SelectedTypeReportVM).ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }

            // This check is a separate if, outside the else-if chain above. If it runs after an
            // earlier branch has already prompted, its answer replaces the earlier reponseNon.
            if (ExtensionsHelper.IsIn(SelectedTypeReportVM, new[] { EnumTypeReportVM.Waterfall }))
            {
                if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampTableauWaterfall, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }

            EnumTypeReportVM nouveauType;
            // The Tcd variant is chosen when leaving ListingTcd or when ProprieteGenerale reports
            // Tcd. For example, from ListingTcd the target is TableauCroiseTcd, and from Cellule
            // with GetIsTcd false it is TableauCroise.
            if (SelectedTypeReportVM == EnumTypeReportVM.ListingTcd || ProprieteGenerale.GetIsTcd())
            {
                nouveauType = EnumTypeReportVM.TableauCroiseTcd;
            }
            else
            {
                nouveauType = EnumTypeReportVM.TableauCroise;
            }
            // The action is built from the current type, the new type and the No flag, then
            // recorded and applied in one step so the switch can be undone.
            ChangerReportType action = BuilderDC.GetActionChangerReportType(this, SelectedTypeReportVM, nouveauType, reponseNon);
            UndoRedoManager.AjouterEtDo(action);
        }

        private void ConfirmChangeToListing()
        {
            // Same prompt and flag rules as ConfirmChangeToTableauCroise. Here Waterfall is part
            // of the else-if chain, so at most one question is shown per call.
            bool reponseNon = false;

            if (ExtensionsHelper.IsIn(SelectedTypeReportVM, new[] { EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd }))
            {
                // Crosstab sources are checked on their row, column and indicator lists.
                if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampListingTableau, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (EnumTypeReportVM.Cellule == SelectedTypeReportVM)
            {
                // From a cell report, only the cell field list is checked.
                if (ListeChampsCellules.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampListingCellule, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (IsGraphiqueOuPointCenter)
            {
                if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateursGraphiques.Any() || ListeChampsIndicateursGraphiquesSecondaires.Any() || ListeChampsIndicateursGraphiquesTertiaires.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampListingGraphique, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (IsTypeCarte)
            {
                if (ListeChampsLignes.Any() || ListeChampsIndicateursChoroplethe.Any() || ListeChampsIndicateursMarqueur.Any() || ListeChampsIndicateursInfobulle.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampListingCarte, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (IsTypeSecteurAnneau)
            {
                if (ListeChampsLignes.Any() || ListeChampsIndicateurs.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, TypeReportVMHelper.GetLibelle(EnumTypeReportVM.Listing).ToLower(), TypeReportVMHelper.GetLibelle(SelectedTypeReportVM).ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (SelectedTypeReportVM == EnumTypeReportVM.KPI)
            {
                if (ListeChampsCellules.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(string.Format(Traduction.rs_VVRemplacerChampMasculinXMasculinY, TypeReportVMHelper.GetLibelle(EnumTypeReportVM.Listing).ToLower(), TypeReportVMHelper.GetLibelle(SelectedTypeReportVM).ToLower()), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (SelectedTypeReportVM == EnumTypeReportVM.Waterfall)
            { 
                // Waterfall sources are checked on the same row, column and indicator lists as
                // crosstabs, with a message of their own.
                if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampListingWaterfall, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }

            EnumTypeReportVM nouveauType;

            // Mirrors the crosstab case. From TableauCroiseTcd, or when GetIsTcd is true, the
            // target is ListingTcd; otherwise it is Listing.
            if (SelectedTypeReportVM == EnumTypeReportVM.TableauCroiseTcd || ProprieteGenerale.GetIsTcd())
            {
                nouveauType = EnumTypeReportVM.ListingTcd;
            }
            else
            {
                nouveauType = EnumTypeReportVM.Listing;
            }
            ChangerReportType action = BuilderDC.GetActionChangerReportType(this, SelectedTypeReportVM, nouveauType, reponseNon);
            UndoRedoManager.AjouterEtDo(action);
        }

        private void ConfirmChangeToCellule()
        {
            // Cellule has no Tcd variant, so no target choice is made. Only crosstab, listing and
            // waterfall sources can prompt, and every other source type goes straight to the
            // action with reponseNon false.
            bool reponseNon = false;

            if (ExtensionsHelper.IsIn(SelectedTypeReportVM, new[] { EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd }))
            {
                // From a crosstab, only the indicators are checked, since rows and columns do not
                // trigger a question for this target.
                if (ListeChampsIndicateurs.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerCelluleTableauIndicateur, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (ExtensionsHelper.IsIn(SelectedTypeReportVM, new[] { EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd }))
            {
                // From a listing, any listing field triggers the question, whose message refers to
                // aggregated fields.
                if (ListeChampsListing.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerCelluleListingChampAgrege, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }
            else if (ExtensionsHelper.IsIn(SelectedTypeReportVM, new[] { EnumTypeReportVM.Waterfall }))
            {
                // A waterfall source, like a crosstab, is checked only on its indicators.
                if (ListeChampsIndicateurs.Any())
                {
                    EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerCelluleWaterfallIndicateur, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                    if (reponse == EnumDialogResult.Yes)
                    {
                        UpdateSelectedTypeReport();
                        return;
                    }
                    reponseNon = EnumDialogResult.No == reponse;
                }
            }

            // The target is fixed to Cellule, whatever the current type.
            ChangerReportType action = BuilderDC.GetActionChangerReportType(this, SelectedTypeReportVM, EnumTypeReportVM.Cellule, reponseNon);
            UndoRedoManager.AjouterEtDo(action);
        }

        private void ConfirmChangeToListeDeroulante()
        {
            bool reponseNon = false;

            // A question is asked only when leaving Invite with invite fields; both conditions sit
            // in one test, so any other source type skips the prompt.
            if (EnumTypeReportVM.Invite == SelectedTypeReportVM && ListeChampsInvite.Any())
            {
                EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampDeroulanteInvite, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                if (reponse == EnumDialogResult.Yes)
                {
                    UpdateSelectedTypeReport();
                    return;
                }
                reponseNon = EnumDialogResult.No == reponse;
            }
            // Reached from any source type; reponseNon is true only after an explicit No to the
            // question above.
            ChangerReportType action = BuilderDC.GetActionChangerReportType(this, SelectedTypeReportVM, EnumTypeReportVM.ListeDeroulante, reponseNon);
            UndoRedoManager.AjouterEtDo(action);
        }

        private void ConfirmChangeToInvite()
        {
            bool reponseNon = false;

            // Mirror of ConfirmChangeToListeDeroulante: a question is asked only when leaving
            // ListeDeroulante while its field list is non-empty.
            if (EnumTypeReportVM.ListeDeroulante == SelectedTypeReportVM && ListeChampsListeDeroulante.Any())
            {
                EnumDialogResult reponse = Prompt.ShowMessage(Traduction.rs_VVRemplacerChampInviteDeroulante, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel);
                if (reponse == EnumDialogResult.Yes)
                {
                    UpdateSelectedTypeReport();
                    return;
                }
                reponseNon = EnumDialogResult.No == reponse;
            }
            // As for the dropdown target, Cancel or no prompt still leads here with reponseNon
            // false, and the action is recorded and applied.
            ChangerReportType action = BuilderDC.GetActionChangerReportType(this, SelectedTypeReportVM, EnumTypeReportVM.Invite, reponseNon);
            UndoRedoManager.AjouterEtDo(action);
        }

        #endregion
    }
}
