using System.Collections.Generic;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Cellule d'un tableau à écrire dans un tableur.
	/// </summary>
	public partial interface IReadOnlyCelluleTableur
	{
		object Valeur { get; }

		string Masque { get; }

		IReadOnlyFormat Format { get; }

		IReadOnlyFormat FormatSecondaire { get; }

		EnumDisposition? Disposition { get; }

		EnumSensFusion Sens { get; }

		IReadOnlyList<object> ValeursParentes { get; }

		bool IsMerge { get; }

		IReadOnlyCollection<IAlerte> Alertes { get; }

		int NbSparklineLigne { get; }

		int NbSparklineColonne { get; }

		int NbValeursSparkline { get; }

		IReadOnlyZoneValidation ReadOnlyZoneValidation { get; }

		object ValeursZoneValidation { get; }

		int NbValeursSparklineASauter { get; }
	}
}
