using MyKernel.BI.BI.Classe;
using MyKernel.Server.Log.Entity;

/// <summary>
/// Helper class for converting between incompatible database and project types.
/// </summary>
internal static partial class DetailedLogExtensions
{
    /// <summary>
    /// The entity fields are passed to the DTO constructor by position. Reordering either side
    /// would silently swap values that share a type.
    /// </summary>
    public static DetailedDistributionLogsDTO ToDto(this DetailedDistributionLogsEF entity)
    {
        return new DetailedDistributionLogsDTO(entity.DatetimeLog, entity.Login, entity.FirstName,
	entity.LastName, entity.DistributionId, entity.DistributionName, entity.IsError,
	entity.ScheduleId, entity.ScheduleName, entity.ExecutionGuid);
    }
}
