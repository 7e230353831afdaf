namespace MyKernel.BI.Moteur.MyEnum
{
    /// <summary>
    /// Représente les différents précésseurs qui peuvent être exécutés
    /// </summary>
    public enum EnumTypeExecution
    {
        /// <summary>
        /// Le processeur exécute des ETL
        /// </summary>
        ETL,
        /// <summary>
        /// Le processeur exécute des Reports
        /// </summary>
        Report,
        /// <summary>
        /// Le processeur exécute des requêtes Data Warehouse
        /// </summary>
        RequeteDW,
        Normal,
        Source,
        ModeMixte,
        EnregistrementExecutable,
        AvecTableuir,
        ExecutionReel,
        Interne,
        Modele,
        PourExecution,
        Previsualisation,
        Reporting,
        Rue,
        Serveur_SQL,
        Total,
        Execution,
        // The run contexts under which the data editor checks that a formula translates to SQL.
        Projet,
        AvecInhibition,
        Envers,
        Jointure,
        Select,
        Simulation,
        Sql,
        VISU,
        /// <summary>
        /// A formula read to show a field's values, with no run behind it.
        /// </summary>
        Light,
        /// <summary>
        /// A filter's values read from the records already loaded in memory.
        /// </summary>
        Memoire,
        /// <summary>
        /// A user's rights filter, run on the server against the project's local copy of the data.
        /// </summary>
        SYNCHRONIZE_LOCALY,
        /// <summary>
        /// A report cell's zoom: the source rows behind the cell, read to be shown.
        /// </summary>
        Affichage,
        /// <summary>
        /// A calculated field's formula rewritten in a form (its type changed in the mask editor).
        /// </summary>
        Formulaire,
        /// <summary>
        /// A consolidated model's field formula, read into the consolidation's single optimised query.
        /// </summary>
        QueryOptimise,
    }
}
