/*
 * Gives per-backend constants for EnumTableur values. Each listed backend maps to a display label
 * and a maximum drop-down list length.
 */
using System;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Classe
{
	public static class EnumTableurHelper
	{
		/// <summary>
		/// Returns a fixed label string for each of the six listed values.
		/// </summary>
		public static string GetLibelle(this EnumTableur tableur)
		{
			switch (tableur)
			{
				case EnumTableur.Excel:
					return "Excel Office";
				case EnumTableur.DevExpressDocServer:
					return "DevExpress DocumentServer";
				case EnumTableur.EPPlus:
					return "EPPlus";
				case EnumTableur.Spire:
					return "Spire.xls";
				case EnumTableur.Page:
					return "Opus";
				case EnumTableur.Bouchon:
					return "Bouchon";
				
				default:
					// Any value outside the six listed ones throws ArgumentOutOfRangeException,
					// including a member newly added to EnumTableur.
					throw new ArgumentOutOfRangeException(nameof(tableur), tableur, null);
			}
		}

		/// <summary>
		/// Returns 255 for every listed backend. Keeping a separate case for each means an unlisted
		/// value still throws rather than getting a default.
		/// </summary>
		public static int GetLongueurMaxListeDeroulante(this EnumTableur tableur)
		{
			switch (tableur)
			{
				case EnumTableur.Excel:
					return 255;
				case EnumTableur.EPPlus:
					return 255;
				case EnumTableur.Spire:
					return 255;
				case EnumTableur.DevExpressDocServer:
					return 255;
				case EnumTableur.Page:
					return 255;
				case EnumTableur.Bouchon:
					return 255;
				
				default:
					throw new ArgumentOutOfRangeException(nameof(tableur), tableur, null);
			}
		}
	}
}
