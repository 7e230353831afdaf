using System;
using MyBuilder.BI.BI.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyPersistance.FW.Persistance.Classe;

namespace MyBuilder.BI.Persistance.Interface;

/// <summary>
/// Reads and writes report definitions as comment text. Parsing returns the group together with a
/// flag.
/// </summary>
public partial interface IPersistanceReport
{
    #region Fabrique

    /// <summary>
    /// Fabrique
    /// </summary>
    RetourAvecErreur<Tuple<GroupePersistantDico, bool>> CreerGroupeDicoDepuisCommentaire(string commentaire,
        bool isChargerStructure = false);

    #endregion

    /// <summary>
    /// Chargement en général, donne les 2
    /// </summary>
    IRetourAvecErreur Charger(StructureTableau structureTableau, string commentaire);

    /// <summary>
    /// Chargement en général, donne les 2
    /// </summary>
    IRetourAvecErreur Charger(StructureGraphique structureGraphique, string commentaire);
    /// <summary>
    /// Méthode principale
    /// </summary>
    string GenererCommentaire(DonneePersistanteBase groupe);

    /// <summary>
    /// Builds a group from comment text in the Mrf format.
    /// </summary>
    GroupePersistantDico CreerGroupeDicoDepuisFormatMrf(string commentaire);
}
