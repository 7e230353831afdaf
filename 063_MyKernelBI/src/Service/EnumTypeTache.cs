/*
 * Task types for scheduling, serialized by data contract under English wire names. Programmation
 * is pinned to 0, and later members count up by one in declared order.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.Service
{
    [DataContract(Name = "TaskTypes", Namespace = "TelbeZa.DataContract")]
    public enum EnumTypeTache
	{
        /// <summary>
        /// Inserting a member mid-list shifts the integer of every later member, so code relying on
        /// the numbers sees different values.
        /// </summary>
        [EnumMember(Value = "Schedule")]
        Programmation = 0,
        [EnumMember(Value = "ETL")]
        ETL,
        [EnumMember(Value = "Model")]
        Modele,
        [EnumMember(Value = "Expedition")]
        Expedition,
        [EnumMember(Value = "Distribution")]
        Diffusion,
        [EnumMember(Value = "Command")]
        Commande,
        [EnumMember(Value = "TextQuery")]
        RequeteTexte,
        [EnumMember(Value = "ExcelQuery")]
        RequeteExcel,
        [EnumMember(Value = "SQLQuery")]
        RequeteSQL,
        [EnumMember(Value = "TableCreation")]
        CreationTableau,
        [EnumMember(Value = "Persistence")]
        Persistance,
        [EnumMember(Value = "WebServiceQuery")]
        RequeteWebService,
        [EnumMember(Value = "ETLTask")]
        TacheETL,
        [EnumMember(Value = "ExpeditionTask")]
        TacheExpedition,
        [EnumMember(Value = "DistributionTask")]
        TacheDiffusion,
        [EnumMember(Value = "Mail")]
        Mail,
        [EnumMember(Value = "IndexUpdate")]
        MAJIndex,
        /// <summary>
        /// Last member, so its underlying value is 17 (Programmation 0 plus seventeen steps).
        /// </summary>
        [EnumMember(Value = "Table")]
        Tableau
    }
}
