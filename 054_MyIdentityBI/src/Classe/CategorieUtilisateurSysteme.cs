namespace MyIdentity.BI.Classe;


/// <summary>
/// Informations liées aux catégories de groupe utilisateurs système
/// </summary>
public sealed class CategorieUtilisateurSysteme
{
    /// <summary>
    /// Licence identifier held as a string, compared against integer ids elsewhere.
    /// </summary>
    public string IdLicence { get; set; }
    
    public CategorieSysteme Categorie { get; set; }
}
