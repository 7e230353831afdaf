/*
 * Handles the report view model's side of changing the data source, adding and moving fields
 * through undoable actions, and drag-and-drop of complement fields. ValidateAndLoadSource
 * reconnects a builder-project source and finds the folder and model again by name.
 * ConfirmKeepReportSettings can set IsUndoSuspended and store a clone of the current model in
 * ModeleSource; ApplyPendingModeleSource later applies that clone and clears both. The two
 * selection handlers share the isSelectionChanging flag, so selection changes made inside one
 * handler do not re-enter either handler. Field additions and moves are returned to the caller as
 * UndoRedoBase objects, while favourite reordering is run at once through
 * UndoRedoManager.AjouterEtDo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele.Interface;
using MyInternalExceptionManager.FW.Class;
using MyBuilder.Engine.Client.ServiceManager.RUI.MyBuilder;
using MyBuilder.Engine.DiffManager.Models;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Service.Interface;
using MyBuilder.BI.Helper;
using MyBuilder.BI.BI;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.BI.MyPreference.Interface;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using System.Windows;
using MyBuilder.RUI.VueModele.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.MyEnum;
using MyInternalExceptionManager.FW.Service;
using MyBuilder.RUI.VueModele.Ribbon;
using MyCore.FW.Helper;
using MyBuilder.RUI.VueModele.MyProperties;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Localisation.Service;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.MyPreference.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Service.Traitement;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Commun;
using GalroVik.FW.Classe;
using MyTranslation.FW;
using MyKernel.RUI.Vue.DragAndDropManager;
using System.Windows.Input;
using MyKernel.RUI.Vue.DragAndDrop;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using ICommand = System.Windows.Input.ICommand;

namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDroppable<IChampBaseComplementVM>, IConteneurDraggable<ChampReportVM>, ISelectionAnnulable
    {
        /// <summary>
        /// Passes the identifier of the bound report straight through.
        /// </summary>
        public string Identifiant => ObjetBinded.Identifiant;
        /// <summary>
        /// Raises the change notification on every set, even when the new value equals the stored
        /// one.
        /// </summary>
        public bool IsInEdition
        {
            get { return isEditionNomActive; }
            set
            {
                isEditionNomActive = value;
                OnPropertyChanged(IsInEditionPropertyName);
            }
        }

        /// <summary>
        /// Holds the name typed during a rename and notifies on every set, with no check that the
        /// value changed.
        /// </summary>
        public string NomEnCoursRenommage
        {
            get { return renommageNom; }
            set
            {
                renommageNom = value;
                OnPropertyChanged(NomEnCoursRenommagePropertyName);
            }
        }

        #region Gestion du changement de source de donnée sur le modèle

        /// <summary>
        /// Returns true unless a reconnection step fails or is abandoned. It only does work when
        /// the selected source is a SourceProjetBuilder whose server connection is not yet
        /// initialised; any other source, or one that is already connected, returns true at once.
        /// </summary>
        private bool ValidateAndLoadSource()
        {
            SourceProjetBuilderVM sourceVm = SelectedSourceProjetBuilder;
            if (sourceVm is {ObjetBinded: SourceProjetBuilder source})
            {
                if (!source.PersistanceProjet.IsConnexionServeurInitialised())
                {
                    // The names are captured before reloading because afterwards the folder and
                    // model are looked up again by name, both in the reloaded project and in the
                    // source view model.
                    string nomSelectedDossierRename = SelectedDossierPublied.Nom;
                    string nomSelectedModeleRename = SelectedModelePubliedVM.Nom;

                    // Loads the source; on failure the errors are shown to the user and the whole
                    // operation returns false.
                    RetourAvecListErreur retour = GetManagerProjetBuilder().ChargerSource(source, true);
                    if (!retour.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retour);
                        return false;
                    }
                    // The rights check only runs when a user is logged; with no logged user it is
                    // skipped.
                    if (source.UtilisateurLogged != null && !source.GetProjet().GestionUtilisateurs.CanUtilisateurUtiliserProduitOption(this.BuilderDC.ManagerConfigurationVM.GetProduitsOptions(), source.UtilisateurLogged)) //Si l'utilisateur Logger n'as pas les droits on affiche un message et on sort de la méthode.
                    {
                        Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, string.Format(Traduction.rs_LUtilisateurXNaPasLesDroitsCreationRapport, source.UtilisateurLogged.NomUtilisateur), string.Empty));
                        return false;
                    }
                    // Only an Abandon result stops here; any other authentication result
                    // continues. The callback always hands back the same source view model.
                    if (ProcessusAuthentification.ProcederAuthentification(source, GetManagerProjetBuilder(), true, (client, projet) => sourceVm, false, null, Traduction.rs_ServerRedemarrerVVReconnecter).Resultat == EnumRetour.Abandon)
                    {
                        return false;
                    }

                    // Resolves the model in the reloaded project by the names captured earlier,
                    // then loads the model together with its connection.
                    Modele modeleLoad = source.PersistanceProjet.Projet.DossierPublies.GetByNomOrDefault(nomSelectedDossierRename).Modeles.GetByNomOrDefault(nomSelectedModeleRename);
                    IRetourAvecErreur retourModele = source.ChargerModeleEtConnexion(modeleLoad);
                    if (!retourModele.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retourModele);
                        return false;
                    }

                    // Reselects the source and then the folder by name. If no folder matches and
                    // SelectedDossierPublied is null afterwards, the model step is skipped and the
                    // method still returns true.
                    SelectionnerSource(sourceVm);

                    SelectDossierPublied(sourceVm.Dossiers.FirstOrDefault(o => o.Nom == nomSelectedDossierRename));
                    if (SelectedDossierPublied != null)
                    {
                        ModelePubliedVM nouveauModeleVm = SelectedDossierPublied.ModelesAutorised.FirstOrDefault(o => o.Nom == nomSelectedModeleRename);
                        // Returns false when the model found by name is not a valid selection, or
                        // when selecting it leaves no selected model; otherwise the report is
                        // displayed again.
                        if (IsSelectionModeleValide(nouveauModeleVm))
                        {
                            SelectModelePublied(nouveauModeleVm);
                            if (SelectedModelePubliedVM == null)
                                return false;
                            BuilderDC.AfficherReport(this.ObjetBinded);
                        }
                        else
                            return false;
                    }
                }
            }
            return true;
        }

        #region Request close

        /// <summary>
        /// When the flag is clear, clears the selection in both the WHERE and HAVING filter
        /// builders unless isFiltreDeselectionSuspended is set. The flag is set around this work so
        /// any selection events that the deselection raises return immediately.
        /// </summary>
        private void OnChampSourceSelectionChanged(object sender, SelectionEventArgs e)
        {

            //Attention, cette fonction ne doit à aucun cas modifier FromVueChamp de la collection ListeIndicateurs, cette collection se synchronise mais ne doit pas ce métatrier
            if (!isSelectionChanging)
            {
                isSelectionChanging = true;
                if (!isFiltreDeselectionSuspended)
                {
                    FiltreWhereBuilder.DeselectionnerFiltre();
                    FiltreHavingBuilder.DeselectionnerFiltre();
                }

                isSelectionChanging = false;
            }
        }

        /// <summary>
        /// Does its selection work only when a report field is actually selected. The sparkline
        /// notification and the rule check further down run even when the selection has become
        /// empty.
        /// </summary>
        private void OnChampReportSelectionChanged(object sender, SelectionEventArgs e)
        {
            //Attention, cette fonction ne doit à aucun cas modifier FromVueChamp de la collection ListeIndicateurs, cette collection se synchronise mais ne doit pas ce métatrier
            if (!isSelectionChanging)
            {
                isSelectionChanging = true;
                if (SelecteurChampReport.SelectedItem != null)
                {
                    if (!isFiltreDeselectionSuspended)
                    {
                        FiltreWhereBuilder.DeselectionnerFiltre();
                        FiltreHavingBuilder.DeselectionnerFiltre();
                    }

                    // Clears the destination selector, then moves the source selector to the
                    // selected field's source, if it has one. These calls run while
                    // isSelectionChanging is true, so any selection events they raise on these
                    // handlers are ignored.
                    SelecteurChampDestination.Deselectionner(true);
                    if (SelecteurChampReport.SelectedItem?.ObjetBinded.ChampSource != null)
                        RefreshSelecteur(SelecteurChampReport.SelectedItem.ObjetBinded.ChampSource.Identifiant, false);
                }

                // Runs on every handled change, whether or not a field is selected.
                this.TableauCroiseVM.NotifySparklineChanged();
                GetReportDossierRules().Verifier();

                isSelectionChanging = false;
            }
        }

        #endregion

        /// <summary>
        /// Finishes the keep-settings path that ConfirmKeepReportSettings starts. IsUndoSuspended
        /// marks that a ModeleSource is pending, so without it the method does nothing. For a
        /// source that is not a file, it waits until source, folder and model are all selected,
        /// keeping the pending state so a later call can apply it.
        /// </summary>
        internal void ApplyPendingModeleSource()
        {
            if (!IsUndoSuspended)
                return;

            if (!IsSourceFichier)
            {
                if (SelectedSourceBaseVM == null || SelectedDossierPublied == null || SelectedModelePubliedVM == null)
                    return;
            }

            ApplyModeleSource(ModeleSource);
            RefreshChampsFiltresUtilises();
            // The flag and the pending model are cleared only after the formulas are applied and
            // refreshed, so a second call is a no-op.
            IsUndoSuspended = false;
            ModeleSource = null;
        }

        

        /// <summary>
        /// Demande des précisions à l'utilisateur pour savoir s'il souhaite garder les paramètres du report sélectionner
        /// </summary>
        /// <returns>retourne false si l'utilisateur à annuler la demande de changement de modèle</returns>
        private bool ConfirmKeepReportSettings()
        {
            // Asks only in the field view and only when the report uses at least one field;
            // otherwise the change goes ahead silently.
            if (EtatVisualisationBuilder != EnumEtatVisualisationBuilder.VueChamp)
                return true;

            if (!GetChampsUtilised().Any())
                return true;

            // && binds tighter than ||, so the prompt can appear either when source, folder and
            // model are all selected, or for a file source whatever the selection.
            if (SelectedSourceBaseVM != null && SelectedDossierPublied != null && SelectedModelePubliedVM != null || IsSourceFichier)
            {
                if (!IsGarderReportPopupDisabled)
                {
                    // Yes suspends undo and clones the current model into ModeleSource for
                    // ApplyPendingModeleSource to re-apply. No goes ahead without keeping
                    // anything. Abandon returns false, which cancels the change. When the popup is
                    // disabled, true is returned and nothing is stored.
                    EnumDialogResult result = Prompt.ShowMessage(Traduction.rs_VoulezVousGarderParametrageReport, EnumCustomDialogIcons.Question,
                        EnumBoutonsDialog.OuiNon, null, null, false, false, null, null, null, false);
                    switch (result)
                    {
                        case EnumDialogResult.oui:
                            IsUndoSuspended = true;
                            this.ModeleSource = this.ObjetBinded.Modele.Cloner();
                            break;
                        case EnumDialogResult.non:
                            return true;
                        case EnumDialogResult.abandon:
                            return false;
                    }
                }
            }
            return true;
        }

        #endregion


        /// <summary>
        /// Rewrites the formulas of the report's fields and filters against the given source, and
        /// only when the report has a model.
        /// </summary>
        private void ApplyModeleSource(IModeleSource source)
        {
            if (this.ObjetBinded.Modele != null)
                this.ObjetBinded.ModifierFormuleChampsFiltres(source);
        }

        /// <summary>
        /// Notifies each used field that its variable changed. Every FiltreVM in both the WHERE and
        /// HAVING groups then drops its pending output-filter change; other entries returned by
        /// Enumerer are skipped by OfType.
        /// </summary>
        private void RefreshChampsFiltresUtilises()
        {
            foreach (ChampReportVM item in GetChampsUtilised())
                item.ChangedVariable();
            foreach (FiltreVM item in FiltreWhereBuilder.FiltreGroupe.Enumerer().OfType<FiltreVM>())
            {
                item.AnnulerModifFiltreSortie();
            }
            foreach (FiltreVM item in FiltreHavingBuilder.FiltreGroupe.Enumerer().OfType<FiltreVM>())
            {
                item.AnnulerModifFiltreSortie();
            }
        }

        /// <summary>
        /// Overridable factory for the rule that checks the report's required fields.
        /// </summary>
        protected virtual MyBuilder.RUI.VueModele.Regles.RegleReportChampsNecessaires CreerRegleReportChampsNecessaires()
        {
            return new RegleReportChampsNecessaires(this);
        }

        #region SuperType

        /// <summary>
        /// Permet de récupérer le tableau des types de Report (avec les synthèses).
        /// </summary>
        /// <param name="hasTcd">Faux si on est pas dans un TCD, Vrai sinon.</param>
        public virtual IEnumerable<EnumSuperTypeReportVM> GetSuperTypesReport(bool hasTcd)
        {
            // Delegates to the helper, also passing whether this report is a sub-report.
            return TypeReportVMHelper.GetSuperTypeReports(hasTcd, this.IsSousReport);
        }

        /// <summary>
        /// Wraps the enum value together with the current type selector.
        /// </summary>
        private SuperTypeReportVM CreerSuperTypeReport(EnumSuperTypeReportVM valeur)
        {
            var superTypeReportVM = new SuperTypeReportVM(valeur, GetSelecteurTypeReport());
            return superTypeReportVM;
        }

        #endregion SuperType

        /// <summary>
        /// Maps a source to its recent-model category. A local source maps by its structure type,
        /// and an unknown structure maps to Rapport. Builder and client projects map to
        /// ControlesProDossier; server projects and any other source map to Rapport.
        /// </summary>
        private static EnumConfigurationModeleRecent GetConfigurationModeleRecent(SourceBase source)
        {
            switch (source)
            {
                case SourceLocale s:
                    switch (s.Configuration.TypeStructure)
                    {
                        case EnumStructure.Fichier:
                            return EnumConfigurationModeleRecent.ConfigurationFichier;
                        case EnumStructure.Table:
                            return EnumConfigurationModeleRecent.ConfigurationTable;
                        case EnumStructure.Requete:
                            return EnumConfigurationModeleRecent.ConfigurationRequete;
                        default:
                            return EnumConfigurationModeleRecent.Rapport;
                    }
                case SourceProjetBuilder:
                case SourceProjetClient:
                    return EnumConfigurationModeleRecent.ControlesProDossier;
                case SourceProjetServeur:
                    return EnumConfigurationModeleRecent.Rapport;
                default:
                    return EnumConfigurationModeleRecent.Rapport;
            }
        }

        #region Selection champs

        /// <summary>
        /// For a group, each measure (Mesure qualification) is redirected to the indicator list
        /// that fits the report type: crosstab or waterfall, then graph or point center, then map.
        /// This happens unless the target list is already one of that type's indicator lists.
        /// Redirected measures are appended at the end with function Indicateur. Other fields keep
        /// the given index, function and list. A single field is added as is.
        /// </summary>
        internal UndoRedoBase AjouterChampsComplement(IChampBaseComplementVM vueModele, int indexDestination, EnumFonction fonction, MyObservableChampReportCollection list)
        {
            MyKernel.RUI.UndoRedo.UndoRedoBase retour;
            List<MyKernel.RUI.UndoRedo.UndoRedoBase> listeUndoRedoBase = new List<MyKernel.RUI.UndoRedo.UndoRedoBase>();
            if (vueModele is ChampGroupeComplementVM groupComplement)
            {
                foreach (ChampBaseComplementBaseVM item in groupComplement)
                {
                    if (item is ChampComplementVM champComplement)
                    {
                        bool isIndicateur = false;
                        MyObservableChampReportCollection listeChamps = list;

                        if (champComplement.Qualification == MyKernel.BI.BI.MyEnum.EnumQualification.Mesure)
                        {
                            // Example: in a crosstab, dropping a group holding dimension A and
                            // measure M on the rows list at index 2 adds A at index 2 and appends
                            // M to ListeChampsIndicateurs as an indicator.
                            if (this.SelectedTypeReportVM.IsIn(EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd, EnumTypeReportVM.Waterfall) && !ReferenceEquals(list, this.ListeChampsIndicateurs))
                            {
                                listeChamps = this.ListeChampsIndicateurs;
                                isIndicateur = true;
                            }
                            else if (IsGraphiqueOuPointCenter && !ReferenceEquals(list, this.ListeChampsIndicateursGraphiques) && !ReferenceEquals(list, this.ListeChampsIndicateursGraphiquesSecondaires) && !ReferenceEquals(list, this.ListeChampsIndicateursGraphiquesTertiaires))
                            {
                                listeChamps = this.ListeChampsIndicateursGraphiques;
                                isIndicateur = true;
                            }
                            else if (IsTypeCarte && !ReferenceEquals(list, this.ListeChampsIndicateursChoroplethe) && !ReferenceEquals(list, this.ListeChampsIndicateursMarqueur) && !ReferenceEquals(list, this.ListeChampsIndicateursInfobulle))
                            {
                                listeChamps = this.ListeChampsIndicateursChoroplethe;
                                isIndicateur = true;
                            }
                        }

                        // Each action is inserted at position 0, so the composite holds the
                        // actions in reverse order of the group's iteration.
                        listeUndoRedoBase.Insert(0, AjouterChampComplement(champComplement, isIndicateur ? listeChamps.Count : indexDestination, isIndicateur ? EnumFonction.Indicateur : fonction, listeChamps));
                    }
                    else if (item is ChampGroupeComplementVM groupComplement2)
                    {
                        // A nested group recurses with the original list, index and function, and
                        // its composite becomes a single entry.
                        listeUndoRedoBase.Insert(0, AjouterChampsComplement(groupComplement2, indexDestination, fonction, list));
                    }
                }
            }
            else
                listeUndoRedoBase.Add(AjouterChampComplement((INomChampUniqueVM)vueModele, indexDestination, fonction, list));

            // The combined description is set only when there is more than one action; for a
            // single one it stays null.
            retour = new UndoRedoComposite(listeUndoRedoBase, 
                listeUndoRedoBase.Count > 1 ? Traduction.rs_AjoutPlusieursChampsDansReport : null);
            return retour;
        }

        /// <summary>
        /// A calculated field becomes an AddCalculatedChampAction. Any other field must be a
        /// ChampComplementVM, or the cast throws InvalidCastException. It is turned into a report
        /// field and added through AjouterChamp, which is told whether the created field's name
        /// differs from the complement's name.
        /// </summary>
        private UndoRedoBase AjouterChampComplement(INomChampUniqueVM champ, int indexDestination, EnumFonction fonction, MyObservableChampReportCollection list)
        {
            UndoRedoBase retour;
            if (champ is ChampCalculedReportComplementVM champCalcule)
            {
                retour = new AddCalculatedChampAction(this, champCalcule.ObjetBinded, ObjetBinded, indexDestination, fonction, list);
            } 
            else 
            {
                ChampComplementVM champComplement = (ChampComplementVM)champ;
                var champReport = CreateChampReport(champComplement, fonction);

                retour = AjouterChamp(champReport, fonction, list, champReport.Nom != champ.Nom, indexDestination);
            }

            // For invite and drop-down list reports outside the condition center, sub-actions are
            // added to empty the list and to rename the report after the dropped field.
            if (SelectedTypeReportVM.IsIn(EnumTypeReportVM.Invite, EnumTypeReportVM.ListeDeroulante) && !IsConditionCenter)
            {
                retour.AddSousAction(new ViderListeChamp(this, list, false, true));
                retour.AddSousAction(new ReportNameUndo(this.ProprieteGenerale, champ.Nom, this.SelectedTypeReportVM));
            }

            return retour;
        }

        /// <summary>
        /// Finds the field's current list and builds the move action through the overridable
        /// factory. At most one alert sub-action is then added; the branches are tested in order.
        /// Example: moving an Indicateur field from one list to another adds ChampAlertsUndoAction.
        /// Condition to Filtre adds AlerteAppliqueAAction with false, and Filtre to Condition adds
        /// it with true.
        /// </summary>
        internal UndoRedoBase DeplacerChampReport(ChampReportVM champ, EnumFonction fonction, MyObservableChampReportCollection list, int indexDestination)
        {
            MyObservableChampReportCollection oldList = GetListeChamps(champ.ObjetBinded);
            MyBuilder.RUI.UndoRedo.DeplacerChampReport deplacerChampReport = GetActionDeplacerChampReport(champ, fonction, oldList, list, indexDestination);
            if (!ReferenceEquals(oldList, list) && (champ.Fonction == EnumFonction.Indicateur || fonction == EnumFonction.Indicateur))
            {
                deplacerChampReport.AddSousAction(new ChampAlertsUndoAction(champ));
            }
            else if (champ.Fonction == EnumFonction.Condition && fonction == EnumFonction.Filtre)
            {
                deplacerChampReport.AddSousAction(new AlerteAppliqueAAction(champ, false));
            }
            else if (champ.Fonction == EnumFonction.Filtre && fonction == EnumFonction.Condition)
            {
                deplacerChampReport.AddSousAction(new AlerteAppliqueAAction(champ, true));
            }

            return deplacerChampReport;
        }

        /// <summary>
        /// Overridable so derived view models can supply their own move action.
        /// </summary>
        protected virtual MyBuilder.RUI.UndoRedo.DeplacerChampReport GetActionDeplacerChampReport(ChampReportVM champReport, EnumFonction fonction, MyObservableChampReportCollection listSource, MyObservableChampReportCollection listDest, int index)
        {
            return new MyBuilder.RUI.UndoRedo.DeplacerChampReport(this, champReport, fonction, listSource, listDest, index);
        }

        /// <summary>
        /// Creates a model field from the field of the liaison and wraps it in a view model that is
        /// selected at once.
        /// </summary>
        private ChampReportVM CreerChampReportDepuisLiaison(LiaisonVM liaison, EnumFonction fonction, MyObservableChampReportCollection list)
        {
            ChampReportVM champ = new ChampReportVM(this.ObjetBinded.CreerChampReport(liaison.ObjetBinded.GetChamp(), fonction), fonction, this.UndoRedoManager, list, SelecteurChampReport, false, this)
            { IsSelected = true };
            return champ;
        }

        #endregion

        #region DragAndDrops
        /// <summary>
        /// A list is accepted only when it has exactly one element, which is then unwrapped; an
        /// empty list or a multi-selection gives None, as does any object that is not a complement
        /// field.
        /// </summary>
        public DragDropEffects IsAllowDrop(object objet)
        {
            object objDrop;
            if (objet is IList liste)
            {
                if (liste.Count == 1)
                    objDrop = liste[0];
                else
                    return DragDropEffects.None;
            }
            else
                objDrop = objet;

            if (objDrop is IChampBaseComplementVM objetADropper)
            {
                return IsAllowDrop(objetADropper);
            }
            return DragDropEffects.None;

        }
        /// <summary>
        /// Allows Move only for a field already among the selected complement model's favourites,
        /// so this drop target only reorders favourites.
        /// </summary>
        public DragDropEffects IsAllowDrop(IChampBaseComplementVM objetADropper)
        {
            //CanDrop cas 1 : On ne dépose pas un ChampReport directement dans un conteneur FavoriBuilderControl
            if (SelectedComplementModeleVM.ChampsFavoris.Contains(objetADropper))
            {
                return DragDropEffects.Move;
            }

            return DragDropEffects.None;
        }
        /// <summary>
        /// Unwraps a single-element list the same way as IsAllowDrop and silently ignores
        /// everything else.
        /// </summary>
        public void Dropper(object objet, int index, IConteneurDraggable draggable)
        {
            object objDrop;
            if (objet is IList liste)
            {
                if (liste.Count == 1)
                    objDrop = liste[0];
                else
                    return;
            }
            else
                objDrop = objet;

            //Le cast sert de filtre.
            if (objDrop is IChampBaseComplementVM objetADropper)
            {
                Dropper(objetADropper, index, draggable);
            }
        }

        /// <summary>
        /// Only complement groups act as receiving groups.
        /// </summary>
        public bool IsReceveurGroupe(object objet) => objet is ChampGroupeComplementVM;

        /// <summary>
        /// When moving down, the target index counts the item's own slot, so it is decremented.
        /// Example: old index 1 dropped at 4 lands at 3 once removed. Dropping on its own index
        /// adds no undo entry.
        /// </summary>
        public void Dropper(IChampBaseComplementVM objet, int index, IConteneurDraggable draggable)
        {
            int oldIndex = SelectedComplementModeleVM.ChampsFavoris.MyIndexOf(objet);
            if (oldIndex < index)
                index--;
            else if (oldIndex == index)
                return;

            ComplementPositionUndo undo = new ComplementPositionUndo(oldIndex, index, SelectedComplementModeleVM.ChampsFavoris, objet, SelectedComplementModeleVM);
            // Records the reorder and executes it in one call.
            this.UndoRedoManager.AjouterEtDo(undo);
        }

        /// <summary>
        /// Null is never draggable and single fields always are. A group is draggable in crosstab,
        /// listing, cell and waterfall reports while the gauge is off; for other types, or with the
        /// gauge on, only in graph, sector/ring, point or condition center. Example: a group in a
        /// listing with the gauge on depends on those flags.
        /// </summary>
        private bool IsChampDraggable(IChampBaseComplementVM vueModele)
        {
            if (vueModele is not null)
            {
                if (vueModele is ChampGroupeComplementVM)
                {
                    if (!this.SelectedTypeReportVM.IsIn(EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd, EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd, EnumTypeReportVM.Cellule, EnumTypeReportVM.Waterfall) || ProprieteJauge.IsActiverJauge)
                    {
                        return IsGraphiqueOuSecteurAnneauOuPointCenter || IsConditionCenter;
                    }
                }
                return true;

            }
            return false;
        }

        /// <summary>
        /// For a non-empty list whose first element is a complement field, every complement element
        /// must be draggable; elements of other types are ignored by OfType. An empty list gives
        /// false. Otherwise only a non-null ChampReportVM is draggable.
        /// </summary>
        public bool IsAllowDrag(object objet)
        {
            if (objet is IList { Count: > 0 } liste && liste[0] is IChampBaseComplementVM)
            {
                return liste.OfType<IChampBaseComplementVM>().All(IsChampDraggable);
            }
            return objet is ChampReportVM champReport && IsAllowDrag(champReport);
        }

        /// <summary>
        /// Complement-field drags use the destination selector, while report-field drags use the
        /// report-field selector.
        /// </summary>
        ISelecteur<IChampBaseComplementVM> IConteneurDraggable<IChampBaseComplementVM>.Selecteur => SelecteurChampDestination;

        ISelecteur<ChampReportVM> IConteneurDraggable<ChampReportVM>.Selecteur => SelecteurChampReport;

        private bool IsAllowDrag(ChampReportVM champReport)
        {
            return champReport != null;
        } 
        #endregion

        /// <summary>
        /// Nothing needs to happen after a drag ends in this container.
        /// </summary>
        public void FinaliserDrag()
        {
        }


        #region Limitations starter v5

        /// <summary>
        /// Both helpers delegate to the general properties.
        /// </summary>
        private bool HasZoneReport()
        {
            return this.ProprieteGenerale.GetHasZoneReport();
        }
        private string GetNomZoneReport()
        {
            return this.ProprieteGenerale.GetNomZoneReport();
        }

        /// <summary>
        /// Returns a failure when the starter licence forbids crossing models in the multi-report.
        /// It returns success without any checks when there is no multi-report context, no bound
        /// report, or editing is not allowed. Sub-reports without a builder-project source are
        /// dropped by OfType, and the remaining sources are made distinct by project identifier.
        /// </summary>
        private IRetourAvecErreur IsLimitationCroisementModeleStarterAchieved()
        {
            if (this.MultiReportDC != null && ObjetBinded != null && CanEditMultiReport())
            {
                var sousReports = this.MultiReportDC.SousReports.Select(o => o.SelectedSourceBaseVM?.ObjetBinded);
                List<SourceProjetBuilder> sources = sousReports.OfType<SourceProjetBuilder>().DistinctBy(o => o.PersistanceProjet.Projet?.Identifiant).ToList();
                // Example: sub-reports on two different projects give two distinct sources and
                // fail at once, without asking the licence service.
                if (sources.Count() > 1)
                    return new RetourAvecErreur(false, Traduction.rs_LimitationsCroisementModeleStarter, Traduction.rs_LimitationsCroisementModeleStarter);

                // The licence service receives the identifiers of the MultiReport-type sub-reports
                // and the name of the single project.
                List<string> tabAlias = this.MultiReportDC.SousReports.Where(o => o.TypeMultiReport==EnumTypeMultiReport.MultiReport).Select(o => o.Identifiant).ToList();
                string nomProjet = sources.FirstOrDefault()?.GetProjet().Nom;

                // With no builder-project source, FirstOrDefault yields null, so the project name
                // is null and the service receives a null configuration. The using block disposes
                // the service on every exit path.
                using (var serviceLicence = new Engine.Service.ServiceLicenceAutorisation(sources.FirstOrDefault()?.Configuration))
                {
                    if (!serviceLicence.GetAutorisationCroisementModeleFromLicenceStarter(tabAlias, nomProjet).Retour)
                    {
                        // The message is shown only for a multi-report, but the failure is
                        // returned in every case.
                        if (this.ObjetBinded.IsMultiReport)
                        {
                            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_LimitationsCroisementModeleStarter), string.Empty);
                        }
                        return new RetourAvecErreur(false, Traduction.rs_LimitationsCroisementModeleStarter, Traduction.rs_LimitationsCroisementModeleStarter);
                    }
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        #endregion
    }
}
