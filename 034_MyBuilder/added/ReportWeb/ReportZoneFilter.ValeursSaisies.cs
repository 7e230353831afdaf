using System.Linq;

internal sealed partial class ReportZoneFilter
{
    /// <summary>
    /// The condition's first operand is typed in the filter's values instead of read from a zone.
    /// </summary>
    internal bool IsValeur1Saisie() => Parent.FiltreValeur?.Valeurs1.Any() == true;

    internal bool IsValeur2Saisie() => Parent.FiltreValeur?.Valeur2.Any() == true;
}
