/*
 * Shows an integer as text through a lookup table of replacements, falling back to the value's own
 * text for integers missing from the table and for other values.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MyCore.FW.Classe;
using MyCore.FW.Helper;

[ComplexType]
public sealed class ConverterIntToString : IValueConverter
{
	/// <summary>
	/// Holds the very dictionary passed to the constructor, so later changes made to it by its
	/// owner show up here; the parameterless constructor gives an empty table, so every value falls
	/// through.
	/// </summary>
	private readonly Dictionary<Int32, String> _Correspondances;

	internal ConverterIntToString()
	{
		this._Correspondances = new Dictionary<int, string>();
	}

	internal ConverterIntToString(Dictionary<Int32, String> correspondances)
	{
		this._Correspondances = correspondances;
	}

	private Dictionary<Int32, String> Correspondances
	{
		get { return this._Correspondances; }
	}

	public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
	{
		if (value is int val)
		{
			if (this.Correspondances.TryGetValue(val, out string res))
			{
				return res;
			}
		}

		// Non-int values and unmatched ints go through ToSecureString with String.Empty as its
		// argument.
		return value.ToSecureString(String.Empty);
	}

	[NotLocalizable("NIE => Rien")]
	public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
	{
		// Returning UnsetValue makes a two-way binding leave its source unchanged.
		return DependencyProperty.UnsetValue;
	}
}
