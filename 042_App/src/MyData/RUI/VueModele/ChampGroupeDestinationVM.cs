using MyData.RUI.MyTableur.Data;
using GalroVik.FW.Interface;
using GalroVik.RUI.MyDragAndDrop;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Représente un groupe de Données dans le contexte destination (hérite de ChampBaseDestinationBaseVM). <br />
    /// </summary>
    /// <remarks>
    /// <para>
    /// Le ViewModele du "ChampGroupe".
    /// <br />
    /// Il contient une liste d'enfants <see cref="ChampBaseDestinationBaseVM" />, ce qui permet de structurer des données en sous-niveaux (par exemple dans un format JSON/XML).
    /// <br />
    /// Ce type est utilisé pour représenter les structures avec multiple niveaux de données.
    /// <br />
    /// Il va s'afficher comme un noeud dans la vue de modèle.
    /// </para>
    /// </remarks>
    /// <seealso cref="ChampBaseDestinationBaseVM" />
    [System.Diagnostics.DebuggerDisplay("ChampGroupeDestinationVM : Nom ({Nom})")]
    public sealed class ChampGroupeDestinationVM : ChampBaseDestinationBaseVM, IChampGroupeVM, IMyGroupeVM, ChampGroupeTarget, IMyGroupe<ChampBaseDestinationBaseVM, ChampGroupeDestinationVM, ObservableCollectionAddRange<ChampBaseDestinationBaseVM>>
    {
        #region Champs privés.

        /// <summary>
        /// Construction du modèle data associée à il y a plus haut dans les parents.
        /// </summary>
        private readonly ConstructionModeleVM _ConstructionModeleDataVM;

        /// <summary>
        /// Liste contenant les enfants de ce groupe de Données.
        /// </summary>
        private readonly ObservableCollectionAddRange<ChampBaseDestinationBaseVM> _Liste;

        #endregion Champs privés.

        #region Constructeur.

        /// <summary>
        /// Créer une nouvelle instance de Modèle data.
        /// </summary>
        /// <param name="champGroupe">Le champ groupe bindé.</param>
        /// <param name="constructionModeleDataVM">Construction du modèle data associée à il y a plus haut dans les parents.</param>
        /// <param name="selecteur">Le selecteur.</param>
        /// <param name="gestionnaireChamp">Le gestionnaire de champ.</param>
        /// <param name="projet">Le projet.</param>
        internal ChampGroupeDestinationVM(ChampGroupe champGroupe, ConstructionModeleVM constructionModeleDataVM, ISelecteur selecteur, IGestionnaireChamp gestionnaireChamp, Projet projet)
        : base(champGroupe, selecteur)
        {
            // Each child view model is built through the factory with this group as its parent, so
            // the whole subtree is created recursively before the group is usable; the children
            // are gathered in a plain list first so the observable collection starts filled
            // instead of raising one change per child.
            List<ChampBaseDestinationBaseVM> list = new List<ChampBaseDestinationBaseVM>();
            foreach (var itemChampBase in champGroupe.Liste)
            {
                ChampBaseDestinationBaseVM fille = ChampDestinationFactory.Fabrique(itemChampBase, this, constructionModeleDataVM, selecteur, gestionnaireChamp, projet);
                list.Add(fille);
            }
            // The list is assigned only after every child exists; a child constructor that reads
            // its parent's Liste during construction would still see it unset at this point.
            this._Liste = new ObservableCollectionAddRange<ChampBaseDestinationBaseVM>(list);
            // The construction model is stored after the children are built, so a child that asks
            // this group for ConstructionModeleDataVM while being created gets no value from it
            // yet.
            this._ConstructionModeleDataVM = constructionModeleDataVM;
            // The uniqueness rule compares this group's name only with sibling groups returned by
            // GetFrereEnAlerteUnicite; non-group fields sharing the same name are not checked by
            // this rule.
            NomUniqueDansListe<ChampGroupeDestinationVM> regleNomUneque = new NomUniqueDansListe<ChampGroupeDestinationVM>(this, GetFrereEnAlerteUnicite);
            this.Regles.Add(regleNomUneque);
        }

        #endregion Constructeur.

        #region Properties.

        /// <summary>
        /// Construction du modèle data associée à il y a plus haut dans les parents.
        /// </summary>
        public ConstructionModeleVM ConstructionModeleDataVM
        {
            get { return _ConstructionModeleDataVM; }
        }

        /// <summary>
        /// Le vrai champ groupe bindé de la vm.
        /// </summary>
        public override ChampGroupe ObjetBinded
        {
            get
            {
                return (ChampGroupe)base.ObjetBinded;
            }
        }

        /// <summary>
        /// Untyped view of the same collection for the non-generic group interface; callers going
        /// through it share the instance returned by Liste.
        /// </summary>
        IList IMyGroupe.Liste
        {
            get
            {
                return this.Liste;
            }
        }

        /// <summary>
        /// Liste contenant les enfants de ce groupe de Données.
        /// </summary>
        public ObservableCollectionAddRange<ChampBaseDestinationBaseVM> Liste
        {
            get { return this._Liste; }
        }

        #endregion Properties.

        /// <summary>
        /// Méthode pour énumérer tous les enfant de ce groupe ainsi que les petits enfants et les ascendants.
        /// </summary>
        /// <returns>
        /// Une liste de tous ces groupes.
        /// </returns>
        public IEnumerable<ChampBaseDestinationBaseVM> Enumerer()
        {
            // Walks the whole subtree below this group, not only the direct children returned by
            // the enumerator.
            return ChampVMHelper.EnumererArbreChamp(this.Liste);
        }

        #region IEnumerable
        /// <summary>
        /// Méthode pour récupérer l'énumérateur de la liste.
        /// </summary>
        /// <returns>
        /// Un IEnumerator{ChampBaseDestinationBaseVM}
        /// </returns>
        public IEnumerator<ChampBaseDestinationBaseVM> GetEnumerator()
        {
            // Only direct children are enumerated here; use Enumerer for the full tree.
            return this.Liste.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Liste.GetEnumerator();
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

        #region Pour GetFrereEnAlerteUnicite

        /// <summary>
        /// Retourne la liste de frères soumis à la règle d'unicité.
        /// </summary>
        private IEnumerable<ChampGroupeDestinationVM>? GetFrereEnAlerteUnicite()
        {
            // A group under another group takes its siblings from that parent's children.
            if (this.Parent != null)
            {
                // OfType keeps only groups, so plain fields in the same parent are never part of
                // the name comparison.
                return this.Parent.OfType<ChampGroupeDestinationVM>();
            }
            else
            {
                // A root-level group has no parent, so its siblings are the top-level destination
                // fields of the construction model.
                ConstructionModeleVM? constructionModeleVm = this.ConstructionModeleDataVM;
                if (constructionModeleVm == null)
                {
                    // Null when no construction model is known, so the rule receives no sibling
                    // list at all rather than an empty one.
                    return null;
                }
                else
                {
                    return constructionModeleVm.ChampsDestinations.OfType<ChampGroupeDestinationVM>();
                }
            }
        }

        #endregion Pour GetFrereEnAlerteUnicite
    }
}
