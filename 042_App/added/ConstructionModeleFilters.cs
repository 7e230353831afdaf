using System;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele
{
    /// <summary>A join's two tables, found among the editor's tables by alias.</summary>
    internal sealed class JointureFilter
    {
        internal Jointure Jointure;

        internal bool EstTable1(TableVM table) => table.Alias == Jointure.Table1Id;

        internal bool EstTable2(TableVM table) => table.Alias == Jointure.Table2Id;
    }

    /// <summary>A virtual link's two tables, found among the editor's tables by alias.</summary>
    internal sealed class LienVirtuelFilter
    {
        internal Jointure Lien;

        internal bool EstTable1(TableVM table) => table.Alias == Lien.Table1Id;

        internal bool EstTable2(TableVM table) => table.Alias == Lien.Table2Id;
    }

    /// <summary>A transformed field is a calculated one.</summary>
    internal sealed class ChampDestinationFilter
    {
        internal static readonly ChampDestinationFilter Instance = new ChampDestinationFilter();

        internal static Func<ChampDestinationVM, bool> Predicate;

        internal bool EstChampTransforme(ChampDestinationVM champ) => champ.IsChampCalcule();
    }
}
