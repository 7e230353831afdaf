using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.BI.Classe
{
    public partial class Projet
    {
        /// <summary>
        /// Les noms SQL des tables ETL des modèles du projet, un par modèle qui en a un (le nom d'une table est unique dans le projet).
        /// </summary>
        public List<string> GetNomTableSQLUtilised() => GetModeles().Select(m => m.ConfigurationETL?.GetNomTableSQL()).Where(n => !string.IsNullOrEmpty(n)).ToList();
    }
}
