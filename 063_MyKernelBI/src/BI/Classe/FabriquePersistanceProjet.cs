using MyIdentity.BI.MyEditeur.MyEnum;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Fabrique de persistance de projet.
/// </summary>
public static class FabriquePersistanceProjet
{
    /// <summary>
    /// Création de persistance de projet.
    /// </summary>
    /// <param name="produit">Produit.</param>
    /// <param name="configurationMySystem">Configuration MySystem.</param>
    /// <param name="nomProjet">Le nom du projet.</param>
    /// <param name="infoCompte">Les informations du compte.</param>
    /// <returns>Persistance de projet serveur.</returns>
    public static PersistanceProjetServeur Creer(EnumProduit produit, ConfigurationMySystemLocal configurationMySystem, string nomProjet, InfoCompte infoCompte) => new PersistanceProjetServeur(produit, configurationMySystem, nomProjet, infoCompte);

    /// <summary>
    /// Création de persistance de projet.
    /// </summary>
    /// <param name="produit">Produit.</param>
    /// <param name="configurationMySystem">Configuration serveur.</param>
    /// <param name="nomProjet">Le nom du projet.</param>
    /// <param name="infoCompte">Les informations du compte.</param>
    /// <returns>Persistance de projet client.</returns>
    public static PersistanceProjetClient Creer(EnumProduit produit, ConfigurationServeur configurationMySystem, string nomProjet, InfoCompte infoCompte) => new PersistanceProjetClient(produit, configurationMySystem, nomProjet, infoCompte);
}
