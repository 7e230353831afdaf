/*
 * A record read as a list of values that also exposes a read-only list of detail records.
 */
using System.Collections.Generic;

namespace MyKernel.BI.Execution.Classe
{
    public interface IReadOnlyEnregistrement : IReadOnlyList<object>
    {
        IReadOnlyList<IReadOnlyEnregistrement> DetailGroupeAutre { get; }
    }
}
