/*
 * Caches every segment position in a list built once by the static constructor, and turns each
 * supported position into its translated label.
 */
using GalroVik.FW.Helper;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyBuilder.BI.BI.MyEnum
{
    public static class EnumPositionSegmentHelper
    {
        #region Fields

        private static readonly List<EnumPositionSegment> _positionsSegment;

        #endregion

        #region Constructors

        static EnumPositionSegmentHelper()
        {
            // Built once, on the first use of the class. PositionsSegment returns this same list
            // instance, so a change made to it through that property is seen by every later
            // caller.
            _positionsSegment = EnumHelper.GetValeurs<EnumPositionSegment>().ToList();
        }

        #endregion

        #region Properties

        public static List<EnumPositionSegment> PositionsSegment=> _positionsSegment;
        #endregion

        #region Methods

        public static string GetLibelle(this EnumPositionSegment positionSegment)
        {
            // Only EnHaut and AGauche have a label; any other value throws.
            return positionSegment switch
            {
                EnumPositionSegment.EnHaut => Traduction.rs_SegmentAuDessus,
                EnumPositionSegment.AGauche => Traduction.rs_SegmentAGauche,
                _ => throw new ArgumentOutOfRangeException(nameof(positionSegment)),
            };
        }
        #endregion
    }
}
