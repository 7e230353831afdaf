using System;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyKernel.Server.Log.Entity;

/// <summary>
/// Logs des dashboards consultés au moins 30sec.
/// </summary>
[Table("DetailedDashboardLogs")]
public sealed class DetailedDashboardLogsEF
{
    /// <summary>
    /// Id de la table
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    /// <summary>
    /// Date de l'enregistrement du log
    /// </summary>
    [Required]
    [Column(nameof(DatetimeLog))]
    public DateTime DatetimeLog { get; set; }

    /// <summary>
    /// Login de l'utilisateur
    /// </summary>
    [Column(nameof(Login))]
    public string? Login { get; set; }

    /// <summary>
    /// Prénom de l'utilisateur
    /// </summary>
    [Column(nameof(FirstName))]
    public string? FirstName { get; set; }

    /// <summary>
    /// Nom de l'utilisateur
    /// </summary>
    [Column(nameof(LastName))]
    public string? LastName { get; set; }

    /// <summary>
    /// Id du dashboard consulté.
    /// </summary>
    [Required]
    [Column(nameof(DashboardId))]
    public string DashboardId { get; set; } = null!;

    /// <summary>
    /// Nom du dashboard consulté. Si la valeur du nom du dashboard
    /// est vide, alors le dashboard n'est pas public (callback par exemple),
    /// ou supprimé avant que le log soit traité.
    /// </summary>
    [Required]
    [Column(nameof(DashboardName))]
    public string DashboardName { get; set; } = null!;

    /// <summary>
    /// Nom de l'onglet du dashboard
    /// </summary>
    [Required]
    [Column(nameof(TabName))]
    public string TabName { get; set; } = null!;

    /// <summary>
    /// Guid pour retrouver les stats Dashboards avec les stats exécutions
    /// </summary>
    [Required]
    [Column(nameof(ExecutionGuid))]
    public Guid ExecutionGuid { get; set; }

    /// <summary>
    /// Si le dashboard est embedded alors la valeur est true
    /// </summary>
    [Required]
    [Column(nameof(IsEmbedded))]
    public bool IsEmbedded { get; set; }
}
