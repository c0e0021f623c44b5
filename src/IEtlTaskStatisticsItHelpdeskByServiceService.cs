/*
 * Declares a paged read of IT helpdesk task statistics grouped by service, and an insert step that
 * takes an application, a year and a task type string.
 */
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.ExtendEntities.IT_Helpdesk;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public interface IEtlTaskStatisticsItHelpdeskByServiceService
    {
        Task<Pagination<EtlTaskStatisticsItHelpdeskByService>> GetAllTaskStatisticsItHelpdeskByService(Guid applicationId, BaseTaskStatisticQueryModel queryModel);
        Task InsertDataTaskStatisticsItHelpdeskByService(Guid applicationId, int year, string taskType);
    }
}
