/*
 * Part of ReportVM that wires the commands for calculated fields (create, edit properties, edit
 * formula, rename, delete) and for formatting and renaming report fields. It also holds the
 * undo-aware list properties (default value, selectable value count, automatic prompt refresh) and
 * the preparation of the queries used to compute a total. Edits either open a modal editor window
 * or build a ChangerPropriete or ComplementUndoRedo action and pass it to
 * UndoRedoManager.AjouterEtDo, so the change can be undone. Each command is built once, on first
 * read of its property, with a can-execute predicate that reads the current selection in
 * SelecteurChampDestination and SelectedComplementModeleVM. Setting SelectedComplementModeleVM
 * updates the bound report's model and re-checks the report's rules and each calculated field's
 * rules and warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using App.Views;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.RUI.VueModele.Ribbon;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.Helper;
using MyCore.FW.Helper;








using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Execution.Helper;
using MyException.FW.Classe;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;




using MyBuilder.RUI.VueModele.Helper;
using MyTranslation.FW;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyBuilder.RUI.VueModele.Attribut;
using MyCore.FW;
using MyTranslation.FW.MyEnum;
using MyBuilder.BI.MyPreference.Classe;
using MyKernel.BI.MyManager.MyEnum;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using GalroVik.RUI.VueModele.DragAndDrop;
using MyBuilder.RUI.VueModele.Ribbon.Tcd;
using MyKernel.RUI.Vue;
using GalroVik.RUI;
using MyKernel.BI.BI.MyEnum.Revision;
using MyBuilder.Engine.Moteur;
using MyKernel.BI.Engine;
using MyBuilder.BI.BI;
using System.Resources;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.BI.Moteur.Helper;
using MyKernel.BI.Moteur.Interface;
using MyBuilder.RUI.VueModele.History.Ribbon;
using MyBuilder.RUI.VueModele.Options;
using MyBuilder.RUI.VueModele.Fenetres.Filtre;
using MyFile.Data.Cryptage;
using MyBuilder.RPC.Client.Lancement;
using MyBuilder.BI.Lancement;
using MyBuilder.BI.MyPreference.MyEnum;
using System.Windows.Threading;
using MyBuilder.BI.BI.Data;
using System.Xml.Serialization;
using MyBuilder.BI.Traducteur;
using MyTableur.FW.FW;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyOffice.FW.Outil;
using MyKernel.RUI.Vue.Tresor;
using MyKernel.BI.PageMessage;
using MyKernel.RPC.Client.PageMessage;
using MyKernel.BI.PageMessage.Classe;
using MyKernel.BI.ServicesAccessibles;
using MyKernel.BI.ServicesAccessibles.MyEnum;
using MyBuilder.Engine.Moteur.Planificateur;
using AutorisationLicence.RPC.Client;
using MyKernel.BI.MyPreference.Ribbon;
using MyBuilder.RUI.VueModele.Photo;
using GalroVik.FW.Helper;
using MyBuilder.RPC.Client.Migration;
using MyKernel.RUI.VueModele.Dialogue;
using MyKernel.BI.Securite.Interface;
using MyKernel.RUI.Plugin.MyGrid;
using MyBuilder.Engine.Interface.DriverBase;
using MyBuilder.RUI.Security.ViewModel;
using MyKernel.RUI.Security.ViewModel;
using MyKernel.RUI.EcranDemarrer;
using MyKernel.RUI.EcranDemarrer.ViewModel;
using MyKernel.RUI.Vue.Fenetres.Autorisations;
using MyKernel.RUI.Vue.Helper;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon.Primitives;
using System.Windows.Controls.Ribbon;
using MyBuilder.Engine.Moteur.Evaluateur;

using MyBuilder.RUI.VueModele.LicenceAbonnementView.Parametrage;
using MyBuilder.RUI.VueModele.LicenceAbonnementView;

using MyBuilder.RPC.Client.Media;
using GalroVik.FW.Interface.DonneeApplicationGalroVik;
using Newtonsoft.Json;


using MyBuilder.RUI.VueModele.Fenetres.Rappel;
namespace MyBuilder.RUI.VueModele

{
    /// <summary>
    /// Vue modele du contexte de l'application, toujours bindé au XAML.
    /// Elle recoit et envoie des commandes, et peut les bloquer selon l'état de l'application et de l'entité.
    /// </summary>

    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IIdentifiable, IFiltreGestionOwnerLight,
        IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable, IConteneurDraggable<ChampReportVM>,
        IConteneurDroppable<IChampBaseComplementVM>, IConteneurDroppable, ISelectionAnnulable
    {
        /// <summary>
        /// Prepare les requetes necessaires au calcul du total.
        /// </summary>
        /// <param name="report">report a executer</param>
        /// <param name="total">total a calculer</param>
        private MyException.FW.Classe.RetourAvecErreur<IReadOnlyCollection<PreparationRequete>> PreparerRequetes(
            ReportExecutableBase report, IReadOnlyTotal total,
            Modele modele, IFiltreGroupeExecution filtreGroupeExecution, IFiltreGroupeExecution filtreGroupeExecutionAvecGroupeParamFiltre,
            ConnexionBaseDeDonnee connexion, bool requeteAideFormule)
        {
            // Recupere les champs.
            var champFinal = report.ChampIndicateurs.GetActifs().ToList();
            // The total's general aggregation is applied to the active indicator fields before any
            // report field is mapped to an execution formula below.
            AppliquerAgregation(champFinal, total.AgregationGenerale);
            // Mappe en formule execution.
            var firstSelect = (from c in report.GetChampsReport(true, true, true) select FabriqueFormuleExecution.CreerChampFormuleExecutionBI(c)).ToList();
            // Only the formulas that IsFormuleExecutionAPreparer accepts are prepared, and the
            // same list is restored after the queries are built. The preparation therefore only
            // holds while PreparationDesRequetes runs.
            var formulesAPreparer = firstSelect.Where(IsFormuleExecutionAPreparer).ToList();
            // Preparation must happen before SelectionnerRequetes and PreparationDesRequetes read
            // firstSelect, because both receive that same list of formulas.
            formulesAPreparer.ForEach(PreparerFormuleExecution);

            // Recupere les préparation de requetes des bases.
            var preparations = PreparateurMultiRequete.PreparationDesRequetes(

                // Sélectionne les requetes a utiliser.
				SelecteurRequete.SelectionnerRequetes(modele.Requetes, modele.LiensVirtuels, firstSelect, filtreGroupeExecution),

				modele, firstSelect, filtreGroupeExecution, filtreGroupeExecutionAvecGroupeParamFiltre,
							requeteAideFormule, connexion, connexion.BaseDeDonnees.First(),
							false, EnumTypeExecution.Total);

            // Restoring happens after the query preparations are obtained, so the prepared form is
            // what the query builder saw. The result is returned unchanged.
            formulesAPreparer.ForEach(RestaurerFormuleExecution);
            return preparations;
        }
        /// <summary>
        /// Change l'agregation en cascade sur les champs.
        /// </summary>
        /// <param name="champs"></param>
        /// <param name="agregationGenerale"></param>
        private void AppliquerAgregation(IEnumerable<Champ> champs, EnumAgregation agregationGenerale)
        {
            // When the general aggregation is not Personnalisee, every field gets it directly.
            // Otherwise each field takes the aggregation of the first indicator of the bound
            // report whose aggregation is not Personnalisee. First throws
            // InvalidOperationException if no such indicator exists. Example: general Somme gives
            // every field Somme; general Personnalisee with indicators [Personnalisee, Moyenne]
            // gives every field Moyenne.
            foreach (Champ champ in champs)
            {
                // Si generale on prend le premier element avec un agregataion definni.
                champ.Agregation =
                    agregationGenerale != EnumAgregation.Personnalisee ?
                    agregationGenerale :
                    ((Champ)ObjetBinded.ChampIndicateurs.First(c => c.Agregation != EnumAgregation.Personnalisee)).Agregation;
            }
        }

        /// <summary>
        /// Commande permettant de creer un <see cref="ChampCalculedVM"/>.
        /// </summary>
        public ICommand AjouterChampModeleCommand
        {
            get
            {
                // The command is created on first read and cached in the field, so the view always
                // binds to the same instance. It can run only while IsReportNotFinal allows it.
                if (this.ajouterChampModeleCommand == null)
                {
                    this.ajouterChampModeleCommand = new DelegateCommand(this.AjouterChampCalcule, this.IsReportNotFinal);
                }

                return this.ajouterChampModeleCommand;
            }
        }

        /// <summary>
        /// Builds a new standard text calculated field on the selected complement model, then opens
        /// the formula editor on it. ValiderChampCalcule is passed to the editor as its callback,
        /// and the last editor argument is true here, while editing an existing formula passes
        /// false.
        /// </summary>
        private void AjouterChampCalcule()
        {
            // Création du champ.
            ChampCalculed champ = new ChampCalculed(this.SelectedComplementModeleVM.ObjetBinded)
            {
                Type = EnumChamp.Standard,
                Qualification = EnumQualification.Texte,
                Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.Personnalisé),
                Nom = NomHelper.NouveauNom(this.SelectedComplementModeleVM.ObjetBinded.GetChampsDestinationEtCalculed(), Traduction.rs_Champ, false, false, 1),
                Calcul = EnumCalcul.Colonne
            };

            // Setter l'identifiant.
            GenerateurIdentifiant.GenererEtModifierId((IGenerateurIdentifiant<IChampBase>)this.SelectedComplementModeleVM.ObjetBinded, champ, true, champ.Nom, true);

            // Création du viewmodele
            ChampCalculedVM champVM = new ChampCalculedVM(champ, this.SelectedComplementModeleVM, this.SelecteurChampDestination)
            {
                Langue = ((ManagerProjetClient)this.GetManagerProjetBuilder()).GetLangueEffectivePourFormule()
            };

            // The destination selection is cleared before the editor opens, so no previously
            // selected field stays selected during the creation.
            this.SelecteurChampDestination.Deselectionner(true);

            // The editor receives the bound report's model, the undo manager, the complement model
            // and the report's source, with an empty spreadsheet element set.
            var vueModeleChampEdition = new CalculatedFieldEditorDC(this.ValiderChampCalcule, champVM, false, (Modele)this.ObjetBinded.Modele, this.UndoRedoManager, this.SelectedComplementModeleVM, this.GetManagerProjetBuilder(),
                                                                             this.ObjetBinded.Source.GetSource(), ElementsTableur.Vide, true);
            // The window is shown through WindowManager with the editor view model as its context.
            WindowManager.ShowWindow(new FormChampCalculed(vueModeleChampEdition), vueModeleChampEdition, true, true);
        }


        /// <summary>
        /// Commande permettant de modifier les propriétés d'un <see cref="ChampCalculedVM"/>.
        /// </summary>
        public ICommand ModifierProprietesChampCalculedCommand
        {
            get
            {
                // The command is created once and cached. It can run only when
                // PeutModifierChampCalcule returns true.
                if (this.commandeDeplacementChamp == null)
                {
                    this.commandeDeplacementChamp = new DelegateCommand(this.ModifierProprietesChampCalcule, this.PeutModifierChampCalcule);
                }

                return this.commandeDeplacementChamp;
            }
        }

        private void ModifierProprietesChampCalcule()
        {
            // SelectedItems.First() and the cast to ChampComplementVM throw if the selection is
            // empty or of another type. When invoked through the command, PeutModifierChampCalcule
            // has already required the first selected item to be a ChampComplementVM that belongs
            // to the calculated fields. The calculated field view model is then found by the
            // selected item's Identifiant.
            ChampCalculedVM champ = this.SelectedComplementModeleVM.ChampsCalculed.GetByIdentifiant(((ChampComplementVM)(object)this.SelecteurChampDestination.SelectedItems.First()).Identifiant);
            // An identifier with no matching calculated field opens nothing.
            if (champ != null)
            {
                // The properties window gets the field view model, its bound field, this report
                // view model, the undo manager, the builder's spreadsheet elements and
                // EnumerateLignes.
                ChampPropertiesVM vueModeleProprieteChampEdition = new ChampPropertiesVM(champ, champ.ObjetBinded, this, this.UndoRedoManager, this.BuilderDC.ElementsTableur, this.EnumerateLignes);
                WindowManager.ShowWindow(new FieldPropertiesWindow(vueModeleProprieteChampEdition), vueModeleProprieteChampEdition, true, true);
            }
        }

        /// <summary>
        /// Commande permettant de modifier la formule d'un <see cref="ChampCalculedVM"/>.
        /// </summary>
        public ICommand ModifierFormuleChampCalculedCommand
        {
            get
            {
                // Editing a formula is allowed under the same condition as editing properties:
                // PeutModifierChampCalcule.
                if (this.commandeDuplicationChamp == null)
                {
                    this.commandeDuplicationChamp = new DelegateCommand(this.ModifierFormuleChampCalcule, this.PeutModifierChampCalcule);
                }

                return this.commandeDuplicationChamp;
            }
        }
       
        #region Bool

        /// <summary>
        /// Returns true only when the report has a source, a complement model is selected, and the
        /// first selected destination item is a ChampComplementVM found in the tree of calculated
        /// fields. An empty selection gives false.
        /// </summary>
        private bool PeutModifierChampCalcule()
        {
            // Si le report est chargé et le modèle également
            if (this.ObjetBinded.Source != null && this.SelectedComplementModeleVM != null)
            {
                // Si le champs selectionné est bien un champ calculé
                if (this.SelecteurChampDestination.SelectedItems.FirstOrDefault() is ChampComplementVM champ && this.SelectedComplementModeleVM.ChampsCalculed.EnumererArbreChamp().Contains(champ))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Looks for the calculated field that matches the current destination selection through
        /// IsDestinationChampIdentical. If none matches, nothing is opened.
        /// </summary>
        private void ModifierFormuleChampCalcule()
        {
            ChampCalculedVM champ = this.SelectedComplementModeleVM.ChampsCalculed.FirstOrDefault(this.IsDestinationChampIdentical);
            if (champ == null)
                return;

            // Same editor as for creation, with the existing field and a final argument of false.
            CalculatedFieldEditorDC vueModeleChampEdition = new CalculatedFieldEditorDC(this.ValiderChampCalcule, champ, false, (Modele)this.ObjetBinded.Modele, this.UndoRedoManager, this.SelectedComplementModeleVM, this.GetManagerProjetBuilder(),
                                                                                          this.ObjetBinded.Source.GetSource(), ElementsTableur.Vide, false);
            WindowManager.ShowWindow(new FormChampCalculed(vueModeleChampEdition), vueModeleChampEdition, true, true);
        }


        /// <summary>
        /// Commande permettant de formater un <see cref="ChampReportVM"/>.
        /// </summary>
        public ICommand FormatChampCommand
        {
            get
            {
                if (this.commandeAjoutFiltre == null)
                {
                    // Typed command: the report field to format is the command parameter, and
                    // CanFormatChamp decides whether it can run.
                    this.commandeAjoutFiltre = new DelegateCommand<ChampReportVM>(this.FormaterChamp, this.CanFormatChamp, false);
                }

                return this.commandeAjoutFiltre;
            }
        }

        /// <summary>
        /// Opens the format editor for one report field. Its default format depends on the field's
        /// function, and its own format is the field's custom format.
        /// </summary>
        private void FormaterChamp(ChampReportVM champVM)
        {
            FusionneurFormat fusionneur = new FusionneurFormat();
            // The bound report must be a ReportBuilder, otherwise the cast throws
            // InvalidCastException.
            ReportBuilder report = (ReportBuilder)ObjetBinded;
            // On récupère le format défault de la fonction du champ report.
            IReadOnlyFormat formatDefault;
            // Function to disposition: Normal uses Normal, Global uses ColonneTotal, Cumul uses
            // ColonneSousTotal, and any other function uses Global. Example: a Cumul field gets
            // the default format of the sub-total column.
            if (champVM.Fonction == EnumFonction.Normal)
            {
                formatDefault = FormatHelper.GetFormat(report, EnumDisposition.Normal, true, fusionneur, ObjetBinded.TypeReport);
            }
            else if (champVM.Fonction == EnumFonction.Global)
            {
                formatDefault = FormatHelper.GetFormat(report, EnumDisposition.ColonneTotal, true, fusionneur, ObjetBinded.TypeReport);
            }
            else if (champVM.Fonction == EnumFonction.Cumul)
            {
                formatDefault = FormatHelper.GetFormat(report, EnumDisposition.ColonneSousTotal, true, fusionneur, ObjetBinded.TypeReport);
            }
            else
            {
                formatDefault = FormatHelper.GetFormat(report, EnumDisposition.Global, true, fusionneur, ObjetBinded.TypeReport);
            }

            // The as cast leaves format null when the field's custom format is not a Format
            // instance, and that null goes to the podium view model unchanged.
            Format format = champVM.ObjetBinded.FormatPersonnalised as Format;
            // The window title is the translated pattern filled with the field's name.
            string titre = string.Format(Traduction.rs_PersonnalisationAffichageChampX, champVM.Nom);
            PodiumFormatViewModel formatVM = new PodiumFormatViewModel(format, formatDefault, titre);

            // The editor also receives whether the bound field is aggregated, along with the field
            // view model itself.
            FormatEditorVM vueModele = new FormatEditorVM(formatVM, champVM.ObjetBinded.IsAgrege, champVM);

            // Demande à ce que la fenetre soit affichée en modal.
            if (WindowManager.ShowWindow(new ReportSettingsWindow(vueModele), vueModele, true, true) )
            {
                // The undo action is recorded and applied only when ShowWindow returns true.
                // Otherwise the format is not recorded.
                this.UndoRedoManager.AjouterEtDo(vueModele.GetUdo());
            }
        }

        /// <summary>
        /// Commande permettant de renommer un <see cref="ChampReportVM"/>.
        /// </summary>
        public ICommand RenommerChampCommand
        {
            get
            {
                if (this.commandeSuppressionFiltre == null)
                {
                    // Renaming a report field is a typed command whose parameter is the field.
                    // PeutRenommerChamp decides whether it can run.
                    this.commandeSuppressionFiltre = new DelegateCommand<ChampReportVM>(this.EditerNomChamp, this.PeutRenommerChamp, false);
                }

                return this.commandeSuppressionFiltre;
            }
        }

        private bool PeutRenommerChamp(ChampReportVM champVM)
        {
            // A null parameter or a threshold-value field (IsSeuilValeur) cannot be renamed.
            return champVM != null && !champVM.IsSeuilValeur;
        }


        private void EditerNomChamp(ChampReportVM champVM)
        {
            // Only switches the field into edit mode. No name is changed by this method.
            champVM.IsInEdition = true;
        }


        /// <summary>
        /// Commande permettant de renommer un <see cref="ChampCalculedVM"/>.
        /// </summary>
        public ICommand RenommerChampCalculedCommand
        {
            get
            {
                if (this.commandeAjoutTri == null)
                {
                    // Renaming calculated fields uses PeutRenommerChampCalcule, which accepts two
                    // kinds of selected item.
                    this.commandeAjoutTri = new DelegateCommand(this.RenommerChampCalcule, this.PeutRenommerChampCalcule);
                }

                return this.commandeAjoutTri;
            }
        }

        /// <summary>
        /// Returns true when the report has a source, a complement model is selected, and the first
        /// selected item is either a ChampBaseComplementBaseVM found in the calculated field tree
        /// or a ChampCalculedReportComplementVM found in ChampsCalculedReport. Any other item, or
        /// an empty selection, gives false.
        /// </summary>
        private bool PeutRenommerChampCalcule()
        {
            // Si le report est chargé et le modèle également
            if (this.ObjetBinded.Source != null && this.SelectedComplementModeleVM != null)
            {
                // Only the first selected item is examined, and FirstOrDefault gives null on an
                // empty selection, which matches neither type test.
                ISelectable selectableChamp = this.SelecteurChampDestination.SelectedItems.FirstOrDefault();

                // Si le champ selectionné est bien un champ calculé
                if (selectableChamp is ChampBaseComplementBaseVM champ)
                {
                    if (this.SelectedComplementModeleVM.ChampsCalculed.EnumererArbreChamp().Contains(champ))
                    {
                        return true;
                    }
                }
                else if (selectableChamp is ChampCalculedReportComplementVM champReport)
                {
                    if (this.SelectedComplementModeleVM.ChampsCalculedReport.Contains(champReport))
                    {
                        return true;
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Uses the same two type tests as PeutRenommerChampCalcule and sets IsInEdition on
        /// whichever matches. A selection of any other type does nothing.
        /// </summary>
        private void RenommerChampCalcule()
        {
            ISelectable selectableChamp = this.SelecteurChampDestination.SelectedItems.FirstOrDefault();

            // Si le champ selectionné est bien un champ calculé
            if (selectableChamp is ChampBaseComplementBaseVM champ)
            {
                champ.IsInEdition = true;
            }
            else if (selectableChamp is ChampCalculedReportComplementVM champReport)
            {
                champReport.IsInEdition = true;
            }
        }



        /// <summary>
        /// Commande permettant de supprimer un <see cref="ChampCalculedVM"/>.
        /// </summary>
        public ICommand SupprimerChampCalculedCommand
        {
            get
            {
                if (this.commandeSuppressionTri == null)
                {
                    // Deletion is enabled under the same condition as renaming:
                    // PeutRenommerChampCalcule.
                    this.commandeSuppressionTri = new DelegateCommand(this.SupprimerChampCalcule, this.PeutRenommerChampCalcule);
                }

                return this.commandeSuppressionTri;
            }
        }

        /// <summary>
        /// Deletes the first selected calculated field after a Yes/No confirmation. The deletion
        /// goes through an undo action wrapped in ComplementUndoRedo, so it can be undone. A
        /// ChampCalculedVM is removed with SupprimerChampCalculed, and a
        /// ChampCalculedReportComplementVM with GestionChampCalculeARemplir. An item of any other
        /// type does nothing. SelectedItems.First() throws on an empty selection.
        /// </summary>
        private void SupprimerChampCalcule()
        {
            // On récupère le premier champ calcule selectionné
            if (this.SelecteurChampDestination.SelectedItems.First() is ChampCalculedVM champSelectionne)
            {
                // On affiche un message pour prévenir de la suppression
                if (GalroVik.FW.Classe.Prompt.ShowMessage(string.Format(Traduction.rs_VoulezVousSupprimerLeChamp, champSelectionne.Nom),
                                 EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNo, Traduction.rs_Supprimer) != EnumDialogResult.Yes)
                {
                    // Any answer other than Yes leaves the field untouched and records no undo
                    // action.
                    return;
                }

                // On crée un undo redo pour pouvoir annuler la suppression
                var udr = new SupprimerChampCalculed(champSelectionne, this.SelectedComplementModeleVM);
                // The wrapper gets the complement model, the project manager and the report's
                // source along with the deletion action.
                ComplementUndoRedo udo = new ComplementUndoRedo(udr, this.SelectedComplementModeleVM, this.GetManagerProjetBuilder(), this.ObjetBinded.Source.GetSource());

                // AjouterEtDo receives the wrapped deletion, the same way as the other undoable
                // edits here.
                this.UndoRedoManager.AjouterEtDo(udo);
            }
            else if (this.SelecteurChampDestination.SelectedItems.First() is ChampCalculedReportComplementVM champReportSelectionne)
            {
                // On affiche un message pour prévenir de la suppression
                if (GalroVik.FW.Classe.Prompt.ShowMessage(string.Format(Traduction.rs_VoulezVousSupprimerLeChamp, champReportSelectionne.Nom),
                                 EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNo, Traduction.rs_Supprimer) != EnumDialogResult.Yes)
                {
                    // Same confirmation as for a model calculated field, shown with this field's
                    // name.
                    return;
                }

                // On crée un undo redo pour pouvoir annuler la suppression
                var udr = new GestionChampCalculeARemplir(champReportSelectionne, this.SelectedComplementModeleVM);
                // Built like the model field branch, only the inner action differs.
                ComplementUndoRedo udo = new ComplementUndoRedo(udr, this.SelectedComplementModeleVM, this.GetManagerProjetBuilder(), this.ObjetBinded.Source.GetSource());
                this.UndoRedoManager.AjouterEtDo(udo);
            }

        }

        /// <summary>
        /// Indique si la valeur par défaut est renseignée.
        /// </summary>
        public bool HasValeurParDefaut
        {
            // True when the default value's source text is neither null nor empty.
            get => !string.IsNullOrEmpty(this.LireValeurParDefaut());
            set
            {
                // Setting true writes the translated "all" text as the default value, and false
                // writes an empty string. Both writes go through ValeurParDefautUndoRedo, so each
                // toggle is one undoable action.
                if (value)
                {
                    this.ValeurParDefautUndoRedo = Traduction.rs_Tout;
                }
                else
                {
                    this.ValeurParDefautUndoRedo = string.Empty;
                }
                // Raised after the undoable write so bindings on that key re-read.
                this.OnPropertyChanged(ReportVM.cleCommandeTitre);
            }
        }

        /// <summary>
        /// Permet d'obtenir la valeur par défaut
        /// </summary>
        /// <returns></returns>
        private string LireValeurParDefaut() => this.ObjetBinded.ProprieteListe.ValeurParDefaut.TexteOrigine;

        /// <summary>
        /// Permet de mettre à jour la valeur par défaut.
        /// </summary>
        /// <param name="value"></param>
        private void DefinirValeurParDefaut(string value)
        {
            // Writes the text for the default language only.
            this.ObjetBinded.ProprieteListe.ValeurParDefaut.SetTexte(value, EnumLangue.Defaut, null);
            this.OnPropertyChanged(ReportVM.cleCommandeLibelle);
        }

        /// <summary>
        /// Modifie la valeur par défaut en passant par l'UDO.
        /// </summary>
        public string ValeurParDefautUndoRedo
        {
            get => this.LireValeurParDefaut();
            set
            {
                // Captures the current default value as the old value when the action is built,
                // with ApplyReportText as the applier. Undo restores exactly the text that was
                // there before this assignment.
                ChangerPropriete<ReportVM, string> udo = new ChangerPropriete<ReportVM, string>(this, this.ApplyReportText, this.LireValeurParDefaut(), value,
                                                                                                Traduction.rs_ModificationProprieteAffichage, true);
                this.UndoRedoManager.AjouterEtDo(udo);
            }
        }

        private int LireNbValeursSelectionnable()
        {
            // Reads the number of selectable values straight from the report's list properties,
            // with no undo.
            return this.ObjetBinded.ProprieteListe.NbValeursSelectionnable;
        }

        private void DefinirNbValeursSelectionnable(int value)
        {
            // Sets the count, then raises changes for two keys so bindings depending on them
            // refresh.
            this.ObjetBinded.ProprieteListe.NbValeursSelectionnable = value;
            this.OnPropertyChanged(ReportVM.cleCommandeAide);

            this.OnPropertyChanged(ReportVM.cleFormuleAide);
        }

        /// <summary>
        /// Permet de changer le nombre de valeurs selectionnable via l'udo
        /// </summary>
        public int NbValeursSelectionnableUndoRedo
        {
            get => this.LireNbValeursSelectionnable();
            set
            {
                // The count change is applied through ApplyReportInt, with the current count
                // captured as the old value.
                ChangerPropriete<ReportVM, int> udo = new ChangerPropriete<ReportVM, int>(this, this.ApplyReportInt, this.LireNbValeursSelectionnable(), value,
                                                                                          Traduction.rs_ModificationProprieteAffichage, false);

                // A positive count also turns off the "show all value" flag as a sub-action of the
                // same undo step. Example: setting 3 records the count change plus the flag change
                // to false, and one undo reverts both. Setting 0 records only the count change.
                if (value > 0)
                {
                    // The sub-action's old value is whatever GetAfficherValeurTout returns at this
                    // moment, and it is applied through ApplyReportFlagC.
                    ChangerPropriete<ReportVM, bool> subUdo = new ChangerPropriete<ReportVM, bool>(this, ApplyReportFlagC, this.GetAfficherValeurTout(), false,
                                                                                                   string.Empty, false);

                    // The sub-action is attached before AjouterEtDo is called, so both changes are
                    // applied and recorded together.
                    udo.AddSousAction(subUdo);
                }

                this.UndoRedoManager.AjouterEtDo(udo);
            }
        }

        private bool LireRafraichirAutoInvite()
        {
            // Reads the automatic refresh flag directly from the report's list properties.
            return this.ObjetBinded.ProprieteListe.IsRafraichirAutoInvite;
        }

        private void DefinirRafraichirAutoInvite(bool value)
        {
            // Raises a change for cleCommandeIcone after the write.
            this.ObjetBinded.ProprieteListe.IsRafraichirAutoInvite = value;
            this.OnPropertyChanged(ReportVM.cleCommandeIcone);
        }

        /// <summary>
        /// Permet de changer le rafraichissemnt auto invite via l'udo
        /// </summary>
        public bool IsRafraichirAutoInviteUndoRedo
        {
            get => this.LireRafraichirAutoInvite();
            set
            {
                // Records the flag change with the current value as the old value, applied through
                // ApplyReportFlagD.
                ChangerPropriete<ReportVM, bool> udo = new ChangerPropriete<ReportVM, bool>(this, ApplyReportFlagD, this.LireRafraichirAutoInvite(), value,
                                                                                            Traduction.rs_ModificationProprieteAffichage, false);

                this.UndoRedoManager.AjouterEtDo(udo);
            }
        }


        /// <summary>
        /// Ensemble des commandes liées à l'onglet champ calculé.
        /// </summary>
        public ComplementModeleVM SelectedComplementModeleVM
        {
            get
            {
                return this.complementModele;
            }

            internal set
            {
                // Assigning the same instance does nothing: no notification and no rule
                // verification.
                if (this.complementModele != value)
                {
                    this.complementModele = value;
                    this.OnPropertyChanged(ReportVM.cleComplementTitre);

                    // The report's model follows the selected complement. A null complement sets
                    // the model to null.
                    this.ObjetBinded.Modele = value?.ObjetBinded.Modele;

                    // The report rules are verified after the model is replaced, so they are
                    // checked against the new model.
                    this.GetReportRules().Verifier();

                    // Only a non-null complement has its calculated fields re-checked.
                    if (this.complementModele != null)
                    {
                        foreach (ChampCalculedVM champ in this.complementModele.ChampsCalculed)
                        {
                            // Each calculated field re-evaluates its rules and then its warnings
                            // against the newly selected model.
                            champ.Regles.ForEach(r => r.Verifier());
                            champ.Avertissements.ForEach(a => a.Verifier());
                        }
                    }

                    // Listeners on the calculated fields are notified last, after all
                    // verifications have run.
                    this.OnPropertyChanged(ReportVM.champsCalculedPropertyName);
                }
            }
        }

        /// <summary>
        /// Indique si le bouton retour à l'accueil est visible.
        /// </summary>
        public bool IsBoutonRetourAccueilVisible => this.GetPreferenceBuilder().ModelesRecents.Any();

        /// <summary>
        /// Obtient la source selectionnee dans le builder.
        /// </summary>
        public bool HasSourceMySystem => this.SelectedSourceProjetBuilder != null;

        /// <summary>
        /// Obtient le nom d'utilisateur loggé.
        /// </summary>
        public string NomUtilisateurLogged => this.ObjetBinded.Source?.GetUtilisateurLogged()?.GetNomAffichedModulable(false, true);

        /// <summary>
        /// Indique si les tcd sont visibles.
        /// </summary>
        public bool CanHasTCD => !this.ProprieteGraphique.IsActiverGraphique && (this.IsTableauCroised || this.IsListing);

        /// <summary>
        /// Raises cleComplementOperateur so bindings depending on the chart properties re-read.
        /// </summary>
        internal void NotifierProprieteGraphique()
        {
            // The notification key stays cleComplementOperateur even though the method is about
            // chart properties.
            this.OnPropertyChanged(ReportVM.cleComplementOperateur);
        }


        /// <summary>
        /// Indique si les graphique sont visibles.
        /// </summary>
        public bool CanHasGraphique => 
            !this.IsSousReport && 
            !this.ProprieteGenerale.GetIsTcd() && 
            (this.SelectedTypeReportVM == EnumTypeReportVM.TableauCroise || this.SelectedTypeReportVM == EnumTypeReportVM.Waterfall);

        /// <summary>
        /// CanHasGraphique is computed on every read, so callers must raise this notification after
        /// changing sub-report state, pivot mode or report type.
        /// </summary>
        internal void NotifierCanHasGraphique()
        {
            // The key is canHasGraphiquePropertyName.
            this.OnPropertyChanged(ReportVM.canHasGraphiquePropertyName);
        }

        /// <summary>
        /// Indique si les jauges sont visibles.
        /// </summary>
        public bool CanHasGauge => !this.IsSousReport && !this.ProprieteGenerale.GetIsTcd() && this.SelectedTypeReportVM == EnumTypeReportVM.Cellule;

        /// <summary>
        /// Same pattern for CanHasGauge, which depends on sub-report state, pivot mode and the
        /// Cellule report type.
        /// </summary>
        internal void NotifierCanHasGauge()
        {
            // The key is canHasGaugePropertyName.
            this.OnPropertyChanged(ReportVM.canHasGaugePropertyName);
        }
    }
}
