/*
 * Exposes its correspondence tables as a read-only list of TableCorrespondance.
 */
using MyKernel.BI.BI.Classe;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Interface
{
    public interface IReadOnlyTableCorrespondanceOwner
    {
        IReadOnlyList<TableCorrespondance> ReadOnlyTablesCorrespondance { get; }
    }
}
