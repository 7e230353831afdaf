/*
 * Produces the translated label for an ordinal position, first to fourth or last, with its first
 * letter in upper case.
 */
using System;
using MyTranslation.FW;

namespace GalroVik.FW.MyEnum
{
    public static class PositionOrdinaleHelper
    {
        public static string GetLibelle(this EnumPositionOrdinale position)
        {
            string sLib;

            switch (position)
            {
                case EnumPositionOrdinale.Premier:
                    sLib = Traduction.rs_Premier;
                    break;
                case EnumPositionOrdinale.Deuxieme:
                    sLib = Traduction.rs_Deuxieme;
                    break;
                case EnumPositionOrdinale.Troisieme:
                    sLib = Traduction.rs_Troisieme;
                    break;
                case EnumPositionOrdinale.Quatrieme:
                    sLib = Traduction.rs_Quatrieme;
                    break;
                case EnumPositionOrdinale.Dernier:
                    sLib = Traduction.rs_Dernier;
                    break;
                default:
                    // Values outside the five handled ones throw instead of returning a label.
                    throw new ArgumentOutOfRangeException("GetLibelle PositionOridnaleHelper : ");
            }

            // Upper-cases only the first character, with the current culture, e.g. a label
            // "deuxième" becomes "Deuxième"; an empty or null label throws here.
            return sLib[0].ToString().ToUpper() + sLib.Substring(1);
        }
    }
}
