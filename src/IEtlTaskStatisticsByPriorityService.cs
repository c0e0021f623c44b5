/*
 * Declares a paged read of by-priority task statistics, and an insert step that takes an
 * application, a year and a task type string.
 */
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.ExtendEntities;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public interface IEtlTaskStatisticsByPriorityService
    {
        Task<Pagination<EtlTaskStatisticsByPriority>> GetAllTaskStatisticsByPriority(Guid applicationId, BaseTaskStatisticQueryModel queryModel);
        Task InsertDataTaskStatisticsByPriority(Guid applicationId, int year, string taskType);
    }
}
