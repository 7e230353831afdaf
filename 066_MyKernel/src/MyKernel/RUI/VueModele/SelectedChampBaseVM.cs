/*
 * Base view model for one node of a tree of fields built from a ChampBase; the node is either a
 * group (SelectedChampGroupeVM) or a leaf. It keeps the parent group and the parent
 * bring-into-view element given at construction, and it exposes the bound object's Nom and
 * Identifiant. It also carries two flags that a search over the tree can set. The search walks the
 * tree through IsMatchRecherche and ElementArbreEnfants: a group hands over its children, and a
 * leaf reports none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.TextFormatting;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Helper;

namespace MyKernel.RUI.VueModele
{
    public abstract class SelectedChampBaseVM : SelectedBaseVM<MyKernel.BI.BI.Classe.ChampBase>,
                                                IMyCompositeVM<SelectedChampBaseVM, SelectedChampGroupeVM, System.Collections.ObjectModel.ObservableCollection<SelectedChampBaseVM>>,
                                                IElementArborscentRecherchable,
                                                INom,
                                                IIdentifiable
    {
        #region Fields
        private readonly SelectedChampGroupeVM _parent;
        private readonly IElementBringIntoView parentBringIntoView;
		#endregion Fields

		#region Propriétés observables
		/// <summary>
		/// Starts true, so every node counts as found before any search has run. The setter raises
		/// PropertyChanged only when the value actually changes.
		/// </summary>
		private bool isTrouved = true;
        private static readonly string IsTrouvedName = ReflexionHelper<SelectedChampBaseVM>.GetNomMembreSansAjout(_ =>_.IsTrouved);
        public bool IsTrouved
        {
            get => this.isTrouved;
            set 
            {
                if (this.isTrouved == value)
                {
                    return;
                }
                this.isTrouved = value;
                this.OnPropertyChanged(IsTrouvedName);
            }
        }

        /// <summary>
        /// Uses the same true default and the same change-only notification as IsTrouved.
        /// </summary>
        private bool isTrouvedOuEnfantIsTrouved = true;
        private static readonly string IsTrouvedOuEnfantIsTrouvedName = ReflexionHelper<SelectedChampBaseVM>.GetNomMembreSansAjout(_ => _.IsTrouvedOuEnfantIsTrouved);
        public bool IsTrouvedOuEnfantIsTrouved
        {
            get => this.isTrouvedOuEnfantIsTrouved;
            set
            {
                if (this.isTrouvedOuEnfantIsTrouved == value)
                {
                    return;
                }
                this.isTrouvedOuEnfantIsTrouved = value;
                this.OnPropertyChanged(IsTrouvedOuEnfantIsTrouvedName);
            }
        }
		#endregion Propriétés observables

        #region Constructeurs
        protected SelectedChampBaseVM(MyKernel.BI.BI.Classe.ChampBase objetbinded, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur, SelectedChampGroupeVM parent, IElementBringIntoView parentBringIntoView) : base(objetbinded,selecteur)
		{
            this._parent = parent;
            this.parentBringIntoView = parentBringIntoView;
        }
        #endregion Constructeurs

        #region Propriétés d'interface INom
        public string Nom => this.ObjetBinded.Nom;
        #endregion Propriétés d'interface INom

        #region Propriétés d'interface IIdentifiable
        public string Identifiant => this.ObjetBinded.Identifiant;
        #endregion Propriétés d'interface IIdentifiable

        #region Propriétés d'interface IMyEnfant
        public SelectedChampGroupeVM Parent => this._parent;

		IMyGroupe IMyComposite.Parent => this.Parent;
		#endregion Propriétés d'interface IMyEnfant

		#region Propriétés d'interface IMyCompositeVM

		/// <summary>
		/// SelectedChampGroupeVM passes itself to the child conversion helper in this role as well
		/// as parent, so a chain of these links leads up through the groups.
		/// </summary>
		IElementBringIntoView IElementBringIntoView.ParentBringIntoView => parentBringIntoView;

        /// <summary>
        /// Through this interface, expanding a node only sets IsOuvert; no getter is exposed here.
        /// </summary>
        bool IElementBringIntoView.IsExpanded { set => this.IsOuvert = value; }

        #endregion Propriétés d'interface IMyCompositeVM

		#region Methodes d'interface IElementArborscentRecherchable
        /// <summary>
        /// A null or empty search matches every node. Otherwise a group is rejected unless
        /// isRechercherGroupe is true, and a node matches when Nom contains the text, ignoring
        /// case. For example, Nom "CodeClient" searched with "client" gives true, while a group
        /// named "Client" searched with the default false gives false.
        /// </summary>
        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
            if (string.IsNullOrEmpty(recherche))
            {
                return true;
            }
            if (!isRechercherGroupe && this is SelectedChampGroupeVM)
            {
                return false;
            }
            return this.Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Only a group has children to search, and they come from its direct Liste. A leaf returns
        /// an empty collection, which ends the descent.
        /// </summary>
        IEnumerable<IElementArborscentRecherchable> IElementArborscentRecherchable.ElementArbreEnfants => this is SelectedChampGroupeVM groupeVM ? groupeVM.Liste : [];

        #endregion Methodes d'interface IElementArborscentRecherchable
	}
}
