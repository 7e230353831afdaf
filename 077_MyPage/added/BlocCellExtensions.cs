using System.Collections.Generic;
using System.Linq;
using Dialogs;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;

/// <summary>
/// The dashboard grid's rules on blocks: the rectangle that blocks cover, whether they fill it
/// (a selection merges or loses its rows only then), and the cells that a block spans.
/// </summary>
internal static partial class BlocCellExtensions
{
    internal static Bounds GetBounds(this IEnumerable<IBlocVM> blocs)
        => new Bounds(blocs.Min(b => b.Colonne), blocs.Min(b => b.Ligne), blocs.Max(b => b.Colonne + b.ColonneSpan), blocs.Max(b => b.Ligne + b.LigneSpan));

    /// <summary>Whether the blocks cover their whole rectangle, each cell once.</summary>
    internal static bool IsRectangleRempli(IEnumerable<IBlocVM> blocs)
    {
        if (!blocs.Any())
        {
            return false;
        }
        Bounds bounds = blocs.GetBounds();
        List<GridPosition> cellules = blocs.SelectMany(GetBlocsInSpan).ToList();
        return cellules.Count == bounds.GetLigneSpan() * bounds.GetColonneSpan() && cellules.Distinct().Count() == cellules.Count;
    }

    /// <summary>Each cell of the grid that the block spans.</summary>
    internal static IEnumerable<GridPosition> GetBlocsInSpan(this IBlocVM bloc)
    {
        for (int ligne = bloc.Ligne; ligne < bloc.Ligne + bloc.LigneSpan; ligne++)
        {
            for (int colonne = bloc.Colonne; colonne < bloc.Colonne + bloc.ColonneSpan; colonne++)
            {
                yield return new GridPosition(ligne, colonne);
            }
        }
    }

    /// <summary>The ghost cells that fill the place of the block once it leaves it.</summary>
    internal static IEnumerable<GhostCellVM> GetCellulesFantomes(this IBlocVM bloc, SelecteurMultiple<IBlocVM> selecteur)
        => bloc.GetBlocsInSpan().Select(p => new GhostCellVM(selecteur, p.GetLigne(), p.GetColonne()));
}
