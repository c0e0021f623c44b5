/*
 * Declares the by-assignee and by-status statistics exports, each returned as a MemoryStream and
 * taking the same query models as the paged reads.
 */
namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public interface ITaskStatisticsExportService
    {
        Task<MemoryStream> GetAllTaskStatisticsByAssignee(Guid applicationId, TaskStatisticsByAssigneeQueryModel queryModel);
        Task<MemoryStream> GetAllTaskStatisticsByStatus(Guid applicationId, TaskStatisticsByStatusQueryModel queryModel);
    }
}
