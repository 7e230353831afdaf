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

        /// <summary>
        /// Le modèle est chargé par l'ETL (tout mode de chargement hors SansETL).
        /// </summary>
        public bool AChargement => ChargementETL != MyKernel.BI.BI.MyEnum.EnumChargementETL.SansETL;
    }

    public sealed partial class TableDW
    {
        /// <summary>
        /// La table reprend la date du dernier ETL réussi de son modèle (041 ModeleHelper.CallbackModeleTermined).
        /// </summary>
        public bool IntegrationDw { get; set; }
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

namespace MyKernel.BI.BI.Helper
{
    /// <summary>
    /// Texte d'un message de ressource du moteur (clé rs_ suivie du type de message), ses paramètres insérés.
    /// </summary>
    public static class MessageRessourceHelper
    {
        public static string Traduire(this MyKernel.BI.BI.Classe.MessageRessource message) =>
            string.Format(MyTranslation.FW.Traduction.GetRessource("rs_" + message.MessageRessourceType, System.Globalization.CultureInfo.CurrentUICulture), message.Parametres ?? Array.Empty<object>());
    }
}
