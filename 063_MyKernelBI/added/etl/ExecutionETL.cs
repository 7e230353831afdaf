using System;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe
{
    public partial class Modele
    {
        /// <summary>
        /// Dernier chargement du modèle (qui, quand), affiché dans les informations de l'écran d'exécution des ETL (044 ModeleETLVM).
        /// </summary>
        public HistoriqueChargement? HistoriqueChargement { get; set; }
    }

    /// <summary>
    /// Un chargement d'un modèle : son utilisateur et sa date.
    /// </summary>
    public sealed class HistoriqueChargement
    {
        public string Utilisateur { get; set; } = string.Empty;

        public DateTime Date { get; set; }

        public HistoriqueChargement ClonerHistoriqueChargement() => (HistoriqueChargement)MemberwiseClone();

        public override string ToString() => Utilisateur + " " + Date.ToLocalTime();
    }

    public abstract partial class BaseDeDonneeCDataBase
    {
        /// <summary>
        /// Schémas édités de la base ; un schéma supprimé refuse le modèle à l'ETL (044 ModeleETLVM).
        /// </summary>
        public List<SchemaEditeurCData> SchemasEditeur { get; set; } = new List<SchemaEditeurCData>();

        public List<SchemaEditeurCData> GetEditorSchemas() => SchemasEditeur;
    }

    /// <summary>
    /// Un schéma édité d'une base CData : son nom et s'il a été supprimé.
    /// </summary>
    public sealed class SchemaEditeurCData
    {
        public string Nom { get; set; } = string.Empty;

        public bool IsDeleted { get; set; }
    }
}
