using MyCore.FW.Helper;

namespace MyIdentity.BI.MyEditeur.MyEnum;

public static class EnumProduitHelper
{
    #region Chaine catégorie produits / serveur / UI

    /// <summary>
    /// Retourne true si c'est un produit de type UI builder/viewer/messenger
    /// </summary>
    public static bool GetIsBuilderAndCo(this EnumProduit produit)
        => produit.IsIn(EnumProduit.Builder, EnumProduit.Viewer, EnumProduit.Messenger, EnumProduit.MessengerRun, EnumProduit.Page, EnumProduit.ServerCenter);

    /// <summary>
    /// Retourne true si c'est un produit de type Data/Cyritia
    /// </summary>
    public static bool GetIsDataAndCo(this EnumProduit produit)
        => produit.IsIn(EnumProduit.Data, EnumProduit.Cyritia, EnumProduit.Administrator);

    /// <summary>
    /// Retourne true si serveur/center
    /// </summary>
    public static bool GetIsServeur(this EnumProduit produit)
        => produit.IsIn(EnumProduit.Server, EnumProduit.ServerCenter);

    #endregion
}
