namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// SuppressionTable is 0, so it is the default insert mode, and it drops the table.
    /// </summary>
    public enum EnumModeInsertion
    {
        SuppressionTable, //Mode Suppression Table => dropper la table
        Cumul, //Mode Ajout => ajouter les nouvelles données à la fin de la table sans toucher aux données existantes
        MiseAJourLigneInsertion, //Mode Actualisation de la ligne d'insertion => pour chaque nouvelle données explorée depuis la source, on écrase les données de la ligne si nécessaire
        InsertUpdate, //Mode Insert puis Update
        ModeSchemaReel,
        ModeBaseBureau,
        ModeTest,
        ModeSimulation,
        // The insertion modes under the names that the data editor's ETL screens use.
        Selection,
        MAJ,
        Suppression,
        InsertionTotale,
        SupprLigneInsert,
        Supprimer,
        Append,
        Update,
        UpSert,
        CreationNouvelleTable,
    }
}
