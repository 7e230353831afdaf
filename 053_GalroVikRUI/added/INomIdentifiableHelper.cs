using System;

namespace GalroVik.RUI.Vue.Helper
{
    /// <summary>
    /// The name under which a window keeps its last position and size (the windows' NomUniquePourSizeForm reads it):
    /// its type's full name, one per window class.
    /// </summary>
    public static class INomIdentifiableHelper
    {
        public static string DonnerNomIdentifiant(Type type) => type.FullName;
    }
}
