namespace MyAdministrator.BI.Classe;

public sealed partial class ComptePresentation
{
    /// <summary>La clé d'un compte dans la liste d'un serveur de comptes (ServeurCompte) : celle de sa classe, "Account".</summary>
    public const string CLE_COMPTE = C.compte;
}
