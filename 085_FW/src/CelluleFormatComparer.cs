/*
 * Treats two cells as equal when they have the same format and the same Disposition. The
 * constructor flag picks whether that format is FormatSecondaire or Format. Cells with no format
 * compare equal whatever their Disposition.
 */
using System.Collections.Generic;
using GalroVik.FW.Diagnostics;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

internal sealed class CelluleFormatComparer : IEqualityComparer<IReadOnlyCelluleTableur>
{
	private readonly bool _isFormatSecondaire;
	internal CelluleFormatComparer(bool isFormatSecondaire)
	{
		_isFormatSecondaire = isFormatSecondaire;
	}
	public bool Equals(IReadOnlyCelluleTableur? x, IReadOnlyCelluleTableur? y)
	{
		ChronometreManager.NouvelAppel(this, nameof(Equals));
		var xformat = _isFormatSecondaire
			? x.FormatSecondaire
			: x.Format;
		var yformat = _isFormatSecondaire
			? y.FormatSecondaire
			: y.Format;

		// A null format on both sides skips the Disposition test. This matches GetHashCode
		// returning 0 for a null format, so two cells with null Format and different Disposition
		// are equal and hash alike.
		return object.Equals(xformat, yformat)
				&& (x.Disposition == y.Disposition
					|| xformat == null);
	}

	public int GetHashCode(IReadOnlyCelluleTableur? obj)
	{
		ChronometreManager.NouvelAppel(this, nameof(GetHashCode));
		var format = _isFormatSecondaire
			? obj.FormatSecondaire
			: obj.Format;
		return format != null
			? MyCore.FW.Helper.HashCodeHelper.GetHashCode(format, obj.Disposition)
			: 0;
	}
}
