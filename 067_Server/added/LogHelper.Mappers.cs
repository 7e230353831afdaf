// The conversions and names of the log store that LogHelper calls and no part holds.
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyException.FW.Classe;
using MyKernel.Server.Log.Entity;

internal static partial class DetailedLogExtensions
{
    /// <summary>The distribution log rows of their DTOs, field by field.</summary>
    public static IEnumerable<DetailedDistributionLogsEF> ConvertToDetailedLogEF(List<DetailedDistributionLogsDTO> logs)
        => logs.Select(log => new DetailedDistributionLogsEF
        {
            DatetimeLog = log.DatetimeLog,
            Login = log.Login,
            FirstName = log.FirstName,
            LastName = log.LastName,
            DistributionId = log.DistributionId,
            DistributionName = log.DistributionName,
            IsError = log.IsError,
            ScheduleId = log.ScheduleId,
            ScheduleName = log.ScheduleName,
            ExecutionGuid = log.ExecutionGuid,
        });
}

namespace MyKernel.Server.Log.Service
{
    internal static class DashboardLogMapper
    {
        /// <summary>The dashboard log rows of their DTOs, field by field.</summary>
        internal static IEnumerable<DetailedDashboardLogsEF> ConvertToDetailedLogEF(List<DetailedDashboardLogsDTO> logs)
            => logs.Select(log => new DetailedDashboardLogsEF
            {
                DatetimeLog = log.DatetimeLog,
                Login = log.Login,
                FirstName = log.FirstName,
                LastName = log.LastName,
                DashboardId = log.DashboardId,
                DashboardName = log.DashboardName,
                TabName = log.TabName,
                ExecutionGuid = log.ExecutionGuid,
                IsEmbedded = log.IsEmbedded,
            });
    }

    internal static class FieldLogMapper
    {
        /// <summary>The field log rows of their DTOs, field by field.</summary>
        internal static IEnumerable<DetailedFieldLogsEF> ConvertToDetailedFieldLogsEF(List<DetailedFieldLogsDTO> logs)
            => logs.Select(log => new DetailedFieldLogsEF
            {
                DatetimeLog = log.DatetimeLog,
                ModelId = log.ModelId,
                ModelName = log.ModelName,
                TableId = log.TableId,
                TableName = log.TableName,
                RangeAddress = log.RangeAddress,
                FieldId = log.FieldId,
                FieldName = log.FieldName,
                Login = log.Login,
                FirstName = log.FirstName,
                LastName = log.LastName,
                ExecutionTypeAudit = log.ExecutionTypeAudit,
                ExecutionGuid = log.ExecutionGuid,
                WorkbookName = log.WorkbookName,
                WorkbookPath = log.WorkbookPath,
                MachineName = log.MachineName,
                SessionName = log.SessionName,
                DistributionId = log.DistributionId,
                DistributionName = log.DistributionName,
                ScheduleId = log.ScheduleId,
                ScheduleName = log.ScheduleName,
                DashboardId = log.DashboardId,
                DashboardName = log.DashboardName,
                TabName = log.TabName,
                IsEmbedded = log.IsEmbedded,
            });
    }

    internal static class LogLinqHelper
    {
        /// <summary>The first item of each key, in order (the readers of an impacted item, once per run and user).</summary>
        internal static IEnumerable<T> Distinct<T, TCle>(this IEnumerable<T> source, Func<T, TCle> cle) => source.DistinctBy(cle);
    }

    internal static class GestionConversion
    {
        /// <summary>The DTO of the latest log of a group of field logs.</summary>
        internal static DetailedFieldLogsDTO ConvertToDetailedFieldLogDTO<TCle>(IGrouping<TCle, DetailedFieldLogsEF> logs)
        {
            var log = logs.MaxBy(l => l.DatetimeLog);
            return new DetailedFieldLogsDTO(log.DatetimeLog, log.ModelId, log.ModelName, log.TableId, log.TableName, log.RangeAddress,
                log.FieldId, log.FieldName, log.Login, log.FirstName, log.LastName, log.ExecutionTypeAudit, log.ExecutionGuid,
                log.WorkbookName, log.WorkbookPath, log.MachineName, log.SessionName, log.DistributionId, log.DistributionName,
                log.ScheduleId, log.ScheduleName, log.DashboardId, log.DashboardName, log.TabName, log.IsEmbedded);
        }
    }

    /// <summary>
    /// The kinds of run that the impact analysis reads the field logs of, under 063's EnumExecutionTypeAudit: the
    /// dashboards that Center shows, the distributions that Messenger's process sends, the workbooks of the Builder.
    /// </summary>
    internal static class EnumTypeExecutionAudit
    {
        internal const EnumExecutionTypeAudit Distribution = EnumExecutionTypeAudit.Center;
        internal const EnumExecutionTypeAudit Processus = EnumExecutionTypeAudit.Messenger;
        internal const EnumExecutionTypeAudit SoftwareUser = EnumExecutionTypeAudit.BuilderCreation;
        internal const EnumExecutionTypeAudit SolutionSilent = EnumExecutionTypeAudit.BuilderUpdate;
        internal const EnumExecutionTypeAudit SoftwareSilent = EnumExecutionTypeAudit.BuilderZoom;
    }

    public static partial class LogHelper
    {
        /// <summary>The form in which a date is stored in the log database (EF Core's text form for SQLite), to compare with it in SQL.</summary>
        private const string FormatDateHeureEnregistrement = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

        /// <summary>
        /// The dashboards and distributions that have read each of the given fields, with their readers, from the
        /// field logs: the items that a change of those fields impacts.
        /// </summary>
        internal static RetourAvecErreur<Dictionary<(string IdClasseurSource, string IdChampSource), List<ImpactEtDependanceItemImpacted>>> GetImpactsEtDependancesClasseursImpactedAvecMotifs(
            string dataBasePath, IEnumerable<(string idclasseur, string idchamp)> idChamps)
        {
            try
            {
                using (new GalroVik.FW.Classe.KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
                using (var context = LogDbContext.GetDbContext(dataBasePath))
                {
                    var retour = new Dictionary<(string IdClasseurSource, string IdChampSource), List<ImpactEtDependanceItemImpacted>>();
                    foreach (var (idClasseur, idChamp) in idChamps)
                    {
                        var logs = context.DetailedFieldLogs.Where(log => log.ModelId == idClasseur && log.FieldId == idChamp).ToList();
                        static List<AuditUtilisateur> Lecteurs(IEnumerable<DetailedFieldLogsEF> lus)
                            => lus.DistinctBy(l => l.Login).Select(l => new AuditUtilisateur(l.Login, l.FirstName, l.LastName, string.Empty, false)).ToList();

                        retour[(idClasseur, idChamp)] =
                        [
                            .. logs.Where(l => !string.IsNullOrEmpty(l.DashboardId)).GroupBy(l => l.DashboardId)
                                .Select(g => new ImpactEtDependanceItemImpacted(EnumImpactEtDependanceTypeItemImpacted.TableauDeBord, g.First().DashboardName, g.Key, [], Lecteurs(g))),
                            .. logs.Where(l => !string.IsNullOrEmpty(l.DistributionId)).GroupBy(l => l.DistributionId)
                                .Select(g => new ImpactEtDependanceItemImpacted(EnumImpactEtDependanceTypeItemImpacted.Diffusion, g.First().DistributionName, g.Key, [], Lecteurs(g))),
                        ];
                    }

                    return retour;
                }
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<Dictionary<(string IdClasseurSource, string IdChampSource), List<ImpactEtDependanceItemImpacted>>>(ex, true);
            }
        }
    }
}
