using System.Drawing;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Format de cellule en lecture seule ; une valeur nulle laisse le style du tableur.
	/// </summary>
	public partial interface IReadOnlyFormat
	{
		string FontName { get; }

		Color? BackColor { get; }

		Color? ForeColor { get; }

		Color? BorderColor { get; }

		Color? TotalColor { get; }

		Color? PositiveColor { get; }

		Color? NegativeColor { get; }

		bool? IsItalic { get; }

		bool? IsSouligne { get; }

		bool? IsGras { get; }

		int? Size { get; }

		bool? IsBarre { get; }

		EnumAlignementVertical? Vert { get; }

		EnumAlignementHorizontal? Horz { get; }

		int? Degre { get; }

		bool? RenvoiL { get; }

		EnumEpaisseurBordure? BordIH { get; }

		EnumEpaisseurBordure? BordIV { get; }

		EnumEpaisseurBordure? BordD { get; }

		EnumEpaisseurBordure? BordG { get; }

		EnumEpaisseurBordure? BordB { get; }

		EnumEpaisseurBordure? BordH { get; }

		string IdentifiantPourExecution { get; }

		bool IsDrillable { get; }

		bool IsSecondaryDrillable { get; }
	}
}
