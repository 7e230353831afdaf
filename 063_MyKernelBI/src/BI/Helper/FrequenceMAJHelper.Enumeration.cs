/*
 * Lazily yields the selectable update frequencies, always daily, weekly, then monthly, on each
 * enumeration.
 */
using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Helper
{
	public static partial class FrequenceMAJHelper
	{
		#region Methodes Fonctions

		public static IEnumerable<EnumFrequenceMAJ> GetListeTypeConnexion()
		{
			yield return EnumFrequenceMAJ.Quotidienne;
			yield return EnumFrequenceMAJ.Hebdomadaire;
			yield return EnumFrequenceMAJ.Mensuelle;
		}

		#endregion
	}
}
