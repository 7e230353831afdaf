using System.Collections.Generic;
using System.Linq;
using Dialogs;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;

namespace MyPage.RUI.VueModele
{
    public sealed partial class MyObservableBlocsCollection
    {
        internal void AddRange(IEnumerable<IBlocVM> blocs)
        {
            foreach (IBlocVM bloc in blocs.ToList())
            {
                Add(bloc);
            }
        }

        internal void RemoveRange(IEnumerable<IBlocVM> blocs)
        {
            foreach (IBlocVM bloc in blocs.ToList())
            {
                Remove(bloc);
            }
        }

        /// <summary>The blocks are read again from the tab's model list.</summary>
        internal void PeuplerCollection()
        {
            bool isInitialisationSav = _isInitialisation;
            _isInitialisation = true;
            Clear();
            _isInitialisation = isInitialisationSav;
            OnCholloectionOrElemntChangingOrSelect();
        }

        /// <summary>
        /// The ghost cells to drop (covered by a block or outside the tab's rows and columns) and
        /// those to add (one for each cell of the tab, from row 0 and column 0, that nothing covers).
        /// </summary>
        private ItemPair GetBlocsRetourToRemoveFromBlocsListWithPositionLigne1Colonne1(int colonnes, int lignes, SelecteurMultiple<IBlocVM> selecteur)
        {
            HashSet<GridPosition> couvertes = this.Where(b => !b.IsFantome).SelectMany(b => b.GetBlocsInSpan()).ToHashSet();
            List<GhostCellVM> fantomes = this.OfType<GhostCellVM>().ToList();
            List<GhostCellVM> aRetirer = fantomes.Where(f => f.Ligne >= lignes || f.Colonne >= colonnes || couvertes.Contains(new GridPosition(f.Ligne, f.Colonne))).ToList();
            HashSet<GridPosition> restantes = fantomes.Except(aRetirer).Select(f => new GridPosition(f.Ligne, f.Colonne)).ToHashSet();
            List<GhostCellVM> aAjouter = new List<GhostCellVM>();
            for (int ligne = 0; ligne < lignes; ligne++)
            {
                for (int colonne = 0; colonne < colonnes; colonne++)
                {
                    GridPosition position = new GridPosition(ligne, colonne);
                    if (!couvertes.Contains(position) && !restantes.Contains(position))
                    {
                        aAjouter.Add(new GhostCellVM(selecteur, ligne, colonne));
                    }
                }
            }
            return new ItemPair(aRetirer, aAjouter);
        }
    }
}
