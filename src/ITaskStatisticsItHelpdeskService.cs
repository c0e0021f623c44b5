using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.ExtendEntities.IT_Helpdesk;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    /// <summary>
    /// Groups the IT-helpdesk statistics by service and by type, and adds a job entry point.
    /// </summary>
    public interface ITaskStatisticsItHelpdeskService
    {
        Task InsertDataTaskStatisticsItHelpdeskByService(Guid applicationId, int year);
        Task<Pagination<EtlTaskStatisticsItHelpdeskByService>> GetAllTaskStatisticsItHelpdeskByService(Guid applicationId, TaskStatisticsQueryModel queryModel);
        Task InsertDataTaskStatisticsItHelpdeskByType(Guid applicationId, int year);
        Task<Pagination<EtlTaskStatisticsItHelpdeskByType>> GetAllTaskStatisticsItHelpdeskByType(Guid applicationId, TaskStatisticsQueryModel queryModel);
        /// <summary>
        /// The year is nullable, so the job can run without a given year. The caller waits for
        /// completion whatever isAwait is.
        /// </summary>
        Task JobInsertDataTaskStatisticsItHelpdesk(Guid applicationId, int? year, bool isAwait);
    }
}
