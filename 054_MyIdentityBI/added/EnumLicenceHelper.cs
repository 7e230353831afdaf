namespace MyIdentity.BI.MyEnum;

/// <summary>
/// État du devis d'une licence : une licence dont le devis est verrouillé ne donne pas accès.
/// </summary>
public enum EnumEtatDevis
{
    Aucun,
    Verrouille
}

/// <summary>
/// Les licences que chaque édition accepte (057 Authentification).
/// </summary>
public static class EnumLicenceHelper
{
    /// <summary>Une licence qui permet de concevoir des rapports.</summary>
    public static bool IsLicenceDesigner(EnumLicence type) => type is EnumLicence.Manager or EnumLicence.Creation or EnumLicence.Developpeur
        or EnumLicence.DeveloppeurLocation or EnumLicence.ClientCreate or EnumLicence.ClientSimpleCreate or EnumLicence.InsideCreate
        or EnumLicence.InsidePlusCreate or EnumLicence.SiMaker;

    public static bool CorrectCreationEdition(EnumLicence type) => type is EnumLicence.Creation or EnumLicence.Manager;

    public static bool CorrectDesignerDeveloper(EnumLicence type) => type is EnumLicence.Developpeur or EnumLicence.DeveloppeurLocation;

    /// <summary>Une licence dont les membres suivent le fournisseur d'identité (celles d'un éditeur n'en font pas partie).</summary>
    public static bool IsLicenceModifiable(EnumLicence type) => type is not (EnumLicence.EmbeddedEditeur or EnumLicence.LicenceInside);
}
