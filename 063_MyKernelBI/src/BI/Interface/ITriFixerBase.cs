/*
 * Exposes the custom sort values as an editable List<string>.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.Interface
{
    public interface ITriFixerBase 
    {
        List<string> ValeursTriPersonnalise { get; }
    }
}
