/*
 * Declares a paged read of by-assignee task statistics for an application, and an insert step that
 * takes an application and a year.
 */
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.ExtendEntities;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public interface IEtlTaskStatisticsByAssigneeService
    {
        Task<Pagination<EtlTaskStatisticsByAssignee>> GetAllTaskStatisticsByAssignee(Guid applicationId,TaskStatisticsByAssigneeQueryModel queryModel);
        Task InsertDataTaskStatisticsByAssignee(Guid applicationId,int year);
    }
}
