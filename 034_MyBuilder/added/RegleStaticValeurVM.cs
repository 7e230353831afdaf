using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele;

/// <summary>
/// Rule on a value fixed when the rule is made: it fails while the value still bears the given label, with the
/// given message (a report field whose name still carries the obsolete label must be renamed).
/// </summary>
public sealed class RegleStaticValeurVM : RegleBase
{
    private readonly string _valeur;
    private readonly string _etiquette;
    private readonly string _message;

    internal RegleStaticValeurVM(string valeur, string etiquette, string message)
    {
        _valeur = valeur;
        _etiquette = etiquette;
        _message = message;
        Verifier();
    }

    protected override void InternalVerifier()
    {
        IsRespected = string.IsNullOrEmpty(_etiquette) || _valeur == null || !_valeur.Contains(_etiquette);
        Description = IsRespected ? string.Empty : _message;
    }
}
