/*
 * Declares a paged read of task status statistics per project, and an insert step that takes an
 * application, a year and a task type string.
 */
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.ExtendEntities;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public interface IEtlTaskStatusStatisticsByProjectService
    {
        Task<Pagination<EtlTaskStatusStatisticsByProject>> GetAllTaskStatusStatisticsByProject(Guid applicationId, BaseTaskStatisticQueryModel queryModel);
        Task InsertDataTaskStatusStatisticsByProject(Guid applicationId, int year, string taskType);
    }
}
