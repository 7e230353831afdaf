/*
 * Maps each dialog icon value to a picture resource name and to a translated default title,
 * through two extension methods that share the same switch shape; any value they do not list
 * throws ArgumentOutOfRangeException.
 */
using MyCore.FW.Classe;
using System;
using MyTranslation.FW;

namespace GalroVik.FW.MyEnum
{
    public static class CustomDialogIconsHelper
    {
        /// <summary>
        /// None yields null, so callers must handle a dialog with no picture; Check maps to the
        /// "icn_checkrouge" resource rather than to a name built from the value.
        /// </summary>
        public static string GetPictoName(this EnumCustomDialogIcons icon)
        {
            switch (icon)
            {
                case EnumCustomDialogIcons.None:
                    return null;
                case EnumCustomDialogIcons.Information:
                    return "icn_information";
                case EnumCustomDialogIcons.Question:
                    return "icn_question";
                case EnumCustomDialogIcons.Erreur:
                    return "icn_erreur";
                case EnumCustomDialogIcons.Warning:
                    return "icn_warning";
                case EnumCustomDialogIcons.Check:
                    return "icn_checkrouge";
                default:
                    throw new ArgumentOutOfRangeException("icon");
            }
        }

        public static string GetTitreParDefaut(this EnumCustomDialogIcons icon)
        {
            switch (icon)
            {
                // None shares the Information title, so a dialog without an icon still gets a
                // non-null default title.
                case EnumCustomDialogIcons.None:
                case EnumCustomDialogIcons.Information:
                    return Traduction.rs_Information;
                case EnumCustomDialogIcons.Question:
                    return Traduction.rs_Question;
                case EnumCustomDialogIcons.Erreur:
                    return Traduction.rs_Erreur;
                case EnumCustomDialogIcons.Warning:
                    return Traduction.rs_Avertissement;
                case EnumCustomDialogIcons.Check:
                    return Traduction.rs_Validation;
                default:
                    throw new ArgumentOutOfRangeException("icon");
            }
        }
    }
}
