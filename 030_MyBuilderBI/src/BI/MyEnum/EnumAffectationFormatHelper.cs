/*
 * Turns each format-assignment choice into its translated label through an extension method, so
 * the choice can be shown in the user's language.
 */
using System;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.MyEnum
{
    public static class EnumAffectationFormatHelper
    {
        #region Methods

        public static string GetLibelle(this EnumAffectationFormat enumAffectationFormat)
        {
            // Only the three listed values have a label; any other value, such as a cast integer,
            // throws.
            return enumAffectationFormat switch
            {
                EnumAffectationFormat.Affecter => Traduction.rs_AppliquerFormat,
                EnumAffectationFormat.NePasAffecter => Traduction.rs_NePasAppliquerFormat,
                EnumAffectationFormat.AffecterExecution => Traduction.rs_AppliquerFormatExecution,
                _ => throw new ArgumentOutOfRangeException(nameof(enumAffectationFormat), enumAffectationFormat, null),
            };
        }
        #endregion


    }
}
