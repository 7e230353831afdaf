using System.Collections.Generic;

namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// A pivot table to build in the spreadsheet: its source zone, destination, fields and layout (the members the
	/// Excel driver reads, as the builder's TableauCroiseDynamique holds them).
	/// </summary>
	public partial interface ITableauCroiseDynamique
	{
		string Nom { get; }

		string ZoneSource { get; }

		IMyRange CelluleDestination { get; set; }

		List<IChampTcd> ChampsLigne { get; }

		List<IChampTcd> ChampsColonne { get; }

		List<IChampTcd> ChampsIndicateur { get; }

		List<IChampSegment> ChampsSegment { get; }

		bool IsSegmentEnHaut { get; }

		int HauteurSegment { get; }

		int LargeurSegment { get; }

		bool IsTableauCroise { get; }

		bool IsTotauxLigne { get; }

		bool IsTotauxColonne { get; }

		bool? IsSousTotauxHaut { get; set; }

		bool IsIndicateurEnAmont { get; }

		bool IsIndicateurEnLigne { get; }

		bool IsLibelleDimension { get; }
	}
}
