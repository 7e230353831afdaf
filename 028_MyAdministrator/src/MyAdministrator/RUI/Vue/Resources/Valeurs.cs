/*
 * Shared static layout values. LargeurCheckAutorisation reuses the library's
 * QuatreVingtCinqDouble, and HauteurItemArbreAutorisation is 20.
 */
using GalroVik.RUI.Vue.Resources;

namespace MyAdministrator.RUI.Vue.Resources
{
    public static class Valeurs
    {
        public static readonly double LargeurCheckAutorisation = GalroVik.RUI.Vue.Resources.Valeurs.QuatreVingtCinqDouble;
        public static readonly double HauteurItemArbreAutorisation = 20;
    }
}
