namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Crée la table d'un modèle : une table du datawarehouse (liée à son modèle source par idModele) ou une table simple.
    /// </summary>
    public static class FabriqueTable
    {
        public static Table CreateTable(bool isTableDW, string nom = null, string idModele = null, string nomSQL = null)
        {
            return isTableDW ? new TableDW(nom, idModele, nomSQL) : new Table(nom);
        }
    }
}
