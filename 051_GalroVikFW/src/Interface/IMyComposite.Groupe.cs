using System.Collections;
using System.Collections.Generic;

namespace GalroVik.FW.Interface
{
    public partial interface IMyGroupe
    {
        /// <summary>Direct children of the group.</summary>
        IList Liste { get; }
    }

    public partial interface IMyComposite<C, G, L>
    {
        /// <summary>Group holding the element, typed (null at the root).</summary>
        new G? Parent { get; }
    }

    public partial interface IMyGroupe<C, G, L>
    {
        /// <summary>Direct children of the group, typed.</summary>
        new L Liste { get; }

        /// <summary>Every element below the group.</summary>
        IEnumerable<C> Enumerer();
    }
}
