/*
 * Wraps a published folder as the root node of a navigation tree, with one child hierarchy per
 * model it contains. The constructor builds the children: each non-null model becomes an
 * ItemModeleDataVM, gets the logged user's right on it, is shown only when that right is set, and
 * is wrapped in a HierarchieVM whose parent is this folder. Renaming uses IsInEdition and
 * NomEnCoursRenommage, and the apply command passes this whole view model to the project data. The
 * tree search reads the IsTrouved flags and IsMatchRecherche, and walks the hierarchies as
 * children. Both the composite parent and the bring-into-view parent are null, so the folder is
 * always a top-level node.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Représente un dossier de publication dans la hiérarchie de navigation.
    /// </summary>
    public sealed class DossierPubliedHierarchieVM : SelectedBaseVM<DossierPublied>, IHierarchyItem, IMyCompositeVM, IMyComposite, IOuvrable, ISelectable, INom,
                                            IMyGroupeVM, IMyGroupe, IElementArborscentRecherchable, IElementBringIntoView, IElementRecherchable, IRecherchable
    {
        /// <summary>
        /// Kept after construction only so the rename command can reach the project data.
        /// </summary>
        private readonly ProjetDataDC _ProjetData;
        private readonly ObservableCollection<HierarchieVM> _Hierarchies;
        private bool _IsInEdition;
        private string _NomEnCoursRenommage;

        /// <summary>
        /// The property names are resolved once for the type and then reused by every
        /// OnPropertyChanged call in the setters below.
        /// </summary>
        private static readonly string NomPropertyName = ReflexionHelper<DossierPubliedHierarchieVM>.GetNomMembreAvecAjout<string>(e => e.Nom);
        private static readonly string IsInEditionPropertyName = ReflexionHelper<DossierPubliedHierarchieVM>.GetNomMembreAvecAjout<bool>(e => e.IsInEdition);
        private static readonly string NomEnCoursRenommagePropertyName = ReflexionHelper<DossierPubliedHierarchieVM>.GetNomMembreAvecAjout<string>(e => e.NomEnCoursRenommage);
        private static readonly string IsTrouvedPropertyName = ReflexionHelper<DossierPubliedHierarchieVM>.GetNomMembreSansAjout<bool>(e => e.IsTrouved);
        private static readonly string IsTrouvedOuEnfantIsTrouvedPropertyName = ReflexionHelper<DossierPubliedHierarchieVM>.GetNomMembreSansAjout<bool>(e => e.IsTrouvedOuEnfantIsTrouved);

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="objet"><see cref="DossierPublied"/></param>
        /// <param name="pProjetData"><see cref="ProjetDataDC"/></param>
        /// <param name="pUndoRedoManager"><see cref="UndoRedoManager"/></param>
        /// <param name="pSelecteur"><see cref="ISelecteur"/>.</param>
        internal DossierPubliedHierarchieVM(DossierPublied objet, ProjetDataDC pProjetData, UndoRedoManager pUndoRedoManager, ISelecteur pSelecteur)
                                    : base(objet, pSelecteur)
        {
            _ProjetData = pProjetData;
            _Hierarchies = new ObservableCollection<HierarchieVM>();

            // Null entries are skipped, so Hierarchies can hold fewer items than
            // ObjetBinded.Modeles.
            foreach (Modele lModele in ObjetBinded.Modeles)
            {
                if (lModele != null)
                {
                    ItemModeleDataVM lItemModeleDataHierarchieVM = new ItemModeleDataVM(lModele, pProjetData, pUndoRedoManager, pProjetData, pSelecteur);
                    // The right comes from three inputs: the item's own Droit, the user logged in
                    // the project's global context, and the project object.
                    lItemModeleDataHierarchieVM.DroitUtilisateurLogued = DroitChecker.GetDroit(lItemModeleDataHierarchieVM.Droit, pProjetData.GetContexteGlobal().UtilisateurLogged, pProjetData.ObjetBinded);
                    // An item whose computed right equals the default value of its type is hidden
                    // but still added, so it keeps its place in Hierarchies.
                    lItemModeleDataHierarchieVM.IsVisible = lItemModeleDataHierarchieVM.DroitUtilisateurLogued != default;
                    // This folder is the parent of every child hierarchy, which lets children
                    // refer back to the folder.
                    Hierarchies.Add(new HierarchieVM(lItemModeleDataHierarchieVM, this, pSelecteur));
                }
            }
        }

        /// <inheritdoc />
        public string Nom
        {
            get { return ObjetBinded.Nom; }
            // Writes straight to the bound folder and raises the notification even when the value
            // is unchanged.
            set
            {
                ObjetBinded.Nom = value;
                OnPropertyChanged(NomPropertyName);
            }
        }

        /// <inheritdoc />
        public bool IsInEdition
        {
            get { return _IsInEdition; }
            set
            {
                _IsInEdition = value;
                OnPropertyChanged(IsInEditionPropertyName);
            }
        }

        /// <inheritdoc />
        public string NomEnCoursRenommage
        {
            get { return _NomEnCoursRenommage; }
            set
            {
                _NomEnCoursRenommage = value;
                OnPropertyChanged(NomEnCoursRenommagePropertyName);
            }
        }

        /// <inheritdoc />
        public ObservableCollection<HierarchieVM> Hierarchies
        {
            get { return _Hierarchies; }
        }

        /// <summary>   le parent</summary>
        IMyGroupe IMyComposite.Parent
        {
            get
            {
                // A null parent marks the folder as the top of the composite structure, so upward
                // walks stop here.
                return null;
            }
        }

        /// <summary>   Liste des hiérarchies du dossier.</summary>
        System.Collections.IList IMyGroupe.Liste
        {
            get
            {
                // Returns the same collection instance, so changes made through the IList also
                // show in Hierarchies.
                return Hierarchies;
            }
        }

        #region IEditable

        private ICommand _AppliquerRenommageCommand;
        /// <summary>    
        /// Commande sur BTN Appliquer du ToolTip "Edition accélérée de la configuration" 
        /// afin d'appliquer le nouveau nom sur l'élément en cours d'édition (ex : <see cref="DossierPublied"/>, ...)
        /// </summary>
        public ICommand AppliquerRenommageCommand
        {
            get
            {
                // Created on first access and then cached, so bindings always receive the same
                // command instance.
                if (_AppliquerRenommageCommand == null)
                {
                    _AppliquerRenommageCommand = new DelegateCommand(OnAppliquerRenommageCommand);
                }
                return _AppliquerRenommageCommand;
            }
        }

        private void OnAppliquerRenommageCommand()
        {
            // The rename itself is carried out by the project data, which receives this view model
            // rather than a bare name.
            _ProjetData.RenommerDossierPublied(this);
        }

        #endregion IEditable

        #region DossierPublied

        #region ArborescenceHelper

        /// <inheritdoc />
        public IElementBringIntoView ParentBringIntoView
        {
            get { return null; }
        }

        /// <inheritdoc />
        public bool IsExpanded
        {
            // The property is write-only: when the tree expands or collapses the node, the change
            // goes to IsOuvert.
            set
            {
                IsOuvert = value;
            }
        }

        /// <inheritdoc />
        public IEnumerable<GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable> ElementArbreEnfants
        {
            get
            {
                // The tree search goes down through the same hierarchies that are shown under the
                // folder.
                return Hierarchies;
            }
        }

        /// <summary>
        /// Starts true so the folder is shown when no search has been run.
        /// </summary>
        private bool _IsTrouved = true;
        /// <inheritdoc />
        public bool IsTrouved
        {
            get
            {
                return _IsTrouved;
            }
            set
            {
                // Returning early on an equal value keeps a search pass from raising a
                // notification for every node it leaves unchanged.
                if (_IsTrouved == value)
                {
                    return;
                }

                _IsTrouved = value;
                OnPropertyChanged(IsTrouvedPropertyName);
            }
        }

        /// <summary>
        /// Also starts true, so the folder's branch is visible before any filtering.
        /// </summary>
        private bool _IsTrouvedOuEnfantIsTrouved = true;
        /// <inheritdoc />
        public bool IsTrouvedOuEnfantIsTrouved
        {
            get
            {
                return _IsTrouvedOuEnfantIsTrouved;
            }
            set
            {
                if (_IsTrouvedOuEnfantIsTrouved == value)
                {
                    return;
                }

                _IsTrouvedOuEnfantIsTrouved = value;
                OnPropertyChanged(IsTrouvedOuEnfantIsTrouvedPropertyName);
            }
        }

        /// <inheritdoc />
        public bool IsMatchRecherche(string valeurRecherched, bool isRechercherGroupe = false)
        {
            // An empty or whitespace search text matches everything, which brings back the full
            // tree.
            if (string.IsNullOrWhiteSpace(valeurRecherched))
            {
                return true;
            }

            // Unless groups are being searched, the folder never matches on its own name.
            if (!isRechercherGroupe)
            {
                return false;
            }

            // The match is a case-insensitive substring test, for example "vent" matches a folder
            // named "Ventes".
            return Nom.Contains(valeurRecherched, StringComparison.OrdinalIgnoreCase);
        }
        #endregion ArborescenceHelper

        #endregion DossierPublied
    }
}
