/*
 * Gathers the task statistics operations into one interface. It declares insert steps for
 * assignee, status, overall, priority and project-status figures, paged reads that take
 * TaskStatisticsQueryModel, and two job entry points.
 */
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.ExtendEntities;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public interface ITaskStatisticsService
    {
        Task InsertDataTaskStatisticsByAssignee(Guid applicationId, int year);
        Task InsertDataTaskStatisticsByStatus(Guid applicationId, int year);
        /// <summary>
        /// The method is generic over T, so the caller picks the row shape returned for the given
        /// metadata field name.
        /// </summary>
        Task<IEnumerable<T>> SelectDataTaskStatisticsByMetadataField<T>(Guid applicationId, int year, string metadataFieldName);
        Task InsertDataTaskStatistics(Guid applicationId, int year, string taskType);
        Task<Pagination<EtlTaskStatistics>> GetAllTaskStatistics(Guid applicationId, TaskStatisticsQueryModel queryModel);
        Task InsertDataTaskStatisticsByPriority(Guid applicationId, int year, string taskType);
        Task<Pagination<EtlTaskStatisticsByPriority>> GetAllTaskStatisticsByPriority(Guid applicationId, TaskStatisticsQueryModel queryModel);
        Task InsertDataTaskStatusStatisticsByProject(Guid applicationId, int year, string taskType);
        Task<Pagination<EtlTaskStatusStatisticsByProject>> GetAllTaskStatusStatisticsByProject(Guid applicationId, TaskStatisticsQueryModel queryModel);
        /// <summary>
        /// Unlike the single insert steps, the year here is nullable, so a job can be started
        /// without a given year.
        /// </summary>
        Task JobInsertDataTaskStatistics(Guid applicationId, int? year);
        Task JobInsertDataTaskStatisticsInsight(Guid applicationId, int? year);

    }
}
