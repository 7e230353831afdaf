using System;
using System.Collections.Generic;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// Orders the programmations of the scheduling list by name, ignoring case.
    /// </summary>
    internal sealed class ProgrammationComparer : IComparer<ProgrammationVM>
    {
        public int Compare(ProgrammationVM? x, ProgrammationVM? y) => StringComparer.CurrentCultureIgnoreCase.Compare(x?.Nom, y?.Nom);
    }
}
