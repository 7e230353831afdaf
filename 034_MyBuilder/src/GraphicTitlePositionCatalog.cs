/*
 * Builds, once in the static constructor, a list of every EnumPositionTitreGraphique value
 * returned by EnumHelper. The list is ready before the class is first used.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI;
using MyBuilder.RUI.Service;
using GalroVik.FW.Helper;
using MyTableur.FW.FW.MyEnum;
using System.Collections.Generic;

internal static partial class GraphicTitlePositionCatalog
	{
		private static readonly List<EnumPositionTitreGraphique> _positions;

		static GraphicTitlePositionCatalog()
		{
			_positions = new List<EnumPositionTitreGraphique>();
			foreach (EnumPositionTitreGraphique item in EnumHelper.GetValeurs<EnumPositionTitreGraphique>())
			{
				GetPositions().Add(item);
			}
		}
	}
