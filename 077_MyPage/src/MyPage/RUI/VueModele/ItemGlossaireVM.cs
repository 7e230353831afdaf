/*
 * View model for editing one glossary entry in a dialog: it keeps editable copies of the name and
 * description, validates them through rule lists, and writes them back to the bound ItemGlossaire
 * on OK. For an entry whose name is not yet in the dashboard's glossary, the values are copied
 * straight into the model. Otherwise each changed field goes through the dashboard's undo/redo
 * service. It also holds one checkable view model per dashboard tab and records tab assignment
 * changes as undoable list replacements.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    public sealed partial class ItemGlossaireVM : SelectedBaseVM<ItemGlossaire>, IVueModeleBaseDC, IVueModeleBase, ICommands, INotifyPropertyChanged, INom
    {
        internal readonly TuileVM<ItemGlossaireVM, ItemGlossaire> Tuile;
        internal readonly ConstructionDashboardVM constructionDashboard;
        /// <summary>
        /// Name rules are kept apart from description rules so each setter re-checks only its own
        /// field; both lists are also added to the shared Regles.
        /// </summary>
        private readonly List<RegleBase> _lstReglesNom = new List<RegleBase>();
        private readonly List<RegleBase> _lstReglesDescription = new List<RegleBase>();

        internal ItemGlossaireVM(ItemGlossaire item, ISelecteur selecteur, ConstructionDashboardVM constructionDashboardVm, TuileVM<ItemGlossaireVM, ItemGlossaire> tuileVm) : base(item, selecteur)
        {
            // One tab view model per dashboard tab, each linked back to this entry.
            _onglets.AddRange(constructionDashboardVm.Onglets.Select(obj => new ItemGlossaireOngletVM(obj.ObjetBinded, this)));

            Tuile = tuileVm;

            _commands = new ObservableCollection<TypedCommandVM>();
            constructionDashboard = constructionDashboardVm;
            var targetCommand = new TypedCommandVM(EnumTypeCommand.Modification,
                (() =>
                {
                    return true;
                }),
                (() =>
                {
                    EditRennommer();
                }));
            this.Commands.Add(targetCommand);

            var targetCommand2 = new TypedCommandVM(EnumTypeCommand.Suppression,
                (() =>
                {
                    return true;
                }),
                (() =>
                {
                    OnSupprimer();
                }));
            this.Commands.Add(targetCommand2);

            _nom = item.Nom;
            _description = item.Description;
            // _nom must be set first because the lookup compares against Nom. An entry already
            // stored in the glossary matches its own name, so _isNouveau is false for it; e.g.
            // editing an existing "API" finds "API" and gives false.
            _isNouveau = !constructionDashboardVm.ObjetBinded.Glossaire.Exists(item => item.Nom == Nom);

            // The first rule rejects an empty or blank name, the second rejects a name used by
            // another entry.
            _lstReglesNom.Add(new RegleLambda(TestNomNE));
            _lstReglesNom.Add(new RegleLambda(() => TestNomNE(item)));

            Regles.AddRange(_lstReglesNom);

            _lstReglesDescription.Add(new RegleLambda(() =>
            {
                if (string.IsNullOrWhiteSpace(_description))
                {
                    return new RetourAvecErreur(false, Traduction.rs_LeMotNAPasDeDescription, null, false);
                }

                return RetourAvecErreur.OperationReussie;
            }));

            Regles.AddRange(_lstReglesDescription);

            // Checks all rules once against the initial values.
            RegleHelper.Verifier(Regles);
        }

        #region Properties

        private static readonly string NomPropertyName =
            ReflexionHelper<ItemGlossaireVM>.GetNomMembreAvecAjout(c => c.Nom);

        private string _nom;

        public string Nom
        {
            get => _nom;
            set
            {
                // Equal values return early, so no validation, notification or tile refresh
                // happens.
                if (_nom == value)
                {
                    return;
                }

                _nom = value;
                // Only the name rules are re-run here, including the uniqueness check.
                RegleHelper.Verifier(_lstReglesNom);
                OnPropertyChanged(NomPropertyName);
                Tuile.OnNomChanged();
            }
        }

        private static readonly string DescriptionPropertyName =
            ReflexionHelper<ItemGlossaireVM>.GetNomMembreAvecAjout(c => c.Description);

        private string _description;

        public string Description
        {
            get => _description;
            set
            {
                if (value == _description)
                {
                    return;
                }

                _description = value;
                // Only the description rule is re-run; the name rules are not checked again.
                RegleHelper.Verifier(_lstReglesDescription);
                OnPropertyChanged(DescriptionPropertyName);
            }
        }

        private readonly ObservableCollection<TypedCommandVM> _commands;

        public ObservableCollection<TypedCommandVM> Commands
        {
            get { return _commands; }
        }

        private readonly MyObservableCollectionSimple<ItemGlossaireOngletVM> _onglets =
            new MyObservableCollectionSimple<ItemGlossaireOngletVM>();

        public MyObservableCollectionSimple<ItemGlossaireOngletVM> Onglets => _onglets;

        private readonly bool _isNouveau;

        #endregion

        #region OkCommand
        private ICommand _okCommand;
        public ICommand OkCommand
        {
            // Created on first access; CanOk disables it while any rule fails.
            get { return _okCommand ?? (_okCommand = new DelegateCommand(OnOk, CanOk)); }
        }

        private bool CanOk()
        {
            return IsValide().IsOperationReussie;
        }

        private void OnOk()
        {
            var retour = IsValide();

            // If a rule fails, its message is shown and the window stays open.
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowInformation(retour.MessageErreur);
                return;
            }

            // A new entry is written to the model directly, with no undo entry.
            if (_isNouveau)
            {
                ObjetBinded.Nom = Nom;
                ObjetBinded.Description = Description;
            }
            else
            {

                if (ObjetBinded.Nom != Nom)

                {
                    // The undo entry holds the model's current name and the edited one; OnEditNom
                    // applies whichever value it is given, and AjouterEtDo adds the entry to the
                    // service.
                    var undoRedo = new UndoRedoGenerique<string>(ObjetBinded.Nom, Nom, OnEditNom, null, string.Format(Traduction.rs_ModificationDuNomDuMot, ObjetBinded.Nom));

                    constructionDashboard.UndoRedoService.AjouterEtDo(undoRedo);
                }

                if (!_isNouveau && ObjetBinded.Description != Description)
                {
                    // Handled like the name, with OnEditDescription applying the value.
                    var undoRedo = new UndoRedoGenerique<string>(ObjetBinded.Description, Description, OnEditDescription, null, string.Format(Traduction.rs_ModificationDeLaDesccriptionDuMot, ObjetBinded.Nom));
                    constructionDashboard.UndoRedoService.AjouterEtDo(undoRedo);
                }
                
            }

            // Closes with true after either path.
            WindowManager.CloseWindow(this, true);
        }

        /// <summary>
        /// Reference inequality excludes this entry itself, so keeping an unchanged name passes;
        /// e.g. if another entry is already named "API", setting Nom to "API" fails.
        /// </summary>
        private RetourAvecErreur TestNomNE(ItemGlossaire item)
        {
            if (constructionDashboard.ObjetBinded.Glossaire.Exists(glossaire => glossaire != item && glossaire.Nom == Nom))
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_LeMotEstDejaPresentDansLeGlossaire, Nom), null, false);
            }
            return RetourAvecErreur.OperationReussie;
        }

        private RetourAvecErreur TestNomNE()
        {
            if (string.IsNullOrWhiteSpace(Nom))
            {
                return new RetourAvecErreur(false, Traduction.rs_LeMotEstVide, null, false);
            }

            return RetourAvecErreur.OperationReussie;
        }

        #endregion

        #region Fermer

        /// <summary>
        /// Undo/redo callback: it brings the glossary tab to the front, then sets Nom (re-running
        /// name rules and refreshing the tile) and the model's name to the same value.
        /// </summary>
        private RetourAvecErreur OnEditNom(string value)
        {
            constructionDashboard.SelectionnerOngletDeGauche(ConstructionDashboardVM.EnumIndexOngletDeGauche.Glossaire);    
            Nom = value;
            ObjetBinded.Nom = value;
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Same as OnEditNom for the description, re-running only the description rule.
        /// </summary>
        private RetourAvecErreur OnEditDescription(string value)
        {
            constructionDashboard.SelectionnerOngletDeGauche(ConstructionDashboardVM.EnumIndexOngletDeGauche.Glossaire);
            Description = value;
            ObjetBinded.Description = value;
            return RetourAvecErreur.OperationReussie;
        }

        #endregion

        #region AnnulerCommand

        private ICommand _annulerCommand;


        public ICommand AnnulerCommand
        {
            get
            {
                return _annulerCommand ?? (_annulerCommand = new DelegateCommand(OnAnnuler));
            }
        }

        private void OnAnnuler()
        {
            // Restores the edited fields from the model; the setters ignore values that did not
            // change.
            Nom = ObjetBinded.Nom;
            Description = ObjetBinded.Description;
            WindowManager.CloseWindow(this, false);
        }

        #endregion

        #region IVueModeleBase

        public void OnFermer()
        {
        }

        #endregion

        /// <summary>
        /// Builds the tab list the entry would have after the check change, and stops early when
        /// nothing would change, such as checking a tab already listed or unchecking one not
        /// listed.
        /// </summary>
        public void AjouterEtDoCkeckOnglet(ItemGlossaireOngletVM itemGlossaireOngletVM, bool isChecked)
        {
            List<string> lstOngletsFuture = new List<string>();
            lstOngletsFuture.AddRange(ObjetBinded.Onglets);

            string text;
            if (isChecked)
            {
                if (lstOngletsFuture.Contains(itemGlossaireOngletVM.ObjetBinded.Identifiant))
                {
                    return;
                }
                lstOngletsFuture.Add(itemGlossaireOngletVM.ObjetBinded.Identifiant);
                text = string.Format(Traduction.rs_AffectionDeLaPageXAuMotY, itemGlossaireOngletVM.ObjetBinded.Nom, Nom);
            }
            else
            {
                if (!lstOngletsFuture.Contains(itemGlossaireOngletVM.ObjetBinded.Identifiant))
                {
                    return;
                }

                lstOngletsFuture.Remove(itemGlossaireOngletVM.ObjetBinded.Identifiant);
                text = string.Format(Traduction.rs_DesaffectionDeLaPageXAuMotY, itemGlossaireOngletVM.ObjetBinded.Nom, Nom);
            }


            // ToList snapshots the current list: the callback clears ObjetBinded.Onglets before
            // refilling it, so passing the live list as the old value would empty it. Example:
            // tabs ["A"], checking B gives old ["A"] and new ["A","B"]; undo puts back ["A"] and
            // unchecks B.
            var undoRedo = new UndoRedoGenerique<List<string>>(ObjetBinded.Onglets.ToList(), lstOngletsFuture,
                (value) =>
                {
                    ObjetBinded.Onglets.Clear();
                    ObjetBinded.Onglets.AddRange(value);
                    // Every tab view model's check mark is recomputed from the model list so the
                    // UI matches after do or undo.
                    foreach (ItemGlossaireOngletVM ongletVm in Onglets)
                    {
                        ongletVm.IsChecked = ObjetBinded.Onglets.Exists(item => item == ongletVm.ObjetBinded.Identifiant);

                    }
                    return RetourAvecErreur.OperationReussie;
                }, null, text);
            constructionDashboard.UndoRedoService.AjouterEtDo(undoRedo);
        }

        /// <summary>
        /// Keeps the tab view models in step with a change to a dashboard tab, matched by
        /// reference.
        /// </summary>
        internal void UpdateOngletCheck(Onglet onglet, bool isSupprimer)
        {
            var itemGlossaireOngletVM = Onglets.FirstOrDefault(obj => obj.ObjetBinded == onglet);

            // A tab with no view model is added as checked and its identifier appended to the
            // entry, whatever isSupprimer is.
            if (itemGlossaireOngletVM == null)
            {
                this._onglets.Add(new ItemGlossaireOngletVM(onglet, this) { IsChecked = true });
                ObjetBinded.Onglets.Add(onglet.Identifiant);
                return;
            }

            if (isSupprimer)
            {
                _onglets.Remove(item => item.ObjetBinded == onglet);
                ObjetBinded.Onglets.Remove(onglet.Identifiant);
            }
            else
            {
                // The tab still exists, so only its name binding is refreshed.
                itemGlossaireOngletVM.OnPropertyChanged(ReflexionHelper<ItemGlossaireOngletVM>.GetNomMembreAvecAjout(vm => vm.Nom));
            }

        }

    }
}
