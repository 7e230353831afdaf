using App.Views;
using MyData.BI.Classe;
using MyData.RUI.Vue.DragAndDropManager;
using MyData.RUI.Vue.Fenetres;
using MyData.RUI.Vue.Fenetres.Form.AideConnexion;
using MyData.RUI.Vue.Fenetres.Form.AideCreationData;
using MyData.RUI.VueModele.AideConnexion;
using MyData.RUI.VueModele.AideCreationData;
using MyData.RUI.VueModele.AssistantCreationModele;
using MyData.RUI.VueModele.Document;
using MyData.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Win;
using GalroVik.RUI;
using GalroVik.RUI.Composant.Interface.MyTxtBox;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.DragAndDropManager;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.ETL.Interface;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Champ;
using MyKernel.RUI.VueModele.Champ.ChampCorrespondance;
using MyKernel.RUI.VueModele.Document;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.Service.GestionSaisie.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProjetDataDC : VueModeleBase<ProjetData>, IDossierVM<ProjetData>, IItemProjetVM, IConteneurDraggable<IItemProjetVM<ItemProjetBase>>, IConteneurDroppable<IList<IItemProjetVM<ItemProjetBase>>>, IConteneurDraggable<HierarchieVM>
    {
        #region Methods

        /// <summary>
        /// Builds the undo step for a file configuration change. Returns null when either view
        /// model is missing or the configuration has no modifications, so callers get no undo entry
        /// for an unchanged dialog.
        /// </summary>
        private UndoRedoBase CreerFonctionUndo(ConfigurationFichierBaseVM configurationFichierBaseVM, ItemModeleDataVM itemModeleDataVM, bool forceAlterationModele)
        {
            if (itemModeleDataVM != null && configurationFichierBaseVM != null && configurationFichierBaseVM.HasModifications)
            {
                ModeleFichier modeleSource = (ModeleFichier)itemModeleDataVM.ObjetBinded;
                ModeleFichier modeleDest = configurationFichierBaseVM.ModeleFichier;
                Table tableSource = modeleSource.GetTableLocale();
                Table tableDest = modeleDest.GetTableLocale();
                List<ChampBase> champDestAvant = tableSource.EnumererChampDest<ChampBase>().ToList();
                List<ChampBase> champDestApres = tableDest.EnumererChampDest<ChampBase>().ToList();
                // True when a destination field exists on only one side, i.e. fields were added or
                // removed between the stored model and the edited configuration. Membership uses
                // Contains, so it depends on the equality of ChampBase.
                bool isAlterationTableSrc = champDestAvant.Any(x => !champDestApres.Contains(x)) || champDestApres.Any(x => !champDestAvant.Contains(x));
                // Compares each former destination field with the field carrying the same
                // Identifiant after the edit. A field that disappeared is compared against null,
                // so removal also counts here whenever EqualsProperties returns false for null.
                bool isChampSrcModif = champDestAvant.Any(x => !x.EqualsProperties(champDestApres.FirstOrDefault(y => y.Identifiant == x.Identifiant)));

                // The user is asked only when the table changed and neither the forced flag nor a
                // property change already decided it; the non-short-circuit | evaluates both
                // flags, but the prompt still sits behind ||.
                bool isAlteration = forceAlterationModele | isChampSrcModif || (isAlterationTableSrc && Prompt.ShowQuestion(Traduction.rs_VoulezVousMettreAJourTable) == EnumDialogResult.Yes);

                List<Champ> champs = new();
                // Starting set of removed identifiers: source fields of the model whose identifier
                // no longer appears among the destination fields after the edit.
                HashSet<string> champID = new(modeleSource.ChampsSource.Select(x => x.Identifiant).Except(champDestApres.Select(x => x.Identifiant)));
                List<Champ> champFormule = modeleSource.ChampDestinations.EnumererArbreChamp().OfType<Champ>().ToList();
                // Fixed-point loop: each pass can add identifiers to champID, which may invalidate
                // fields checked earlier in the same pass, so passes repeat until one adds
                // nothing. Example: A is removed, B's formula uses A, C's formula uses B; pass one
                // may catch B only, pass two then catches C.
                bool isChampRetire;
                do
                {
                    isChampRetire = false;
                    // Fields already marked are skipped by the filter, so each field enters champs
                    // at most once. The set is mutated during enumeration, but the Where re-reads
                    // it lazily over the separate list champFormule.
                    foreach (Champ champ in champFormule.Where(x => !champID.Contains(x.Identifiant)))
                    {
                        // Vérification que les champs du champs formule ne soit pas inclu dans la suppression
                        if (champ.ChampSource != null && champID.Contains(champ.ChampSource.Identifiant))
                        {
                            _ = champID.Add(champ.Identifiant);
                            champs.Add(champ);
                            isChampRetire = true;
                            continue;
                        }
                        else
                        {
                            // The formula is reinterpreted against the source model to list the
                            // fields it references. A formula that fails to interpret is treated
                            // like one that depends on a removed field and is marked too.
                            IRetourAvecErreur<FormuleBase> retour = Interpreteur.Interpreter(champ.TexteFormule, true, new ContainerGenerateurIdentifiantChamp(modeleSource), modeleSource, modeleSource.GetProjet(), null, null);
                            if (retour.IsOperationReussie && !retour.Retour.EnumererFormulesChamp().Any(x => champID.Contains(x.Champ.Identifiant)))
                            {
                                continue;
                            }
                        }
                        _ = champID.Add(champ.Identifiant);
                        champs.Add(champ);
                        isChampRetire = true;
                        continue;
                    }
                }
                while (isChampRetire);

                // Fields are only passed for deletion when some were found and the user confirms;
                // otherwise null is passed and no field is deleted by the action.
                return new ConfigurationChangeAction(configurationFichierBaseVM, modeleSource, isAlteration, champs.Count != 0 && Prompt.ShowQuestion(Traduction.rs_VoulezVousSupprimerChampPlusValide) == EnumDialogResult.Yes ? champs : null, itemModeleDataVM, this);
            }

            return null;
        }

        /// <summary>
        /// Méthode qui permet de voir les propiétés du ou des items selectionnés
        /// </summary>
        public ICommand ProprietesItemProjetCommand
        {
            get
            {
                if (commande35 is null)
                {
                    commande35 = new DelegateCommand(ExecuterProprietesItemProjet, CanExecuteProprietesItemProjet);
                }

                return commande35;
            }
        }

        private bool CanExecuteProprietesItemProjet()
        {
            // No selection means nothing to show properties for.
            if (GetSelectedItemsProjet().Count == 0)
                return false;

            // Models that have a ModeleReference have their properties disabled, even when mixed
            // with other items.
            if (GetSelectedItemsProjet().OfType<ItemModeleDataVM>().Any(x => x.ObjetBinded.ModeleReference != null))
                return false;

            if (SelectedItemProjet != null && SelectedItemProjet.ItemProjetType == EnumItemProjetType.Modele)
                return IsCmdProprieteModeleExecuter();

            if (SelectedItemProjet != null && SelectedItemProjet.ItemProjetType == EnumItemProjetType.Connexion)
                return true;

            // For a multi-selection, properties are only offered when every item is a connection
            // or a model.
            if (GetSelectedItemsProjet().Any())
                return GetSelectedItemsProjet().All(x => x.ItemProjetType == EnumItemProjetType.Connexion || x.ItemProjetType == EnumItemProjetType.Modele);
            else
                return false;
        }

        private void ExecuterProprietesItemProjet()
        {
            OuvrirConfigurationFichierVM(false);
        }

        /// <summary>
        /// Méthode qui permet d'ouvrir GestionETL en fonction de la selection
        /// </summary>
        public ICommand GestionETLCommand
        {
            get
            {
                if (commande36 is null)
                {
                    commande36 = new DelegateCommand(ExecuterGestionETL, CanExecuteGestionETL);
                }

                return commande36;
            }
        }

        private bool CanExecuteGestionETL()
        {
            return !isMessageGestionETLVerrouilled;
        }

        private void ExecuterGestionETL()
        {
            // The ETL lock is raised for others before the window opens and released after it
            // closes; a dialog makes ShowWindow block so the release only runs once the dialog
            // is closed.
            VerrouillageProjet.SetGestionETLVerrouillageForOther(true);
            GestionETLVM vmFormEtl = new(this, GetSourceProjetClient(), GetUndoRedoManager());
            WindowManager.ShowWindow(new FormGestionETL(vmFormEtl), vmFormEtl, true, true);
            VerrouillageProjet.SetGestionETLVerrouillageForOther(false);
        }

        public ICommand RecenserProblemesCommand
        {
            get
            {
                if (commande37 is null)
                {
                    commande37 = new DelegateCommand(ExecuterRecenserProblemes);
                }

                return commande37;
            }
        }

        /// <summary>
        /// async void because it is a command handler; a success message is shown only when no
        /// problem was found, failures being reported through the returned result elsewhere.
        /// </summary>
        private async void ExecuterRecenserProblemes()
        {
            RetourAvecListErreur retour = await RecenserLesProblemesAsync();
            if (retour.IsOperationReussie)
            {
                Prompt.ShowInformation(Traduction.rs_AucunProblemeTrouve);
            }
        }

        private async Task<RetourAvecListErreur> RecenserLesProblemesAsync()
        {
            // Shows the wait indicator, then yields so the UI can render it before the synchronous
            // checks below run.
            PleaseWait.WithOnOff(this, Traduction.rs_PleaseWaitRecherchProblemes);
            await Task.Yield();
            RetourAvecListErreur retour = new();
            // Models are checked first, then connections; each failing item adds its own message,
            // so the result lists every invalid item, not just the first.
            foreach (ItemModeleDataVM data in GetSelectedItemsProjet().OfType<ItemModeleDataVM>().Where(static x => x.ItemProjetType == EnumItemProjetType.Modele))
            {
                RetourAvecErreur retour1 = RecenserLesProblemes(data);
                if (!retour1.IsOperationReussie)
                {
                    retour.Add(retour1);
                }
            }

            foreach (ConnexionItemVM connexion in GetSelectedItemsProjet().OfType<ConnexionItemVM>().Where(static x => x.ItemProjetType == EnumItemProjetType.Connexion))
            {
                RetourAvecErreur retour1 = RecenserLesProblemes(connexion);
                if (!retour1.IsOperationReussie)
                {
                    retour.Add(retour1);
                }
            }

            return retour;
        }

        private static RetourAvecErreur RecenserLesProblemes(ItemModeleDataVM modele)
        {
            #region Préparation

            //On prépare un modele Temporaire pour prendre en compte les modifiaction encore pas validé par l'utilisateur
            GalroVik.RUI.Helper.MyAppDispatcherHelper.Invoquer(() => modele.GetOrCreateConstructionModele(false), DispatcherPriority.Send);
            // The model's editor is built on the UI thread with Send priority; it holds the edits
            // not yet validated by the user when the rules are checked.
            ConstructionModeleVM modeleVmTemporaire = modele.GetConstructionModele();

            #endregion

            #region Modèle

            //On vérifie les champs du modele en cours d'édition
            foreach (ChampBaseTableBaseVM champ in modeleVmTemporaire.Tables.SelectMany(static x => x.Champs))
            {
                RegleHelper.Verifier(champ.Regles);
            }

            RegleHelper.Verifier(modeleVmTemporaire.Regles);
            modeleVmTemporaire.GetRegleVerifier().Verifier();

            //Vérification du modele
            RegleHelper.Verifier(modele.Regles);

            #endregion

            #region Retour

            // Only the table rule decides the outcome; it is checked after the field rules so it
            // can account for them.
            FileVerificationRule tableVMTemp = modeleVmTemporaire.GetRegleVerifier();
            if (tableVMTemp.IsRespected)
            {
                return RetourAvecErreur.OperationReussie;
            }
            else
            {
                string message = Environment.NewLine + string.Format(Traduction.rs_Modele0Invalide, modele.NomComplet) + ")︴" + Environment.NewLine + Environment.NewLine + tableVMTemp.Detail;
                return new RetourAvecErreur(false, message);
            }

            #endregion
        }

        private static RetourAvecErreur RecenserLesProblemes(ConnexionItemVM connexion)
        {
            RegleHelper.Verifier(connexion.Regles);

            // Checks every rule, but the message below leaves out RegleCorrecte entries, so a
            // connection can fail with an empty rule detail.
            List<RegleBase> br = connexion.Regles.Where(static x => !x.IsRespected).ToList();

            if (br.Count == 0)
            {
                return RetourAvecErreur.OperationReussie;
            }

            IEnumerable<string> regles = connexion.Regles.Where(static x => !x.IsRespected && x is not MyKernel.RUI.VueModele.Regle.RegleInformation).Select(static x => x.Description);
            string rs = string.Join(Environment.NewLine, regles);

            string message = Environment.NewLine + string.Format(Traduction.rs_Connexion0Invalide, connexion.Nom) + ")︴" + Environment.NewLine + Environment.NewLine + rs;
            return new RetourAvecErreur(false, message);
        }

        /// <summary>
        /// Méthode permettant de voir les éléments obsolètes
        /// </summary>
        public ICommand ElementsObsoletesCommand
        {
            get
            {
                if (commande38 is null)
                {
                    commande38 = new DelegateCommand(ExecuterElementsObsoletes);
                }

                return commande38;
            }
        }

        /// <summary>
        /// Obsolete elements are only shown after the problem scan passes; if problems exist,
        /// nothing opens here.
        /// </summary>
        private async void ExecuterElementsObsoletes()
        {
            RetourAvecListErreur retour = await RecenserLesProblemesAsync();
            if (retour.IsOperationReussie)
            {
                if (GetPremierElementObsolete() is { } elementObsolete)
                {
                    ModifierElementObsoletes(elementObsolete, false);
                }
                else
                {
                    Prompt.ShowInformation(Traduction.rs_AucunProblemeTrouve);
                }
            }
        }

#if AUTRE_VERSION_DOCUMENT_TEMPORAIRE
        internal async void CreerModeleBIViaDocumentTemporaireVM(ItemModeleDataVM modeleSelectionne)
        {
            await Task.Yield();
            IRetourAvecErreur retour = await CreerModeleBIViaDocumentTemporaireVMAsync(modeleSelectionne);
            if (retour.IsOperationReussie)
            {
                OnPropertyChanged(ListePropertyName);
            }
            else
            {
                Prompt.ShowRetourAvecErreur(retour);
            }
        }

        internal async Task<IRetourAvecErreur> CreerModeleBIViaDocumentTemporaireVMAsync(ItemModeleDataVM modeleSelectionne)
        {
            // Saving must be followed by running the formula, so work is done on a deep copy of
            // the edited model.
            PleaseWait.WithOnOff(this, Traduction.rs_PLeaseWaitSaveModele);
            //on fait un clone en profondeur du projet pour pouvoir faire des sauvegardes du modèle
            //les sauvegarde doivent forcément être suivie d'une execution de la formule
            ConstructionModeleVM modeleVM = modeleSelectionne.GetModeleEnEditionVM();

            // Created on demand so that the save below always has an internal model to write into.
            if (ObjetBinded.ModeleInterne is null)
            {
                ObjetBinded.ModeleInterne = new ModeleInterne(ObjetBinded, GestionnaireConfigurationDataVM.EnumLangue);
            }

            // Pour chaque table du Modele du Projet on vide les ChampSrc pour être sur qu'il ne reste pas de modif en cours
            foreach (TableVM objBindChamp in modeleVM.EnumererTable())
            {
                // Clears pending source-field edits on each table so that none leak into the save.
                objBindChamp.Champs.Effacer();
            }

            //On sauvegarde le temporaire par dessus le réel    
            TableVM tableTemp = modeleVM.Table;
            // Any exception from the save or update is turned into a failed result, so callers get
            // a message instead of a throw.
            try
            {
                modeleVM.SaveFrom(modeleVM);
                RetourAvecErreur retour = await ObjetBinded.MettreAJourAsync(tableTemp, regarderRelation: true);

                if (!retour.IsOperationReussie)
                {
                    return retour;
                }
            }
            catch (Exception exception)
            {
                return new RetourAvecErreur(exception.Message);
            }

            #region Ajoute un champ Date de Saisie si il n'existe pas

            ModeleFichier modele = modeleSelectionne.ObjetBinded as ModeleFichier;

            // Adds the entry-date field only once per model, identified by its constant name; an
            // existing field with that name is left as it is.
            if (modele != null && !modele.ContientChampNom(Constante.NomChampDateSaisie))
            {
                ModeleFichierVM modeleVM2 = (ModeleFichierVM)modeleVM;
                CreerChampForVM creerChampVM = CreerChampForVM.GetInstance(modeleVM2.ChampDestinations, modeleVM);

                creerChampVM.NomBase = Constante.NomChampDateSaisie;
                creerChampVM.Qualification = EnumQualification.Dimension;
                ChampDestinationVM cDest = creerChampVM.Execute();
                cDest.Calcul = EnumCalcul.ValeurSaisieAuNoeud;

                //enregistre 
                TableVM tableTemp2 = modeleVM2.Table;
                modeleVM2.SaveFrom(modeleVM2);

                // The second update is needed because the added field is saved on the view model
                // only; a failure here is returned after the first save has already been applied.
                RetourAvecErreur retourModif = modele.Mettreajour((DataBaseModele)tableTemp2.ObjetBinded, false);
                if (!retourModif.IsOperationReussie)
                {
                    return retourModif;
                }
            }

            #endregion Ajoute un champ Date de Saisie si il n'existe pas

            return RetourAvecErreur.OperationReussie;
        }
#endif

        private ItemModeleDataVM GetSelectedModeleForConnexion()
        {
            ItemModeleDataVM itemModeleDataVM = null;
            if (SelectedHierarchie != null)
            {
                // Picks the first model in the tree, searched recursively, that matches the
                // selected hierarchy, then selects it and expands its parents so it is visible.
                itemModeleDataVM = ItemProjetHelper2.EnumererRecursif(Liste).OfType<ItemModeleDataVM>().FirstOrDefault(EstModeleSelectionneVisible);

                if (itemModeleDataVM != null)
                {
                    itemModeleDataVM.IsSelected = true;
                    CompositeVMHelper.OuvrirTousLesParents(itemModeleDataVM);
                }
            }

            return itemModeleDataVM;
        }

        internal Champ CreerChampDateSaisie(Modele modeleBase, List<ChampDestinationVM> champsDestinationVm, List<string> nomsChampSources)
        {
            Champ champ = new(modeleBase)
            {
                Type = EnumChamp.Date,
                Qualification = EnumQualification.Mesure,
                Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasqueTexte),
                Nom = NomHelper.NouveauNom(champsDestinationVm.Select(static c => c.Nom), Traduction.rs_Base, isAfficher1: false),
                Calcul = EnumCalcul.NonCalcule,
                Parent = null,
                IsDataBaseName = true
            };

            int limiteChar = ObjetBinded.GetDatawarehouse().GetTailleNomSQL();
            // All is true for an empty list too, so a model with no destination fields takes the
            // index branch. When every destination field is a primary key already, the new
            // field becomes an index instead of the primary key.
            if (champsDestinationVm.All(static x => x.ObjetBinded is Champ { IsClePrimaire: true }))
            {
                champ.IsIndex = true;
                champ.NomIndex = ChampHelper.GetNomIndex(ObjetBinded, modeleBase, nomsChampSources, limiteChar);
                champ.IsClePrimaire = false;
            }
            else
            {
                champ.IsIndex = false;
                champ.IsClePrimaire = true;
            }

            List<string> nomsChampDestinationExistants = champsDestinationVm.Select(static x => x.Nom).ToList();
            // The SQL name is generated against existing destination names and cut to the
            // datawarehouse's SQL name size limit.
            champ.NomSQL = GenerateurNomSQL.GenererNomSQL(Traduction.rs_Base, nomsChampDestinationExistants, limiteChar);

            EnumLangue langue = DataDC.ManagerConfigurationDataVM.GetLangue();
            // The formula text is set in the configured language so it matches the language the
            // interpreter reads.
            champ.TexteFormule.SetTexte(FormuleBIHelper.GetTexteFormuleToString(FormuleBIHelper.GetTexteFormule(EnumFormule.Now, langue)
), langue, champ.Owner);

            // The identifier is generated last, once name and formula are set.
            GenerateurIdentifiant.GenererEtModifierId<IChampBase>(modeleBase, champ, false, champ.Nom, true, null);

            return champ;
        }

        internal void ModifierElementObsoletes(IElementObsolete element, bool onlyWindowsElement)
        {
            // The diagram view model is created once and reused, so later calls reuse its state.
            if (impactsPanel is null)
            {
                impactsPanel = new DiagramViewModel(this);
            }

            // An already open window is restored and focused on the element instead of opening a
            // second one.
            if (impactsControl is not null && impactsControl.IsVisible)
            {
                if (impactsControl.WindowState == WindowState.Minimized)
                {
                    impactsControl.WindowState = WindowState.Normal;
                }

                impactsPanel.SelectionnerEtOuvrirArboEtMettreFocus(element, onlyWindowsElement, true);
                FocusHelper.MyFocus(impactsControl);
            }
            else
            {
                impactsControl = new DiagramLayoutWindow(impactsPanel, element, onlyWindowsElement);
                WindowManager.ShowWindow(impactsControl, impactsPanel);
            }
        }

        internal void FermerFenetreElementObsoletes()
        {
            impactsControl?.Close();
        }

        #endregion //Methods

        #region IVerrouillable

        [Obsolete("N'est pas utile dans le projet")]
        public bool IsVerrouilleForOthers => false;

        #endregion IVerrouillable

        #region "Implements"

        #region IMyCompositeVM

        /// <summary>
        /// Permet d'obtenir le parent du ItemProjet dans l'arborescence des Items.
        /// </summary>
        IMyGroupe IMyComposite.Parent => null;

        public IDossierVM<Dossier> Parent
        {
            get => parent;
            private set
            {
                parent = value;
            }
        }

        public void SetParent(IDossierVM<Dossier> parent) => Parent = parent;

        /// <summary>
        /// Permet d'obtenir ou de définir la valeur permettant de savoir si le projet est sélectionné.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
            }
        }

        /// <summary>
        /// Permet d'obtenir ou de définir la valeur permettant de savoir si le projet est ouvert.
        /// </summary>
        public bool IsOuvert
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
            }
        }

        public string Nom
        {
            get => nom;
            private set
            {
                nom = value;
            }
        }

        public bool IsInEdition
        {
            get => isInEdition;
            set
            {
                isInEdition = value;
            }
        }

        public string NomEnCoursRenommage
        {
            get => nomEnCoursRenommage;
            set
            {
                nomEnCoursRenommage = value;
            }
        }

        #endregion IMyCompositeVM

        #region IMyGroupeVM

        IList IMyGroupe.Liste => Liste;

        public IEnumerator<IItemProjetVM> GetEnumerator() => ((Collection<IItemProjetVM<ItemProjetBase>>)Liste).GetEnumerator();

        #endregion IMyGroupeVM

        #region IEnumerable

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #endregion IEnumerable

        #region IReadOnlyCollection

        public MyObservableItemProjetCollection Liste
        {
            get => liste;
            private set
            {
                liste = value;
            }
        }

        public IEnumerable<IItemProjetVM> Enumerer()
        {
            return Liste;
        }

        #endregion IReadOnlyCollection

        #endregion //"Implements"

        #region IConteneurDraggable / Droppable

        ISelecteur<HierarchieVM> IConteneurDraggable<HierarchieVM>.Selecteur => hierarchieSelector;

        private bool CanDragHierarchie(HierarchieVM dragged)
        {
            // Dragging hierarchies is blocked while isPublicationVerrouilled is set; otherwise any non-null item can be
            // dragged.
            if (isPublicationVerrouilled)
            {
                return false;
            }

            return dragged is not null;
        }

        public void FinaliserDrag()
        {
        }

        ISelecteur<IItemProjetVM<ItemProjetBase>> IConteneurDraggable<IItemProjetVM<ItemProjetBase>>.Selecteur => GetSelecteurItemProjet();
        #endregion

    }
}
