using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Moteur
{
    /// <summary>
    /// Le cœur des opérations d'indicateur (rang, cumul, différence, variation) sur les cellules d'un tableau.
    /// </summary>
    public static partial class MoteurOperation
    {
        /// <summary>
        /// Les opérations que le champ porte, dans l'ordre où le tableau les applique : le cumul, la différence ou la
        /// variation, puis le rang, qui remplace la valeur qu'il classe.
        /// </summary>
        internal static IEnumerable<IReadOnlyOperationIndicateur> GetOperations(IChampIndicateur champ)
        {
            if (champ.IsCumul)
                yield return champ.GetCumul();
            if (champ.IsDifference || champ.IsVariation)
                yield return champ.GetVariationDifference();
            if (champ.IsRang)
                yield return champ.GetRang();
        }

        /// <summary>
        /// Applique l'action à chaque suite de cellules sœurs le long de l'axe de l'opération (les lignes, sauf quand
        /// elle ne référence que les colonnes) ; une opération qui nomme un champ de cet axe ne prend que les cellules
        /// de ce champ.
        /// </summary>
        private static void ApplyOperation(IReadOnlyOperationIndicateur operation, Tableau tableau, IReadOnlyCollection<IChampSousTotal> sousTotaux, IReadOnlyCollection<IChampSousTotal> sousTotauxTotal, Action<IReadOnlyCollection<Cellule>> action)
        {
            bool isLigne = operation.IsReferenceLigne || !operation.IsReferenceColonne;
            IChampSousTotal reference = isLigne ? operation.ReferenceLigne : operation.ReferenceColonne;
            int profondeur = reference == null ? 0 : (isLigne ? sousTotaux : sousTotauxTotal).TakeWhile(champ => champ != reference).Count() + 1;
            foreach (Cellule cellule in tableau.GetCellsWithTotal().Distinct(ReferenceEqualityComparer.Instance).Cast<Cellule>().ToList())
            {
                IReadOnlyList<Cellule> soeurs = isLigne ? cellule.CelluleLigne : cellule.CelluleColonne;
                if (soeurs?.Count > 0 && (profondeur == 0 || (isLigne ? soeurs[0].ProfondeurLigne : soeurs[0].ProfondeurColonne) == profondeur))
                    action(soeurs.ToList());
            }
        }

        /// <summary>
        /// L'action d'une opération sur la valeur de l'indicateur ; aucune pour le pourcentage, que le moteur des totaux
        /// calcule.
        /// </summary>
        private static Action<IReadOnlyCollection<Cellule>> CreateOperationAction(IReadOnlyOperationIndicateur operation, IMyIndex<IChampIndicateur> champIndicateur, bool isLigne)
        {
            IChampIndicateur champ = champIndicateur.Element;
            int index = champIndicateur.Index;
            return operation.GetOperation() switch
            {
                EnumOperation.Rang => cellules => ApplyRanking(cellules.Where(cellule => cellule.Enregistrements.Any()), champ, index),
                EnumOperation.Cumul => cellules => ApplyAggregation(cellules, champ.TypeAvecAgregation, index, false, operation.IsCumulInverted),
                EnumOperation.Difference or EnumOperation.Variation => cellules => ApplyTotals(cellules, champ, index, operation.IsPrecedent, false),
                _ => cellules => { },
            };
        }

        /// <summary>
        /// Les totaux dont la cellule porte la valeur : son propre enregistrement (null), puis chacun de ses
        /// enregistrements de total.
        /// </summary>
        private static IEnumerable<IReadOnlyTotal> GetCellTotals(Cellule cellule) =>
            new IReadOnlyTotal[] { null }.Concat(cellule.EnregistrementsAgregationTotalSsTotal?.Keys.ToList() ?? Enumerable.Empty<IReadOnlyTotal>());
    }

    public sealed partial class Cellule
    {
        /// <summary>
        /// Vrai pour une cellule qui porte la valeur d'une rupture.
        /// </summary>
        internal bool IsValeurRupture() => Disposition == EnumDisposition.RuptureValeur;
    }

    /// <summary>
    /// Un tri sur une valeur de l'enregistrement hors de tout champ : le sens du tri donné, les valeurs comparées
    /// telles quelles (sans type de champ).
    /// </summary>
    internal sealed class TriChampDescriptor(ITriBase tri) : IReadOnlyChampTriHierarchique
    {
        public EnumChamp Type => EnumChamp.Vide;
        public bool HasTri => tri.TypeTri != EnumTri.Aucun;
        public EnumTri TypeTri => tri.TypeTri;
        public bool IsTriAfficherSansValeur => tri.IsAfficherSansValeur;
        public IReadOnlyList<string> ValeurTriPersonnalisteReadOnly => tri.ValeurTriPersonnaliseReadOnly;
    }

    internal static class TotalTypeExtensions
    {
        extension(IReadOnlyTotal total)
        {
            /// <summary>
            /// La sorte du total : Texte pour un total sans agrégation (son libellé seul), SousTotal pour un total
            /// regroupé sur un champ, Ligne sinon.
            /// </summary>
            public EnumTypeTotal TypeTotal => total.AgregationGenerale == EnumAgregation.Aucune ? EnumTypeTotal.Texte
                : total.RegroupementSur != null ? EnumTypeTotal.SousTotal : EnumTypeTotal.Ligne;
        }
    }
}
