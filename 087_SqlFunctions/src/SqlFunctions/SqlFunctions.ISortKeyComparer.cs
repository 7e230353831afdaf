/*
 * Compares CriteriaTerm values and also exposes its sort key as IQuerySettings.
 */
using System.Collections;
using System.Collections.Generic;
namespace SqlFunctions
{
    internal interface ISortKeyComparer : IComparer<CriteriaTerm> {
        IQuerySettings GetSortKey();
    }
}
