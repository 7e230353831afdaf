namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Clé de persistance de l'identifiant d'un report (the rest of the class reads and writes it; "ID" as the other
    /// identifiable elements of the project).
    /// </summary>
    public abstract partial class ReportBase
    {
        private const string CLE_ID = "ID";
    }
}
