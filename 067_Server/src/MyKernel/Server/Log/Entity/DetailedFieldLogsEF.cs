using MyKernel.BI.BI.MyEnum;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyKernel.Server.Log.Entity;

/// <summary>
/// Table pour l'insertion des traces détaillées de replication associées aux champs remplis
/// </summary>
[Table("DetailedFieldLogs")]
public sealed class DetailedFieldLogsEF
{
    #region Properties

    /// <summary>
    /// ID technique
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    /// <summary>
    /// Date et heure d'ajout de la trace dans la table de log
    /// </summary>
    [Required]
    [Column("DatetimeLog")]
    public DateTime DatetimeLog { get; set; }

    /// <summary>
    /// ID du modèle
    /// </summary>
    [Required]
    [Column("ModelId")]
    public string ModelId { get; set; }

    /// <summary>
    /// Nom du modèle
    /// </summary>
    [Required]
    [Column("ModelName")]
    public string ModelName { get; set; }

    /// <summary>
    /// ID de la table structure
    /// </summary>
    [Column("TableId")]
    public string TableId { get; set; }

    /// <summary>
    /// Nom de la table structure
    /// </summary>
    [Column("TableName")]
    public string TableName { get; set; }

    /// <summary>
    /// Addresse de la plage répliquée
    /// </summary>
    [Column("RangeAddress")]
    public string RangeAddress { get; set; }

    /// <summary>
    /// ID du champ correspondant à la trace
    /// </summary>
    [Required]
    [Column("FieldId")]
    public string FieldId { get; set; }

    /// <summary>
    /// Nom du champ correspondant à la trace
    /// </summary>
    [Required]
    [Column("FieldName")]
    public string FieldName { get; set; }

    /// <summary>
    /// Login de l'utilisateur de replication
    /// </summary>
    [Column("Login")]
    public string Login { get; set; }

    /// <summary>
    /// Prénom de l'utilisateur de replication
    /// </summary>
    [Column("FirstName")]
    public string FirstName { get; set; }

    /// <summary>
    /// Nom de l'utilisateur de replication
    /// </summary>
    [Column("LastName")]
    public string LastName { get; set; }

    #region ExecutionTypeAudit

    /// <summary>
    /// The enum property is stored under the column name ExecutionType, so the property can be
    /// renamed without a migration while the column name must stay fixed. Required on a
    /// non-nullable enum adds no check of its own: an unset value is saved as the enum's default
    /// rather than rejected. EF Core maps the enum to its underlying integer unless a conversion is
    /// configured, so reordering or renumbering members changes the meaning of rows already logged.
    /// </summary>
    [Required]
    [Column("ExecutionType")]
    public EnumExecutionTypeAudit ExecutionTypeAudit { get; set; }

    #endregion

    /// <summary>
    /// ID de l'execution de la replication
    /// </summary>
    [Required]
    [Column("ExecutionGuid")]
    public Guid ExecutionGuid { get; set; }

    /// <summary>
    /// Nom du classeur Tableau utilisé pour associer la trace
    /// </summary>
    [Column("WorkbookName")]
    public string WorkbookName { get; set; }

    /// <summary>
    /// Chemin vers le Tableau utilisé pour associer la trace
    /// </summary>
    [Column("WorkbookPath")]
    public string WorkbookPath { get; set; }

    /// <summary>
    /// Nom de la machine utilisé pour associer la trace
    /// </summary>
    [Column("MachineName")]
    public string MachineName { get; set; }

    /// <summary>
    /// Nom de la sesssion Tableau utilisé pour associer la trace
    /// </summary>
    [Column("SessionName")]
    public string SessionName { get; set; }

    /// <summary>
    /// ID de la distribution utilisé pour associer la trace
    /// </summary>
    [Column("DistributionId")]
    public string DistributionId { get; set; }

    /// <summary>
    /// Nom de la distribution utilisé pour associer la trace
    /// </summary>
    [Column("DistributionName")]
    public string DistributionName { get; set; }

    /// <summary>
    /// ID du planning utilisé pour associer la trace
    /// </summary>
    [Column("ScheduleId")]
    public string ScheduleId { get; set; }

    /// <summary>
    /// Nom du planning utilisé pour associer la trace
    /// </summary>
    [Column("ScheduleName")]
    public string ScheduleName { get; set; }

    /// <summary>
    /// ID du tableau de bord utilisé pour associer la trace
    /// </summary>
    [Column("DashboardId")]
    public string DashboardId { get; set; }

    /// <summary>
    /// Nom du tableau de bord utilisé pour associer la trace
    /// </summary>
    [Column("DashboardName")]
    public string DashboardName { get; set; }

    /// <summary>
    /// Nom de l'onglet utilisé pour associer la trace
    /// </summary>
    [Column("TabName")]
    public string TabName { get; set; }

    /// <summary>
    /// Indicque si c'est un graphe ou une Datasource
    /// </summary>
    [Column("IsEmbedded")]
    public bool IsEmbedded { get; set; }

    // The reader's company and group, which the impact analysis of LogHelper groups its readers by; UserName is the
    // reader's login under the name that analysis reads.
    [Column("CompanyName")]
    public string CompanyName { get; set; }

    [Column("GroupUser")]
    public string GroupUser { get; set; }

    [NotMapped]
    public string UserName => Login;

    #endregion
}
