/*
 * Turns the encoding choice into a .NET Encoding and a display label, and lists the choices on
 * offer.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GalroVik.FW.MyEnum
{
    public static class EnumEncodageHelper
    {
        /// <summary>
        /// ANSI1252 and any unlisted value both give code page 1252, so this never throws on an
        /// unknown value; only UTF8 selects Encoding.UTF8.
        /// </summary>
        public static Encoding GetEncoding(this EnumEncodage encodage)
        {
            switch (encodage)
            {
                case EnumEncodage.ANSI1252:
                    return Encoding.GetEncoding(1252);
                case EnumEncodage.UTF8:
                    return Encoding.UTF8;
                default:
                    return Encoding.GetEncoding(1252);
            }
        }

        /// <summary>
        /// Builds a new list on each call, in the order ANSI1252 then UTF8.
        /// </summary>
        public static List<EnumEncodage> GetListeEncodage()
        {
            List<EnumEncodage> liste = new List<EnumEncodage>();

            liste.Add(EnumEncodage.ANSI1252);
            liste.Add(EnumEncodage.UTF8);

            return liste;
        }

        public static String GetLibelle(this EnumEncodage encodage)
        {
            switch (encodage)
            {
                case EnumEncodage.ANSI1252:
                    return "Ansi 1252";
                case EnumEncodage.UTF8:
                    return "UTF-8";
                default:
                    return "Ansi 1252";
            }
        }

    }
}
