namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Champ segment (slicer) d'un tableau croisé dynamique (030's ChampSegment implements it,
	/// the Excel writer reads it).
	/// </summary>
	public interface IChampSegment
	{
		string NomSegment { get; }

		string IdentifiantSegment { get; }

		bool IsRetourALaLigne { get; }

		bool IsDate { get; }
	}
}
