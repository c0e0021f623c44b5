/*
 * Declares a paged read of overall task statistics, and an insert step that takes an application,
 * a year and a task type.
 */
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.ExtendEntities;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public interface IEtlTaskStatisticsService
    {
        Task<Pagination<EtlTaskStatistics>> GetAllTaskStatistics(Guid applicationId, BaseTaskStatisticQueryModel queryModel);
        Task InsertDataTaskStatistics(Guid applicationId, int year, string taskType);
    }
}
