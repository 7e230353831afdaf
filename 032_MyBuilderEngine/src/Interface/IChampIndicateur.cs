using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Interface;

namespace MyBuilder.Engine.Interface;

/// <summary>
/// An indicator field aggregates into the SQL query and can also carry rank, percentage, cumulative
/// and difference or variation operations.
/// </summary>
public interface IChampIndicateur : ICopyable, IReadOnlyActivable, IChampSQL, INom, IChampFormule, IReadOnlyChampType, IChampDifferenceVariation
{
    /// <summary> Aggrégation. </summary>
    EnumAgregation Agregation { get; }

    /// <summary> Recupère si l'indicateur est un cumul </summary>
    bool IsCumul { get; }

    /// <summary> Indique s'il est en pourcentage. </summary>
    bool IsPourcentage { get; }

    /// <summary> Récupère du rang par le bas </summary>
    bool IsRangParLeBas { get; }

    /// <summary> Récupère le rang de l'indicateur. </summary>
    /// <returns> Le rang. </returns>
    IReadOnlyOperationIndicateur GetRang();        

    /// <summary> Récupère le pourcentage de l'indicateur. </summary>
    /// <returns> Le pourcentage. </returns>
    IReadOnlyOperationIndicateur GetPourcentage();

    /// <summary> Récupère le cumul de l'indicateur. </summary>
    /// <returns> Le cumul. </returns>
    IReadOnlyOperationIndicateur GetCumul();

    /// <summary>
    /// Controls whether zero values are shown for this indicator or left out of the display.
    /// </summary>
    bool IsAfficherZero { get; }

    bool IsAfficherVide { get; }

    bool IsChampDeReportFinal { get; }

    bool IsChampDeSousReport { get; }

    /// <summary>
    /// Turns the indicator's settings into the execution-side calculation that the engine runs.
    /// </summary>
    ICalculExecution ToCalculExecution();

    bool IsRang { get; }
}
