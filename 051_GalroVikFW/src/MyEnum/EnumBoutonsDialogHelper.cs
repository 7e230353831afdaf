/*
 * Answers, for a dialog button set, whether it includes a given button: Yes, No, Ok, Cancel or an
 * extra one named Autre. Each extension method lists every set it knows on either the true side or
 * the false side, and any other value reaches the default branch and throws, so adding a set to
 * the enum means adding it to all five switches.
 */
using MyCore.FW.Classe;
using System;

namespace GalroVik.FW.MyEnum
{
    public static class EnumBoutonsDialogHelper
    {
        /// <summary>
        /// True for the three sets that start with Yes; every Ok set and CancelAutre give false.
        /// </summary>
        public static bool IsYes(this EnumBoutonsDialog bouton)
        {
            switch (bouton)
            {
                case EnumBoutonsDialog.YesNo:
                case EnumBoutonsDialog.YesNoCancel:
                case EnumBoutonsDialog.YesNoAutre:
                    return true;

                case EnumBoutonsDialog.Ok:
                case EnumBoutonsDialog.OkCancel:
                case EnumBoutonsDialog.OkAutre:
                case EnumBoutonsDialog.CancelAutre:
                case EnumBoutonsDialog.OKCancelAutre:
                    return false;

                default:
                    // InterneException here and in IsNo, while IsOk, IsCancel and IsAutre throw
                    // ArgumentOutOfRangeException, so a caller catching one type will not catch
                    // the other.
                    throw new InterneException("Il manque le type dans la gestion des EnumBoutonsDialog :" + bouton.ToString());
            }
        }

        /// <summary>
        /// Lists the same true and false sets as IsYes, so the two return the same value for any
        /// known set.
        /// </summary>
        public static bool IsNo(this EnumBoutonsDialog bouton)
        {
            switch (bouton)
            {
                case EnumBoutonsDialog.YesNo:
                case EnumBoutonsDialog.YesNoCancel:
                case EnumBoutonsDialog.YesNoAutre:
                    return true;

                case EnumBoutonsDialog.Ok:
                case EnumBoutonsDialog.OkCancel:
                case EnumBoutonsDialog.OkAutre:
                case EnumBoutonsDialog.CancelAutre:
                case EnumBoutonsDialog.OKCancelAutre:
                    return false;

                default:
                    throw new InterneException("Il manque le type dans la gestion des EnumBoutonsDialog :" + bouton.ToString());
            }
        }

        /// <summary>
        /// Any set containing Ok, including OKCancelAutre, returns true; the Yes sets and
        /// CancelAutre return false.
        /// </summary>
        public static bool IsOk(this EnumBoutonsDialog bouton)
        {
            switch (bouton)
            {
                case EnumBoutonsDialog.Ok:
                case EnumBoutonsDialog.OkCancel:
                case EnumBoutonsDialog.OkAutre:
                case EnumBoutonsDialog.OKCancelAutre:
                    return true;

                case EnumBoutonsDialog.YesNo:
                case EnumBoutonsDialog.YesNoCancel:
                case EnumBoutonsDialog.CancelAutre:
                case EnumBoutonsDialog.YesNoAutre:
                    return false;

                default:
                    throw new ArgumentOutOfRangeException("Il manque le type dans la gestion des EnumBoutonsDialog :" + bouton.ToString());
            }
        }

        /// <summary>
        /// Cancel appears in OkCancel, YesNoCancel, CancelAutre and OKCancelAutre; for example
        /// YesNoCancel gives true here and also true from IsYes.
        /// </summary>
        public static bool IsCancel(this EnumBoutonsDialog bouton)
        {
            switch (bouton)
            {
                case EnumBoutonsDialog.OkCancel:
                case EnumBoutonsDialog.YesNoCancel:
                case EnumBoutonsDialog.CancelAutre:
                case EnumBoutonsDialog.OKCancelAutre:
                    return true;

                case EnumBoutonsDialog.OkAutre:
                case EnumBoutonsDialog.Ok:
                case EnumBoutonsDialog.YesNo:
                case EnumBoutonsDialog.YesNoAutre:
                    return false;

                default:
                    throw new ArgumentOutOfRangeException("Il manque le type dans la gestion des EnumBoutonsDialog :" + bouton.ToString());
            }
        }

        /// <summary>
        /// The four sets whose name ends in Autre give true; the four without it give false.
        /// </summary>
        public static bool IsAutre(this EnumBoutonsDialog bouton)
        {
            switch (bouton)
            {
                case EnumBoutonsDialog.OkAutre:
                case EnumBoutonsDialog.YesNoAutre:
                case EnumBoutonsDialog.CancelAutre:
                case EnumBoutonsDialog.OKCancelAutre:
                    return true;

                case EnumBoutonsDialog.Ok:
                case EnumBoutonsDialog.OkCancel:
                case EnumBoutonsDialog.YesNo:
                case EnumBoutonsDialog.YesNoCancel:
                    return false;

                default:
                    throw new ArgumentOutOfRangeException("Il manque le type dans la gestion des EnumBoutonsDialog :" + bouton.ToString());
            }
        }
    }
}
