using System;

namespace App.Views
{
    /// <summary>
    /// Six values read back as Item1 to Item6, as the main window's map demo sorts and paints them.
    /// </summary>
    internal sealed class Sextuple<T1, T2, T3, T4, T5, T6> : Tuple<T1, T2, T3, T4, T5, T6>
    {
        internal Sextuple(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5, T6 item6)
            : base(item1, item2, item3, item4, item5, item6)
        {
        }
    }
}
