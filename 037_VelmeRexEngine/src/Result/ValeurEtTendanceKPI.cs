/*
 * Bundles one value with its variation, gap and completion trends. ResultEngineKPI reads each of
 * the four and copies them into its own separate fields. Any of them may be null, because the
 * constructor stores the arguments as given.
 */
namespace VelmeRex.Engine.Result;

public sealed class ValeurEtTendanceKPI
{
    readonly ResultValue _valeur;
    readonly ResultValue _tendanceVariation;
    readonly ResultValue _tendanceEcart;
    readonly ResultValue _tendanceCompletion;

    public ValeurEtTendanceKPI(ResultValue valeur, ResultValue tendanceVariation, ResultValue tendanceEcart, ResultValue tendanceCompletion)
    {
        _valeur = valeur;
        _tendanceVariation = tendanceVariation;
        _tendanceEcart = tendanceEcart;
        _tendanceCompletion = tendanceCompletion;
    }

    public ResultValue Valeur => _valeur;
    public ResultValue TendanceVariation => _tendanceVariation;
    public ResultValue TendanceEcart => _tendanceEcart;
    public ResultValue TendanceCompletion => _tendanceCompletion;
}
