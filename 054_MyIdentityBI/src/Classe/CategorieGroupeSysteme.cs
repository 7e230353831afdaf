namespace MyIdentity.BI.Classe;

/// <summary>
/// Informations liées aux catégories de groupes système
/// </summary>
public sealed class CategorieGroupeSysteme
{
    /// <summary>
    /// Category shared by a system group.
    /// </summary>
    public CategorieSysteme Categorie { get; set; }
}
