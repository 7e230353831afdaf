using System;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MyKernel.Server.Log.Entity;

/// <summary>
/// Logs des distributions consultés au moins 30sec.
/// </summary>
[Table("DetailedDistributionLogs")]
public sealed class DetailedDistributionLogsEF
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
    public string FirstName { get; set; } = null!;

    /// <summary>
    /// Nom de l'utilisateur
    /// </summary>
    [Column(nameof(LastName))]
    public string? LastName { get; set; }

    /// <summary>
    /// Id de la distribution
    /// </summary>
    [Required]
    [Column(nameof(DistributionId))]
    public string DistributionId { get; set; } = null!;

    /// <summary>
    /// Nom de la distribution
    /// </summary>
    [Required]
    [Column(nameof(DistributionName))]
    public string DistributionName { get; set; } = null!;

    /// <summary>
    /// Est-ce le log d'une exécution en erreur
    /// </summary>
    [Required]
    [Column(nameof(IsError))]
    public bool IsError { get; set; }

    /// <summary>
    /// Id du scheduler 
    /// </summary>
    [Column(nameof(ScheduleId))]
    public string? ScheduleId { get; set; }

    /// <summary>
    /// Nom du scheduler
    /// </summary>
    [Column(nameof(ScheduleName))]
    public string? ScheduleName { get; set; }

    /// <summary>
    /// Guid pour retrouver les stats distributions avec les stats exécutions
    /// </summary>
    [Required]
    [Column(nameof(ExecutionGuid))]
    public Guid ExecutionGuid { get; set; }
}
