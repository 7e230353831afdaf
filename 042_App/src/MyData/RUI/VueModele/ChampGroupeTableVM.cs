using MyData.BI;
using MyData.RUI.MyTableur.Data;
using MyData.RUI.VueModele.Interface;
using GalroVik.FW;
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

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Représente un groupe de Données dans le contexte destination (hérite de ChampBaseTableBaseVM). <br />
    /// </summary>
    /// <remarks>
    /// <para>
    /// Le ViewModele du "ChampGroupe".
    /// <br />
    /// Il contient une liste d'enfants <see cref="ChampBaseTableBaseVM" />, ce qui permet de structurer des données en sous-niveaux (par exemple dans un format JSON/XML).
    /// <br />
    /// Ce type est utilisé pour représenter les structures avec multiple niveaux de données.
    /// <br />
    /// Il va s'afficher comme un noeud dans la vue de modèle.
    /// </para>
    /// </remarks>
    /// <seealso cref="ChampBaseTableBaseVM" />
    [System.Diagnostics.DebuggerDisplay("ChampGroupeTableVM ({Nom})")]
    public sealed class ChampGroupeTableVM : ChampBaseTableBaseVM, IChampGroupeVM, IMyGroupeVM, ChampGroupeTarget, IMyGroupe<ChampBaseTableBaseVM, ChampGroupeTableVM, ObservableCollectionAddRange<ChampBaseTableBaseVM>>
    {
        #region Champs privés.

        /// <summary>
        /// Liste contenant les enfants de ce groupe de Données.
        /// </summary>
        private readonly ObservableCollectionAddRange<ChampBaseTableBaseVM> _Liste;

        #endregion Champs privés.

        #region Constructeur.

        /// <summary>
        /// Créer une nouvelle instance de Modèle data table.
        /// </summary>
        /// <param name="modele">Le modèle.</param>
        /// <param name="champGroupe">Le champ groupe bindé.</param>
        /// <param name="tableVM">La table.</param>
        /// <param name="selecteur">Le selecteur.</param>
        /// <param name="champGroupeParent">Le groupe de champ parent.</param>
        internal ChampGroupeTableVM(Modele modele, ChampGroupe champGroupe, ITableVM tableVM, ISelecteur selecteur, ChampGroupeTableVM champGroupeParent)
            : base(modele, champGroupe, tableVM, selecteur, champGroupeParent)
        {
            // Children are created through ChampTableFilters with this group as parent, so nested
            // groups build their own subtrees recursively; the list is filled first so the
            // observable collection starts complete.
            List<ChampBaseTableBaseVM> list = new List<ChampBaseTableBaseVM>();

            foreach (var itemChampBase in champGroupe.Liste)
            {
                ChampBaseTableBaseVM fille = ChampTableFilters.CreateChampVM(modele, itemChampBase, tableVM, this, selecteur);
                list.Add(fille);
            }
            // Assigned after all children exist; a child reading its parent's Liste during its own
            // construction would still find it unset.
            this._Liste = new ObservableCollectionAddRange<ChampBaseTableBaseVM>(list);
        }

        #endregion Constructeur.

        #region Properties.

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
        /// Non-generic access to the same collection for the untyped group interface.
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
        public ObservableCollectionAddRange<ChampBaseTableBaseVM> Liste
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
        public IEnumerable<ChampBaseTableBaseVM> Enumerer()
        {
            // Unlike the destination group, the tree walk is delegated to ChampTableFilters with
            // false as the second argument; the returned sequence depends on that helper, not on
            // the direct children alone.
            return ChampTableFilters.CreateChampVM(this.Liste, false);
        }

        #region IEnumerable

        /// <summary>
        /// Méthode pour récupérer l'énumérateur de la liste.
        /// </summary>
        /// <returns>
        /// Un IEnumerator{IChampVM}
        /// </returns>
        public IEnumerator<ChampBaseTableBaseVM> GetEnumerator()
        {
            // Only direct children are enumerated here.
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
    }
}
