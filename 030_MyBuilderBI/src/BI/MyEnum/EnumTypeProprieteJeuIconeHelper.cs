/*
 * Turns the icon-set property type, percentage or number, into its translated label; any other
 * value throws with the offending value attached.
 */
using MyTranslation.FW;
using System;

namespace MyBuilder.BI.BI.MyEnum
{
    public static class EnumTypeProprieteJeuIconeHelper
    {
        #region Methods

        public static String GetLibelle(this EnumTypeProprieteJeuIcone typeProprieteJeuIcone)
        {
			return typeProprieteJeuIcone switch
			{
				EnumTypeProprieteJeuIcone.Pourcentage => Traduction.rs_Pourcentage,
				EnumTypeProprieteJeuIcone.Nombre => Traduction.rs_Nombre,
				_ => throw new ArgumentOutOfRangeException(nameof(typeProprieteJeuIcone), typeProprieteJeuIcone, null),
			};
        }
        #endregion
    }
}
