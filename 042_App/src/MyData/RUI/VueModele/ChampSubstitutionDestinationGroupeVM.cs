using GalroVik.RUI.MyDragAndDrop;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.FW.Interface;
using System.Collections;
using System.Collections.Generic;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Classe de base pour les Champ de Substitution.
    /// </summary>
    public abstract class ChampSubstitutionBaseVM : SelectedBaseVM<ChampBase>, IChampBaseVM<ChampBase>, IMyCompositeVMAvecSetParent<ChampSubstitutionBaseVM, ChampSubstitutionGroupeVM, ObservableCollectionAddRange<ChampSubstitutionBaseVM>>
    {
        #region Properties publique.

        /// <summary>
        /// Récupère son parent.
        /// </summary>
        public ChampSubstitutionGroupeVM? Parent
        {
            get
            {
                return this._Parent;
            }

            // The setter is internal so only this assembly rewires the tree; SetParent is the
            // public entry point.
            internal set
            {
                this._Parent = value;
            }
        }

        /// <summary>
        /// Renvoi l'identifiant.
        /// </summary>
        public string Identifiant
        {
            get
            {
                // Reads straight through to the bound field, so the value follows it with no
                // change notification from this view model.
                return this.ObjetBinded.Identifiant;
            }
        }

        /// <summary>
        /// Renvoi le nom.
        /// </summary>
        public string Nom
        {
            get
            {
                return this.ObjetBinded.Nom;
            }
        }

        #endregion Properties publique.

        #region Champs privés.

        /// <summary>
        /// Parent.
        /// </summary>
        private ChampSubstitutionGroupeVM? _Parent;

        #endregion Champs privés.

        #region Constructeur

        /// <summary>
        /// Créer une nouvelle instance de champ de substitution.
        /// </summary>
        protected ChampSubstitutionBaseVM(ChampBase objetbinded, ISelecteur selecteur)
        : base(objetbinded, selecteur)
        {
        }

        #endregion Constructeur

        /// <summary>
        /// Met à jour le parent.
        /// </summary>
        /// <param name="parent">Le groupe de champ parent.</param>
        public void SetParent(ChampSubstitutionGroupeVM? parent)
        {
            // Changing the parent does not move the item between any Liste collections; the caller
            // must keep Parent and the parent's children in step.
            this.Parent = parent;
        }

        /// <summary>
        /// Exposes the typed parent through the non-generic composite interface; null for a root
        /// item.
        /// </summary>
        IMyGroupe? IMyComposite.Parent
        {
            get
            {
                return this.Parent;
            }
        }
    }

    /// <summary>
    /// Représente un groupe de Substitution (hérite de ChampSubstitutionBaseVM). <br />
    /// </summary>
    /// <seealso cref="ChampSubstitutionBaseVM" />
    public sealed class ChampSubstitutionGroupeVM : ChampSubstitutionBaseVM, IChampGroupeVM, IMyGroupeVM, IMyGroupe<ChampSubstitutionBaseVM, ChampSubstitutionGroupeVM, ObservableCollectionAddRange<ChampSubstitutionBaseVM>>
    {
        #region Champs privés.

        /// <summary>
        /// Le champ bindé.
        /// </summary>
        private readonly ChampGroupe _ChampGroupe;

        /// <summary>
        /// Liste contenant les enfants de ce groupe de Données.
        /// </summary>
        private readonly ObservableCollectionAddRange<ChampSubstitutionBaseVM> _Liste;

        #endregion Champs privés.

        #region Constructeur.

        /// <summary>
        /// Créer une nouvelle instance de Modèle data.
        /// </summary>
        /// <param name="champGroupe">Le champ de base bindé.</param>
        /// <param name="selecteur">Le selecteur.</param>
        /// <param name="element">L'élément obsolète.</param>
        internal ChampSubstitutionGroupeVM(ChampGroupe champGroupe, ISelecteur selecteur, IElementObsolete element)
        : base(champGroupe, selecteur)
        {
            // The group keeps its own typed reference to the bound ChampGroupe, and ObjetBinded
            // returns that reference.
            this._ChampGroupe = champGroupe;

            List<ChampSubstitutionBaseVM> list = new List<ChampSubstitutionBaseVM>();
            foreach (var itemChampBase in champGroupe.Liste)
            {
                // The factory may return null for a child; such children are left out, so Liste
                // can hold fewer items than champGroupe.Liste, and an empty group gives an empty
                // list.
                ChampSubstitutionBaseVM? fille = ChampSubstitutionFactory.Factory(itemChampBase, this, selecteur, element);
                if (fille != null)
                {
                    list.Add(fille);
                }
            }
            // Filled in one go after the loop so the collection raises no per-child notifications
            // at creation.
            this._Liste = new ObservableCollectionAddRange<ChampSubstitutionBaseVM>(list);
        }

        #endregion Constructeur.

        #region Properties.

        /// <summary>
        /// Le vrai champ groupe bindé de la vm.
        /// </summary>
        public ChampGroupe ObjetBinded
        {
            get
            {
                return this._ChampGroupe;
            }
        }

        /// <summary>
        /// Liste contenant les enfants de ce groupe.
        /// </summary>
        public ObservableCollectionAddRange<ChampSubstitutionBaseVM> Liste
        {
            get { return this._Liste; }
        }

        /// <summary>
        /// Untyped view of the same collection for the non-generic group interface.
        /// </summary>
        IList IMyGroupe.Liste
        {
            get
            {
                return this.Liste;
            }
        }

        #endregion Properties.

        #region IEnumerable

        /// <summary>
        /// Méthode pour énumérer tous les enfant de ce groupe ainsi que les petits enfants et les ascendants.
        /// </summary>
        /// <returns>
        /// Une liste de tous ces groupes.
        /// </returns>
        public IEnumerable<ChampSubstitutionBaseVM> Enumerer()
        {
            // Walks the whole subtree, whereas GetEnumerator yields only direct children.
            return ChampVMHelper.EnumererArbreChamp(this.Liste);
        }

        /// <summary>
        /// Méthode pour récupérer l'énumérateur de la liste.
        /// </summary>
        /// <returns>
        /// Un IEnumerator{ChampSubstitutionBaseVM}
        /// </returns>
        public IEnumerator<ChampSubstitutionBaseVM> GetEnumerator()
        {
            return this.Liste.GetEnumerator();
        }

        /// <summary>
        /// Routes through the typed enumerator so both interfaces walk the same collection.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Le nombre d'élément.
        /// </summary>
        /// <returns>
        /// Le nombre d'élément dans la liste.
        /// </returns>
        public int Count
        {
            get { return this.Liste.Count; }
        }

        #endregion IEnumerable
    }
}
