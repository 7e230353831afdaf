/*
 * Gives the display symbol for a currency mask. A value outside the two handled cases throws
 * ArgumentOutOfRangeException carrying that value.
 */
using System;

namespace MyKernel.RUI.VueModele.Interface
{
    public static class EnumMasqueDeviseHelper
    {
        public static string GetLibelle(this EnumMasqueDevise masqueDevise)
        {
            switch (masqueDevise)
            {
                case EnumMasqueDevise.Euro: return "€";
                case EnumMasqueDevise.UsDollar: return "$";
                default: throw new ArgumentOutOfRangeException(nameof(masqueDevise), masqueDevise, null);
            }
        }
    }
}
