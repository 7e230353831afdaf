using System.Diagnostics;
using System.Runtime.Serialization;
using MyException.FW.Classe;
using MyException.FW.Interface;

namespace MyIdentityProvider.Abstraction.Classe;

/// <summary>
/// Retour de une commande avec la gestion des erreurs
/// </summary>
/// <typeparam name="T">Type retourné</typeparam>
[DebuggerDisplay("Reussie = {IsOperationReussie}, IdentityProviderAccesible = {IsIdentityProviderAccessible}, T = {Retour}")]
[DataContract(Name = "ReturnWithErrorIdentityProvider", Namespace = "TelbeZa.DataContract")]
public sealed class RetourAvecErreurIdentityProvider<T> : RetourAvecErreurBase<T>
{
    /// <summary>
    /// Le service distant est-il accessible
    /// </summary>
    [DataMember(Name = "IsLdapConnect")]
    private readonly bool _isIdentityProviderAccessible;

    /// <summary>
    /// Le service distant est-il accessible
    /// </summary>
    public bool IsIdentityProviderAccessible =>
        _isIdentityProviderAccessible;

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="retour">Retour</param>
    /// <param name="isIdentityProviderAccessible">Le service distant est-il accessible</param>
    /// <param name="reussie">Est-ce que l'opération a réussie</param>
    /// <param name="messageErreur">Message d'erreur</param>
    /// <param name="detailErreur">Detail d'erreur</param>
    public RetourAvecErreurIdentityProvider(T retour, bool isIdentityProviderAccessible, bool reussie = true, string messageErreur = null, string detailErreur = null) : base(retour,
                                                                                                                                                                               reussie,
                                                                                                                                                                               messageErreur: messageErreur,
                                                                                                                                                                               detailErreur: detailErreur)
    {
        // This readonly field is written only in the constructors and by deserialization.
        // DataContractSerializer runs no constructor and fills the field directly under the
        // contract name IsLdapConnect. The field can be renamed freely, but changing that Name
        // breaks payloads already exchanged.
        _isIdentityProviderAccessible = isIdentityProviderAccessible;
    }

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="resultat">Resultat</param>
    /// <param name="isIdentityProviderAccessible">Le service distant est-il accessible</param>
    public RetourAvecErreurIdentityProvider(IRetourAvecErreur<T> resultat, bool isIdentityProviderAccessible) : base(resultat.Retour,
                                                                                                                     resultat.IsOperationReussie,
                                                                                                                     resultat.IsAnnuled,
                                                                                                                     resultat.MessageErreur,
                                                                                                                     resultat.DetailErreur,
                                                                                                                     resultat.IsAvecPileAppel,
                                                                                                                     resultat.PileAppel)
    {
        // Every outcome value of the given result is carried over unchanged, including
        // cancellation and call stack, and only the reachability flag is added. resultat must not
        // be null, since its members are read in the base call before this body runs.
        _isIdentityProviderAccessible = isIdentityProviderAccessible;
    }

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="ex">Exception</param>
    /// <param name="isAvecPileAppel">Avec la pile d'appel</param>
    /// <param name="isIdentityProviderAccessible">Le service distant est-il accessible</param>
    public RetourAvecErreurIdentityProvider(Exception ex, bool isAvecPileAppel, bool isIdentityProviderAccessible) : base(ex, isAvecPileAppel)
    {
        // An exception alone does not say whether the directory service was reached, so the caller
        // states it. A failure can still be reported with the service marked reachable.
        _isIdentityProviderAccessible = isIdentityProviderAccessible;
    }

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="ex">Exception</param>
    /// <param name="isAvecPileAppel">Avec la pile d'appel</param>
    /// <param name="message">Message d'erreur supplémentaire</param>
    /// <param name="isIdentityProviderAccessible">Le service distant est-il accessible</param>
    public RetourAvecErreurIdentityProvider(Exception ex, bool isAvecPileAppel, string message, bool isIdentityProviderAccessible) : base(ex, isAvecPileAppel, message)
    {
        // This is the same as the previous constructor, with an extra message handed to the base
        // alongside the exception.
        _isIdentityProviderAccessible = isIdentityProviderAccessible;
    }

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="isIdentityProviderAccessible">Le service distant est-il accessible</param>
    /// <param name="messageErreur">Message d'erreur</param>
    /// <param name="detailErreur">Detail d'erreur</param>
    public RetourAvecErreurIdentityProvider(bool isIdentityProviderAccessible, string messageErreur, string detailErreur = null) : base(messageErreur: messageErreur,
                                                                                                                                       detailErreur: detailErreur)

    {
        // This is the error-only form: no return value is passed to the base, and the caller still
        // states separately whether the directory service was reachable.
        _isIdentityProviderAccessible = isIdentityProviderAccessible;
    }
}
