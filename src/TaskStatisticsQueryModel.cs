/*
 * Adds nothing to the shared statistic query filters and paging.
 */
namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public class TaskStatisticsQueryModel : BaseTaskStatisticQueryModel
    {

    }
}
