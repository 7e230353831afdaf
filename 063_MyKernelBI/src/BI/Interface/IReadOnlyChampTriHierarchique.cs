/*
 * Read-only sort settings of a typed field: whether it sorts, the sort kind, the
 * show-without-value flag and a custom value order.
 */
using MyKernel.BI.BI.MyEnum;
using System.Collections.Generic;


namespace MyKernel.BI.BI.Interface
{
    public interface IReadOnlyChampTriHierarchique : IReadOnlyChampType
    {
        bool HasTri { get; }
        EnumTri TypeTri { get; }
        bool IsTriAfficherSansValeur { get; }
        IReadOnlyList<string> ValeurTriPersonnalisteReadOnly { get; }
    }
}
