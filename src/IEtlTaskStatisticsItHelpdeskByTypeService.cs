/*
 * Declares a paged read of IT helpdesk task statistics grouped by type, and an insert step that
 * takes an application, a year and a task type.
 */
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.ExtendEntities.IT_Helpdesk;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public interface IEtlTaskStatisticsItHelpdeskByTypeService
    {
        Task<Pagination<EtlTaskStatisticsItHelpdeskByType>> GetAllTaskStatisticsItHelpdeskByType(Guid applicationId, BaseTaskStatisticQueryModel queryModel);
        Task InsertDataTaskStatisticsItHelpdeskByType(Guid applicationId, int year, string taskType);
    }
}
