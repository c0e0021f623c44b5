/*
 * Declares a paged read of by-status task statistics for an application, and an insert step that
 * takes an application and a year.
 */
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.ExtendEntities;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public interface IEtlTaskStatisticsByStatusService
    {
        Task<Pagination<EtlTaskStatisticsByStatus>> GetAllTaskStatisticsByStatus(Guid applicationId, TaskStatisticsByStatusQueryModel queryModel);
        Task InsertDataTaskStatisticsByStatus(Guid applicationId,int year);
    }
}
