namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// Numbering starts at 1, so 0 matches none of the members.
    /// </summary>
    public enum EnumProjetOrigineModification
    {
        ImportExtension = 1,
        MajIdentifiantsModels = 2,
        SuppressionExtension = 3,
        // the wholesale changes after which Cyritia (044) checks its connection and reselects a project
        RestoreBackup = 4,
        FusionProjet = 5,
        ImportDossier = 6,
        ImportationEnvironnement = 7,
        ModeleManagement = 8,
        Remplacement = 9,
        Renommage = 10,
        Suppression = 11,
        Systeme = 12
    }
}
