/*
 * Compares field values held as strings by the type of their field, in a chosen direction. Equal
 * strings give 0. rs_Vide sorts first when ascending and last when descending. Other values are
 * converted, so "9" sorts before "10" as Entier but after it by text. Text that does not convert
 * makes Convert throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

internal sealed class FieldSortComparer : IComparer<String>
{
	readonly EnumChamp _TypeChamp;
	readonly ListSortDirection _Direction;

	public FieldSortComparer(EnumChamp typeChamp, ListSortDirection direction)
	{
		_TypeChamp = typeChamp;
		_Direction = direction;
	}

	public Int32 Compare(String x, String y)
	{
		// The sign flips every non-equal result when the direction is Descending.
		Int32 sens = 1;
		if (ListSortDirection.Descending == _Direction)
		{
			sens = -1;
		}
		if (x == y)
		{
			return 0;
		}
		if (x == Traduction.rs_Vide)
		{
			return -1 * sens;
		}
		if (y == Traduction.rs_Vide)
		{
			return sens;
		}
		switch (_TypeChamp)
		{
			case EnumChamp.Booleen:
				return Convert.ToBoolean(x).CompareTo(Convert.ToBoolean(y)) * sens;
			case EnumChamp.Decimal:
				return Convert.ToDouble(x).CompareTo(Convert.ToDouble(y)) * sens;
			case EnumChamp.Entier:
				return Convert.ToInt32(x).CompareTo(Convert.ToInt32(y)) * sens;
			case EnumChamp.Date:
			case EnumChamp.DateHeure:
				return Convert.ToDateTime(x).CompareTo(Convert.ToDateTime(y)) * sens;
			default:
				return String.Compare(x, y, StringComparison.OrdinalIgnoreCase) * sens;
		}
	}
}
