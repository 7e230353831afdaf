using Extension.Domain.Commun;

namespace Extension.Domain.Propriete;

/// <summary>
/// Propriétés de Basic Auth pour OData API.
/// record permet de créer immédiatement des objets valide sans avoir à créer immédiatement les objets internes (struct interieur) ou mobifié ses objets (with operator) type valid. 
/// </summary>
public sealed record ProprieteODataBasicAuth
{
    /// <summary>
    /// Constructeur chiffrant le mot de passe s'il est fourni en clair.
    /// </summary>
    /// <param name="login">Identifiant de connexion.</param>
    /// <param name="password">Mot de passe, en clair ou déjà chiffré.</param>
    /// <param name="passwordIsCrypted">Indique si le mot de passe est déjà chiffré.</param>
    public ProprieteODataBasicAuth(string login, string password, bool passwordIsCrypted = false)
    {
        Login = login;
        Password = passwordIsCrypted ? password : MyDES.Crypter(password,login);
    }

    public string Login { get; }
    public string Password { get; }

    //retourne faux si Login ou Mot de passe invalide
    public bool IsConfigured => !string.IsNullOrEmpty(Login) && !string.IsNullOrEmpty(Password);

    public void Deconstruct(out string login, out string password)
    {
        login = Login;
        password = Password;
    }
}
