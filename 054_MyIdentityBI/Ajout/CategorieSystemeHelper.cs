namespace MyIdentity.BI.Classe;

/// <summary>
/// Comparaison des catégories de licence (écrite d'après GroupeSysteme, GroupeSystemeHelper et UtilisateurSysteme)
/// </summary>
public static class CategorieSystemeHelper
{
    public static bool IsEquivalentTo(this CategorieSysteme categorie, CategorieSysteme autre) => categorie != null && categorie.Equals(autre);

    public static bool IsEquivalentTo(this CategorieGroupeSysteme categorieGroupe, CategorieSysteme autre) => categorieGroupe.Categorie.IsEquivalentTo(autre);
}
