/*
 * Keeps the application-wide display mask and separators in static fields and resolves display
 * masks from them, either for a stored mask setting or for a field type's default.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.RUI.Helper
{
    public static class MasqueAffichageVMHelper
    {
        /// <summary>
        /// These fields are null until Initialiser runs, and the resolve methods pass them on
        /// unchanged, so Initialiser must be called first.
        /// </summary>
        private static string _separateurDecimalGlobal;
        private static string _separateurMillierGlobal;
        private static string _masqueGeneral;

        public static void Initialiser(string masqueGeneral, string separateurDecimal, string separateurMillier)
        {
            _separateurDecimalGlobal = separateurDecimal;
            _separateurMillierGlobal = separateurMillier;
            _masqueGeneral = masqueGeneral;
        }

        internal static string ResolveMask(MasqueAffichage info)
        {
            // A custom mask is returned exactly as stored and ignores the global mask and
            // separators.
            if (info.TypeMasque == EnumMasqueAffichage.MasquePersonnalised)
            {
                return info.MasqueNatif;
            }

            return MasqueAffichageHelper.GetMasqueAffichage(info.TypeMasque, _masqueGeneral, _separateurMillierGlobal,
                _separateurDecimalGlobal);
        }

        public static string GetMasqueAffichage(EnumChamp typeChamp)
        {
            // Only the mask type of the field's default is used; the mask and separators come from
            // the globals.
            var masqueAffichage = FabriqueMasqueAffichage.ParDefaut(typeChamp);
            return MasqueAffichageHelper.GetMasqueAffichage(masqueAffichage.TypeMasque, _masqueGeneral,
                _separateurMillierGlobal, _separateurDecimalGlobal);
        }
    }
}
