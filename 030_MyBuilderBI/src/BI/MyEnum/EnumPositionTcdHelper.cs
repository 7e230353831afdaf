/*
 * Builds two cached lists of pivot table positions once, in the static constructor: one with every
 * value, and one with every value except AutreFeuille, for preference choices. It also gives each
 * position a translated label, and the AZalralin label depends on whether a listing or a table is
 * placed.
 */
using System;
using System.Collections.Generic;
using GalroVik.FW.Helper;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.MyEnum
{
    public static class EnumPositionTcdHelper
    {
        #region Fields

        private static readonly List<EnumPositionTcd> _positionsTcd;
        /// <summary>
        /// Filled in the same pass as the full list, so its values keep the enum order.
        /// </summary>
        private static readonly List<EnumPositionTcd> _positionsTcdPreference;

        #endregion

        #region Constructors

        static EnumPositionTcdHelper()
        {
            _positionsTcd = new List<EnumPositionTcd>();
            _positionsTcdPreference = new List<EnumPositionTcd>();
            foreach (var positionTcdEnum in EnumHelper.GetValeurs<EnumPositionTcd>())
            {
                // The properties return the fields assigned just above. Those assignments must
                // therefore come first, or this call would fail on a null list.
                PositionsTcd.Add((EnumPositionTcd)positionTcdEnum);

                // AutreFeuille is left out of the preference list only. For example, if the enum
                // holds just the three values labelled below, PositionsTcd gets three of them and
                // PositionsTcdPreference gets two.
                if (positionTcdEnum != EnumPositionTcd.AutreFeuille)
                {
                    PositionsTcdPreference.Add((EnumPositionTcd)positionTcdEnum);
                }
            }
        }

        #endregion

        #region Properties

        public static List<EnumPositionTcd> PositionsTcd => _positionsTcd;

        public static List<EnumPositionTcd> PositionsTcdPreference => _positionsTcdPreference;

        #endregion

        #region Methods

        /// <summary>
        /// isListing changes only the AZalralin label; the other positions ignore it.
        /// </summary>
        public static string GetLibelle(this EnumPositionTcd tcd, bool isListing)
        {
            // AZalralin is worded differently for a listing and for a table; any value not listed
            // throws.
            return tcd switch
            {
                EnumPositionTcd.AZalralin when !isListing => Traduction.rs_AZalralinDuTableau,
                EnumPositionTcd.AZalralin when isListing => Traduction.rs_AZalralinDuListing,
                EnumPositionTcd.NouvelleFeuille => Traduction.rs_SurUneNouvelleFeuille,
                EnumPositionTcd.AutreFeuille => Traduction.rs_SurUneAutreFeuille,
                _ => throw new ArgumentOutOfRangeException(nameof(tcd)),
            };
        }
        #endregion
    }
}
