using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyKernel.Engine.Moteur.Interface;

/// <summary>
/// Interface du RecupÃ©rateur de valeurs qui conserve seulement les informations utiles Ã  la gÃ©nÃ©ration/validation de lâ€™information.
/// </summary>
public interface IReadOnlyRecuperateurValeursUtilisation : IReadOnlyTableCorrespondanceOwner
{

    /// <summary>
    /// Si le RV utilisation a une zone dâ€™un nom donnÃ©
    /// </summary>
    /// <param name="nomZone">Le nom de la zone RV recherchÃ©e</param>
    bool HasZone(string nomZone);

    /// <summary>
    /// RÃ©cupÃ¨re la valeur dâ€™une zone RecuperateurValeurs
    /// </summary>
    /// <param name="nomZone">Le nom de la Zone recherchÃ©e</param>
    IReadOnlyList<object> GetZone(string nomZone);

    /// <summary>
    /// RÃ©cupÃ¨re la valeur dâ€™une zone string RecuperateurValeurs
    /// </summary>
    /// <param name="nomZone">Le nom de la Zone recherchÃ©e</param>
    IReadOnlyList<string> GetZoneString(string nomZone);

    /// <summary>
    /// RÃ©cupÃ¨re la valeur dâ€™une zone multiple string RecuperateurValeurs
    /// </summary>
    /// <param name="nomZone">Le nom de la Zone recherchÃ©e</param>
    IReadOnlyList<string> GetZoneStringMultiple(string nomZone);

    /// <summary>
    /// RÃ©cupÃ¨re la valeur des attributs d'Ã©change 
    /// </summary>
    /// <param name="nomAttribut">Nom de l'attribut d'Ã©change recherchÃ©</param>
    IReadOnlyList<AttributExecution> GetAttribut(string nomAttribut);

    /// <summary>
    /// RÃ©cupÃ¨re la valeur des variables d'Ã©change
    /// </summary>
    /// <param name="nomVariable">Nom du variable d'Ã©change recherchÃ©</param>
    string GetVariable(string nomVariable);

}

/// <summary>
/// Interface pour une classe fournissant des Ã©lÃ©ments dâ€™initialisations pour les calculs de lâ€™information.
/// </summary>
public interface IRecuperateurValeursInitialisation
{
    /// <summary>
    /// Ajoute une zone appelable par les modÃ¨les.
    /// </summary>
    /// <param name="nomZone">Nom de la Zone RV Ã  ajouter</param>
    /// <param name="valeurs">Les valeurs de la zone RV : elle peut Ãªtre forcÃ© Ã  avoir rÃ©gulier IsRegulier, il suffit de reprendre la liste des valeurs via GetAttributionValeurs() pour la renvoyÃ©e via la mÃ©thode.</param>
    void AjouterZone(string nomZone, List<object> valeurs);

    /// <summary>
    /// Si il PEUT y avoir une zone (pas toujours le cas si les zones sont Ã  null ou une liste vide)
    /// </summary>
    /// <param name="nomZone"></param>
    bool HasZone(string nomZone);

    /// <summary>
    /// On ajoute un attribut d'Ã©change
    /// </summary>
    /// <param name="nomAttribut">Le nom de l'attribut d'Ã©change</param>
    /// <param name="valeurs">Les valeurs de l'attribut d'Ã©change</param>
    void AjouterAttribut(string nomAttribut, List<AttributExecution> valeurs);

    /// <summary>
    /// Si il PEUT y avoir un attribut d'Ã©change (pas toujours le cas si les resultat sont Ã  null ou une liste vide)
    /// </summary>
    /// <param name="nomAttribut">Nom de l'attribut d'Ã©change recherchÃ©</param>
    bool HasAttribut(string nomAttribut);

    /// <summary>
    /// Ajoute un variable d'Ã©change
    /// </summary>
    /// <param name="nomVariable"> Le nom de la variable </param>
    /// <param name="valeur"> Sa valeur </param>
    void AjouterVariable(string nomVariable, string valeur);

    /// <summary>
    /// Les TableCorrespondance associÃ©es Ã  la gÃ©nÃ©ration.
    /// </summary>
    List<TableCorrespondance> TablesCorrespondance { get; }

}
