/*
 * Flattens a main value and up to two comparison bundles into separate read-only fields, with
 * optional symbol and formatting choices and a title. Each comparison is copied as four values:
 * value, variation, gap and completion. The fields are set once in the constructor and are read
 * through matching properties.
 */
using VelmeRex.BI.MyEnum;

namespace VelmeRex.Engine.Result;
public sealed class ResultEngineKPI
{
    readonly ResultValue _valeurPrincipale;
    readonly ResultValue _comparaison1Valeur;
    readonly ResultValue _comparaison1Variation;
    readonly ResultValue _comparaison1Ecart;
    readonly ResultValue _comparaison1Completion;
    readonly ResultValue _comparaison2Valeur;
    readonly ResultValue _comparaison2Variation;
    readonly ResultValue _comparaison2Ecart;
    readonly ResultValue _comparaison2Completion;
    /// <summary>
    /// The nullable enums mean "not set" when null; nothing here substitutes a default.
    /// </summary>
    readonly EnumSensSymbole? _tendanceSymbole;
    readonly EnumMiseEnForme? _miseEnFormePrincipale;
    readonly EnumMiseEnForme? _comparaison1MiseEnFormeTendance;
    readonly EnumMiseEnForme? _comparaison2MiseEnFormeTendance;
    readonly string _titre;

    /// <summary>
    /// The secondary bundle fills the Comparaison1 fields and the tertiary bundle fills the
    /// Comparaison2 fields, so the argument order decides which comparison is which.
    /// </summary>
    public ResultEngineKPI(ResultValue valeurPrincipale, ValeurEtTendanceKPI valeurSecondaire, ValeurEtTendanceKPI valeurTertiaire,
        EnumSensSymbole? tendanceSymbole, EnumMiseEnForme? miseEnFormePrincipale, EnumMiseEnForme? comparaison1MiseEnFormeTendance, EnumMiseEnForme? comparaison2MiseEnFormeTendance, string titre)
    {
        _valeurPrincipale = valeurPrincipale;
        // The null-conditional reads make a missing bundle harmless: passing null for
        // valeurSecondaire leaves all four Comparaison1 fields null instead of throwing. Passing
        // only valeurTertiaire leaves Comparaison1 empty and fills Comparaison2.
        _comparaison1Valeur = valeurSecondaire?.Valeur;
        _comparaison1Variation = valeurSecondaire?.TendanceVariation;
        _comparaison1Ecart = valeurSecondaire?.TendanceEcart;
        _comparaison1Completion = valeurSecondaire?.TendanceCompletion;
        _comparaison2Valeur = valeurTertiaire?.Valeur;
        _comparaison2Variation = valeurTertiaire?.TendanceVariation;
        _comparaison2Ecart = valeurTertiaire?.TendanceEcart;
        _comparaison2Completion = valeurTertiaire?.TendanceCompletion;
        _tendanceSymbole = tendanceSymbole;
        _miseEnFormePrincipale = miseEnFormePrincipale;
        _comparaison1MiseEnFormeTendance = comparaison1MiseEnFormeTendance;
        _comparaison2MiseEnFormeTendance = comparaison2MiseEnFormeTendance;
        _titre = titre;            
    }

    public ResultValue ValeurPrincipale => _valeurPrincipale;
    public ResultValue Comparaison1Valeur => _comparaison1Valeur;
    public ResultValue Comparaison1Variation => _comparaison1Variation;
    public ResultValue Comparaison1Ecart => _comparaison1Ecart;
    public ResultValue Comparaison1Completion => _comparaison1Completion;
    public ResultValue Comparaison2Valeur => _comparaison2Valeur;
    public ResultValue Comparaison2Variation => _comparaison2Variation;
    public ResultValue Comparaison2Ecart => _comparaison2Ecart;
    public ResultValue Comparaison2Completion => _comparaison2Completion;
    public EnumSensSymbole? TendanceSymbole => _tendanceSymbole;
    public EnumMiseEnForme? MiseEnFormePrincipale => _miseEnFormePrincipale;
    public EnumMiseEnForme? Comparaison1MiseEnFormeTendance => _comparaison1MiseEnFormeTendance;
    public EnumMiseEnForme? Comparaison2MiseEnFormeTendance => _comparaison2MiseEnFormeTendance;
    public string Titre => _titre;
}
