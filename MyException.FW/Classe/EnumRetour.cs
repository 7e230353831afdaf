namespace MyException.FW.Classe
{
    /// <summary>Nature du résultat d'une opération</summary>
    public enum EnumRetour
    {
        Ok,
        Succes,
        Reussite,
        OperationReussie,
        OperationReussieAvecMessageImportant,
        OperationOkAvecWarning,
        Information,
        Warning,
        WarningOuInfo,
        Avertissement,
        Attention,
        Erreur,
        Erreurs,
        Error,
        ErreurAvecInformation,
        ErreurCompatibiliteVersion,
        ErrorAndDoSomething,
        AvecErreurs,
        Echec,
        EchecOperation,
        OperationEchouee,
        OperationKo,
        KO,
        Exception,
        Plantage,
        Abandon,
        iOperationAbandonnee,
        NonValider,
        NonTraite,
        NonDisponible,
        DonneeNonConforme,
    }
}
