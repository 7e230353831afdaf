/*
 * Result wrapper that holds either a value or a list of validation errors. It is built only
 * through Reussi or Erreur, and IsOperationReussie is derived from whether the error list is
 * empty.
 */
using System.Diagnostics.CodeAnalysis;

using FluentValidation.Results;

namespace Extension.Domain.Commun;

public sealed class RetourAvecListCodeErreur<T>
{
    private readonly List<CodeErreur> _erreurs = new();

    private RetourAvecListCodeErreur(T retour) => Retour = retour;

    /// <summary>
    /// Keeps each failure's property name, error code and message as a CodeErreur.
    /// </summary>
    private RetourAvecListCodeErreur(IEnumerable<ValidationFailure> errors) =>
        _erreurs.AddRange(errors.Select(a => new CodeErreur(a.PropertyName, a.ErrorCode, a.ErrorMessage)));

    public static RetourAvecListCodeErreur<T> Reussi(T retour) => new(retour);

    public static RetourAvecListCodeErreur<T> Erreur(IEnumerable<ValidationFailure> errors) => new(errors);

    public T Retour { get; }

    /// <summary>
    /// An Erreur built from an empty failure list also counts as success, with Retour left at
    /// default.
    /// </summary>
    public bool IsOperationReussie => !_erreurs.Any();

    public IReadOnlyList<CodeErreur> Erreurs => _erreurs;

    public bool TryGetRetour([MaybeNullWhen(false)] out T retour)
    {
        if (IsOperationReussie)
        {
            retour = Retour;
            return true;
        }
        retour = default;
        return false;
    }
}
